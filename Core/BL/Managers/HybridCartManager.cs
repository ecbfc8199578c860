/*
 * Keeps one process-wide cart in static state and wraps the data-layer cart calls around it. Each
 * cart operation that takes a CancellationToken first runs GetPreRequestError; only when it
 * returns null does the method go on, passing the authorization token and the current cart to the
 * data layer. Assigning CurrentCart raises CartChanged, so replacing the cart (load, clear,
 * checkout reply) notifies listeners, while in-place edits to its items or timestamp do not.
 * LoadCart and SaveCart move the cart to and from JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.HybridCart;
using Core.DAL;
using Core.DL;

namespace Core.BL.Managers
{
    public class HybridCartManager
    {
        public delegate void CartChangedHandler();

        /// <summary>
        /// Starts with a no-op handler so the event is never null, even before anyone subscribes.
        /// </summary>
        public static event CartChangedHandler CartChanged = delegate () { };

        /// <summary>
        /// Writing this field directly skips the CartChanged notification that the property setter
        /// raises.
        /// </summary>
        public static HybridCart.HybridCart _currentCart;
        public static HybridCart.HybridCart CurrentCart
        {
            get { return _currentCart; }
            set { _currentCart = value; CartChanged?.Invoke(); }
        }

        /// <summary>
        /// Gives CurrentCart a non-null empty cart before any load, so callers can read Items at
        /// once.
        /// </summary>
        static HybridCartManager()
        {
            CurrentCart = new HybridCart.HybridCart();
        }
        
        public static bool LoadCart(string serialized)
        {
            try
            {
                // JSON that deserializes to null keeps the existing cart but still reassigns it,
                // so CartChanged fires anyway. A parse exception is swallowed, the cart is left
                // untouched and false is returned.
                CurrentCart = Newtonsoft.Json.JsonConvert.DeserializeObject<HybridCart.HybridCart>(serialized) ?? CurrentCart;
                return true;
            }
            catch (Exception)
            { }
            return false;
        }
        /// <summary>
        /// Returns an empty string instead of throwing when serialization fails.
        /// </summary>
        public static string SaveCart()
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(CurrentCart);
            }
            catch (Exception)
            { }
            return string.Empty;
        }

        public static void ClearCart()
        {
            CurrentCart = new HybridCart.HybridCart();
        }

        /// <summary>
        /// The section check comes before the authorization check, so an unauthorized user in a
        /// disallowed section gets BL error 6, not 0. A null result means both checks passed.
        /// </summary>
        private static DAL.HybridCartManager.HybridCartActionCompletedEventArgs GetPreRequestError()
        {
            if (!SegmentsManager.IsSectionAllowed(SegmentsManager.AllowedSections.HybridCart))
                return new DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL, 6, null, null, null, null));
            if (!AuthorizationManager.IsAuthorized)
                return new DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL, 0, null, null, null, null));
            return null;
        }

        public static async Task<DAL.HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartAddTaskAsync(CancellationToken token, long id, long pos, decimal k, decimal? linkedValue, long isLive, string LangIso3)
        {
            var prerequestCheck = GetPreRequestError();
            if (prerequestCheck == null)
               return await DAL.HybridCartManager.HybridCartAdd(token, AuthorizationManager.AuthorizationToken, CurrentCart, id, pos, k, linkedValue, isLive, LangIso3);
            return prerequestCheck;
        }

        public static async Task<DAL.HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartListTaskAsync(CancellationToken token, string LangIso3)
        {
            var prerequestCheck = GetPreRequestError();
            if (prerequestCheck == null)
                return await DAL.HybridCartManager.HybridCartList(token, AuthorizationManager.AuthorizationToken, CurrentCart, LangIso3);
            return prerequestCheck;
        }

        [Serializable]
        public class CheckoutParameters
        {
            public HybridCart.HybridCart.BetType CheckoutType { get; set; }
            public HybridCart.HybridCart.CoeffChangePolicyEnum CoeffChangePolicy { get; set; }
            public bool ClearCartAfterCheckout { get; set; }
            public bool VIP { get; set; }
        }
        public static async Task<DAL.HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartCheckoutTaskAsync(CancellationToken token, CheckoutParameters parameters, string LangIso3)
        {
            var prerequestCheck = GetPreRequestError();
            if (prerequestCheck == null)
            {
                var response = await DAL.HybridCartManager.HybridCartCheckout(token, AuthorizationManager.AuthorizationToken, CurrentCart,parameters, LangIso3);
                // Only a non-null reply replaces the local cart. The string from SaveCart is
                // discarded here.
                if(response.Reply!=null)
                {
                    CurrentCart = response.Reply;
                    SaveCart();
                }
                return response;
            }
            return prerequestCheck;
        }

        public static async Task<DAL.HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartQuick(CancellationToken token, long isLive, string LangIso3)
        {
            var prerequestCheck = GetPreRequestError();
            if (prerequestCheck == null)
            {
                // An empty cart gets BL error 8 without calling the server.
                if (CurrentCart.Items.Count >= 1)
                {
                    var resp = await DAL.HybridCartManager.HybridCartQuick(token, AuthorizationManager.AuthorizationToken, CurrentCart, isLive, LangIso3);
                    if (resp.Error == null)
                    { 
                        // Only the timestamp is taken from the reply, so the local items stay as
                        // they were sent.
                        CurrentCart.TimeStamp = resp.Reply.TimeStamp;
                    }
                    return resp;
                }

                return new DAL.HybridCartManager.HybridCartActionCompletedEventArgs(null, new CallError(CallError.ErrorTypes.BL, 8, null, null, null, null));
            }
            else
                return prerequestCheck;
        }

        public static async Task<DAL.HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartRemove(CancellationToken token, string key, string LangIso3)
        {
            var prerequestCheck = GetPreRequestError();
            if (prerequestCheck == null)
            {
               // First throws when no item has this key. The item is removed before the list call
               // so that the server sees the cart without it. On an error it is put back at its
               // old index, which keeps the order: with items a, b and c, removing b from index 1
               // and failing puts b back at index 1.
               var item = CurrentCart.Items.First(a => (a.Key == key));
               var index = CurrentCart.Items.IndexOf(item);
               CurrentCart.Items.Remove(item);
               var resp= await DAL.HybridCartManager.HybridCartList(token, AuthorizationManager.AuthorizationToken, CurrentCart, LangIso3);
               if (resp.Error != null)
               { 
                    CurrentCart.Items.Insert(index, item);
               }
                return resp;
            }
            return prerequestCheck;
        }

        /// <summary>
        /// Works only locally. Once the checks pass, the cart is replaced with an empty one, which
        /// raises CartChanged, and that new cart is returned as the reply with no error.
        /// </summary>
        public static DAL.HybridCartManager.HybridCartActionCompletedEventArgs HybridCartClear(CancellationToken token, string LangIso3)
        {
           var prerequestCheck = GetPreRequestError();
           if (prerequestCheck != null)
           {
               return prerequestCheck;
           }
           CurrentCart = new HybridCart.HybridCart();
           return new DAL.HybridCartManager.HybridCartActionCompletedEventArgs(CurrentCart,null);
        }

    }
}
