/*
 * Builds and sends POST requests that add to, list, check out and quick-bet a hybrid cart on the
 * remote API. Each public method composes a URL from base-class constants, the escaped access
 * token, usually the cart timestamp, and a language parameter. It then builds form parameters
 * whose first entry holds the cart items as JSON, and returns the task from PostApiRequestTask.
 * All four methods take the same lock while building the request, but the returned task is not
 * awaited inside it.
 */
using System;
using System.Collections.Generic;
using Core.BL.Managers;
using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.HybridCart;
using System.Linq;

namespace Core.DL
{
    public class HybridCartSource : BaseSource
    {
        /// <summary>
        /// The request type argument is ignored; any call simply marks the source unavailable.
        /// </summary>
        public override void LockAvailable(int RequsetType)
        {
            IsAvailable = false;
        }
        public const string IDS_DELIMITER = ",";

        /// <summary>
        /// Returns a one-entry list: when the cart is null or has no items the value is "all",
        /// otherwise a JSON object mapping each item Key to its ToOutCartItem result. ToDictionary
        /// throws if two items share a Key.
        /// </summary>
        private List<KeyValuePair<string, string>> GetParameters(HybridCart cart, string name = "cart") => cart?.Items!=null&& cart?.Items.Count> 0?new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(name, JsonConvert.SerializeObject(cart.Items.ToDictionary(item => item.Key,item=>item.ToOutCartItem())))}: new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(name, "all") };
        /// <summary>
        /// Shared by every request-building method, so URL and parameter assembly never interleave
        /// on one instance.
        /// </summary>
        object locker = new object();
        public Task<ApiCallCompletedEventArgs> HybridCartAdd(CancellationToken token, string accessToken, HybridCart currentCart, long id, long pos, decimal coeff, decimal? linkedValue, long isLive, string LangIso3)
        {
            lock (locker)
            {
                // Only the access token is escaped; ids, live flag and timestamp are inserted as
                // their default string forms, and the coefficient uses DOUBLE_FORMAT.
                string url = API_LINK + API_METHOD_ADD_HYBRID_CART +
                       string.Format("?af_huid={0}&id={1}&pos={2}&kf={3}&live={4}&timestamp={5}",
                       Uri.EscapeDataString(accessToken),
                       id, pos, coeff.ToString(DOUBLE_FORMAT), isLive, currentCart.TimeStamp);

                url += GetLangUrlParam(LangIso3);

                // The linked value is sent only when present.
                if (linkedValue != null)
                    url += "&linkv=" + linkedValue.Value.ToString(DOUBLE_FORMAT);

                return PostApiRequestTask(url, GetParameters(currentCart), token);
            }
        }

        public Task<ApiCallCompletedEventArgs> HybridCartList(CancellationToken token, string accessToken, HybridCart currentCart, string LangIso3)
        {
            lock (locker)
            {
                var url = API_LINK + API_METHOD_LIST_HYBRID_CART + "?af_huid={0}&timestamp={1}";

                url += GetLangUrlParam(LangIso3);
                // Formatting runs after the language parameter is appended, so the placeholders
                // are filled in the complete string.
                url = string.Format(url, Uri.EscapeDataString(accessToken), currentCart.TimeStamp);

                return PostApiRequestTask(url, GetParameters(currentCart), token);
            }
        }
        public Task<ApiCallCompletedEventArgs> HybridCartCheckout(CancellationToken token, string accessToken, HybridCart currentCart, HybridCartManager.CheckoutParameters parameters, string LangIso3)
        {
            lock (locker)
            {
                var url = string.Format(API_LINK + API_METHOD_CHECKOUT_HYBRID_CART + "?af_huid={0}&timestamp={1}&priceChangePolicy={2}",
                        Uri.EscapeDataString(accessToken), currentCart.TimeStamp, (int)parameters.CoeffChangePolicy);

                url += GetLangUrlParam(LangIso3);
                // bool.ToString() yields "True", so the query gets "&usevip=True".
                if (parameters.VIP) url += "&usevip=" + true;

                // Checkout sends the cart JSON under "bets" instead of "cart".
                var p = GetParameters(currentCart, "bets");
                switch (parameters.CheckoutType)
                {
                    case HybridCart.BetType.ORDINAR:
                        // The lifted comparison is false for null, so only items with a positive
                        // value are sent. For example, an item keyed 5 with Sum 10 and Bonus 0
                        // adds only sum[5]=10.
                        p.AddRange(currentCart.Items.Where(item => item.Sum > 0 ).Select(item => new KeyValuePair<string, string>(string.Format("sum[{0}]", item.Key), (item.Sum != null ? item.Sum.Value.ToString(DOUBLE_FORMAT) : null))));
                        p.AddRange(currentCart.Items.Where(item => item.Bonus > 0 ).Select(item => new KeyValuePair<string, string>(string.Format("bonus[{0}]", item.Key), (item.Bonus != null ? item.Bonus.Value.ToString(DOUBLE_FORMAT) : null))));
                        p.AddRange(currentCart.Items.Where(item => item.Bonus > 0).Select(item => new KeyValuePair<string, string>(string.Format("bonusValue[{0}]", item.Key), "bet")));
                        break;
                    // Express and system checkouts send per-system entries keyed by system Id.
                    // systemCoeff accompanies each positive sum, and bonus entries are paired with
                    // bonusValue "bet". Other checkout types add nothing beyond "bets".
                    case HybridCart.BetType.EXPRESS:
                    case HybridCart.BetType.SYSTEM:
                        p.AddRange(currentCart.Systems.Where(system => system.Sum > 0 ).Select(system => new KeyValuePair<string, string>(string.Format("system[{0}]", system.Id), (system.Sum != null ? system.Sum.Value.ToString(DOUBLE_FORMAT) : null))));
                        p.AddRange(currentCart.Systems.Where(system => system.Sum > 0).Select(system => new KeyValuePair<string, string>(string.Format("systemCoeff[{0}]", system.Id), system.Coefficient.ToString(DOUBLE_FORMAT))));
                        p.AddRange(currentCart.Systems.Where(system => system.Bonus > 0 ).Select(system => new KeyValuePair<string, string>(string.Format("bonus[{0}]", system.Id), (system.Bonus != null ? system.Bonus.Value.ToString(DOUBLE_FORMAT) : null))));
                        p.AddRange(currentCart.Systems.Where(system => system.Bonus > 0 ).Select(system => new KeyValuePair<string, string>(string.Format("bonusValue[{0}]", system.Id), "bet")));
                        break;
                }
                return PostApiRequestTask(url, p, token);
            }
        }

        public Task<ApiCallCompletedEventArgs> HybridCartQuick(CancellationToken token, string accessToken, HybridCart currentCart, long isLive, string LangIso3, long? CheckoutType = null)
        {
            lock (locker)
            {
                var url = API_LINK + API_METHOD_QUICK_HYBRID_CART + "?af_huid={0}";

                var p = GetParameters(currentCart, "bets");
                // First() throws on an empty cart; only the first item drives the quick bet.
                var cart = currentCart.Items.First();
                // Unlike the other requests, timestamp and event id travel in the form body, not
                // the query string.
                p.Add(new KeyValuePair<string, string>("timestamp", currentCart.TimeStamp.ToString()));
                p.Add(new KeyValuePair<string, string>("evId", cart.EventId.ToString()));
                
                url += GetLangUrlParam(LangIso3);

                url = string.Format(url, Uri.EscapeDataString(accessToken));
               
                // A null CheckoutType is sent as an empty string.
                p.Add(new KeyValuePair<string, string>("checkoutType", CheckoutType.ToString()));
                p.Add(new KeyValuePair<string, string>("live", isLive.ToString()));
                p.Add(new KeyValuePair<string, string>("posId", cart.PosId.ToString()));
                // The item's Sum is sent under the name "odds", while its coefficient goes
                // separately as "coeff".
                p.Add(new KeyValuePair<string, string>("odds", cart.Sum!=null? cart.Sum.Value.ToString(DOUBLE_FORMAT): null));

                p.Add(new KeyValuePair<string, string>("coeff", cart.Coefficient.ToString(DOUBLE_FORMAT)));

                // The linked value is sent as bankId only when present.
                if (cart.LinkedValue != null)
                    p.Add(new KeyValuePair<string, string>("bankId", cart.LinkedValue.Value.ToString(DOUBLE_FORMAT)));

                return PostApiRequestTask(url, p, token);
            }
        }
    }
}
