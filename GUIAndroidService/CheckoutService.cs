/*
 * Runs a cart checkout or a single quick bet in the background and reports the outcome to the
 * app's screens. Each handled intent carries binary-serialized checkout parameters, plus a
 * serialized QuickBetRequest for quick bets, and the service awaits the server call before
 * returning. Results, errors and repaint requests go out as in-process local broadcasts through
 * the shared lbm field. When a success broadcast finds no receiver, the service posts a
 * notification that opens the completion screen and saves the result to a file, which LoadResult
 * can later read back. ClearResult runs at the start of every checkout so a stale saved result
 * never outlives a new attempt.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using Core;
using Core.BL;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.DL;
using GUIAndroid;
using Newtonsoft.Json;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.OS;
using Notification = Android.App.Notification;

namespace GUIAndroidService
{
	/// <summary>
	/// Service that allows to checkout the cart.
	/// </summary>
	[Service(Exported = false)]
	[IntentFilter(new String[] { "com.beltetra.full.checkout" })]
	public class CheckoutService : IntentService
	{
		#region Public Nested Types
		// Serializable snapshot of one coefficient and its stake, so a quick bet can travel as a
		// byte array in the EXTRA_QUICK_PARAMS extra and be rebuilt in CheckoutQuickBet.
		[Serializable]
		public class QuickBetRequest
		{
			public readonly long EventId;
			public readonly long Position;
			public readonly decimal Coefficient;
			public readonly decimal? LinkedValue;
			public readonly decimal Sum;

			#region Public Methods

			public QuickBetRequest(BetCoefficient coeff, decimal sum)
			{
				// When IdEvent is null the event id is taken four Parent levels up, so a
				// coefficient without IdEvent must have that full ancestor chain or the
				// constructor throws a NullReferenceException.
				EventId = coeff.IdEvent ?? coeff.Parent.Parent.Parent.Parent.Id;
				Position = coeff.Position;
				Coefficient = coeff.Value;
				LinkedValue = coeff.LinkedValue;
				Sum = sum;
			}

			#endregion Public Methods
			#region Internal Methods

			internal BetCoefficient ToBetCoefficient()
			{
				// Rebuilds only what the quick-bet call needs: position, value, linked value and
				// event id; the two text arguments are empty and the last argument is 0.
				return new BetCoefficient(string.Empty, string.Empty, Position, Coefficient, 0)
				{
					LinkedValue = LinkedValue,
					IdEvent = EventId
				};
			}

			#endregion Internal Methods
		}

        // Holds the outcome persisted by SaveResult; the checkout methods fill only result and
        // successCart, leaving the other fields at their defaults.
        [Serializable]
        public class CommonCheckoutResult
        {
            public HybridCart successCart;
            public HybridCartManager.CheckoutParameters checkoutParameters;
            public bool result;
            public string message;
            public CallError error;
        }
        #endregion Public Nested Types
        #region Constructor

        public CheckoutService() : base("CheckoutService")
		{
            // The manager comes from the application context, so every broadcast sent through it
            // stays inside this app's process.
            lbm = LocalBroadcastManager.GetInstance(global::Android.App.Application.Context);
        }

        #endregion
        #region Protected Methods

        // OnHandleIntent waits until the checkout has finished, so the IntentService does not
        // treat the intent as handled while the checkout is still running; the empty catch keeps
        // an exception from the awaited work from leaving the handler.
        protected override void OnHandleIntent(Intent intent)
		{
            try {
                // Intents with any other action fall through both checks and are ignored.
                if (intent.Action == ACTION_CHECKOUT_HYBRID_CART)
                {
                    // GetResult blocks until the async checkout completes and rethrows its
                    // exception directly, rather than wrapped in an AggregateException.
                    Task.Run(() => CheckoutHybridCart(intent)).GetAwaiter().GetResult();
                }
                else if (intent.Action == ACTION_CHECKOUT_QUICK_BET)
                {
                    Task.Run(() => CheckoutQuickBet(intent)).GetAwaiter().GetResult();
                }
            } catch (Exception)
            {

            }
		}
        // Fixed file name; LoadResult, SaveResult and ClearResult all combine it with the
        // MyDocuments folder, so they share a single saved result.
        private static string SavedResultFileName
        {
            get
            {
                return "SavedHybridCartCheckoutResult";
            }
        }
        /// <summary>
        /// Loads last checkout result.
        /// </summary>
        /// <returns>Last checkout result.</returns>
        public static CommonCheckoutResult LoadResult()
        {
            try {
                // A missing file or unreadable content yields null, so callers must treat null as
                // meaning there is no saved result.
                return Serializer.BinaryDeserializeObject<CommonCheckoutResult>(File.ReadAllBytes(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), SavedResultFileName)));
            } catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Saves last checkout result.
        /// </summary>
        /// <param name="result">Last checkout result.</param>
        public static void SaveResult(CommonCheckoutResult result)
        {
            try {
                // Write failures are swallowed, so a successful checkout may leave no saved result
                // behind.
                File.WriteAllBytes(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), SavedResultFileName), Serializer.BinarySerializeObject(result));
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Clear previous result.
        /// </summary>
        public static void ClearResult()
        {
            try
            {
                // File.Delete does not throw when the file is absent, so calling this before any
                // save is harmless.
                File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), SavedResultFileName));
            }
            catch (Exception)
            { }
        }
        // Sends a broadcast with no extras; listeners only learn that the cart view should be
        // redrawn.
        protected void RepaintCart()
        {
            Intent repaintCart = new Intent(ACTION_CART_REPAINT_NEEDED);
            lbm.SendBroadcast(repaintCart);
        }
        // Broadcasts progress first and builds a notification only when SendBroadcast returns
        // false, meaning no receiver is registered for the action. The progress, items and
        // parameters are each binary-serialized into the extras. Unlike the broadcast, the
        // fallback activity intent carries no notification id.
        protected void ReportProgress(string action, Type activity, CartManager.CheckoutProgress e, GUIAndroid.Screens.CommonCheckoutedItems i, HybridCartManager.CheckoutParameters p, int notificationId)
		{
            byte[] resultSuccessCart = Serializer.BinarySerializeObject(e);
            byte[] cart = Serializer.BinarySerializeObject(i);
            byte[] checkoutParameters;
            checkoutParameters = Serializer.BinarySerializeObject(p);
            Intent progress = new Intent(action);
            progress.SetAction(action);
            progress.PutExtra(EXTRA_CHECKOUT_PROGRESS, resultSuccessCart);
            progress.PutExtra(EXTRA_CHECKOUT_PARAMS, checkoutParameters);
            progress.PutExtra(EXTRA_CHECKOUT_RESULT_SUCCESS_CART, cart);
            progress.PutExtra(EXTRA_NOTIFICATION_ID, notificationId);
            if (lbm.SendBroadcast(progress))
            {
                return;
            } else
            {
                Intent intent = new Intent(this, activity);
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra(EXTRA_CHECKOUT_PROGRESS, resultSuccessCart);
                intent.PutExtra(EXTRA_CHECKOUT_PARAMS, checkoutParameters);
                intent.PutExtra(EXTRA_CHECKOUT_RESULT_SUCCESS_CART, cart);
                // NoCreate returns an existing matching pending intent (request code 0, and an
                // intent equal apart from extras) or null. If one already exists, no new
                // notification is posted.
                if (PendingIntent.GetActivity(this.ApplicationContext, 0, intent, PendingIntentFlags.NoCreate) != null)
                {
                    return;
                }
                Android.App.PendingIntent contentIntent = PendingIntent.GetActivity(this.ApplicationContext, 0, intent, PendingIntentFlags.UpdateCurrent);
                Notification notification = new NotificationCompat.Builder(this).SetContentIntent(contentIntent)
                                                                                .SetSmallIcon(Resource.Drawable.ic_stat_hybrid)
                                                                                .SetContentTitle(GetString(Resource.String.checkout_progress_title))
                                                                                .SetContentText(string.Format(
                                                                                    "{0}: {1}",
                                                                                    this.GetString(Resource.String.checkout_hybrid_cart_type),
                                                                                    (i.CheckoutMode == GUIAndroid.Screens.CheckoutMode.HybridCart || i.CheckoutMode == GUIAndroid.Screens.CheckoutMode.QuickBet) ? (i.SingleItems.Count) : 1
                            )).SetAutoCancel(true).Build();
                NotificationManager notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
                notificationManager.Notify(notificationId, notification);
            }
        }
        // Failure broadcast carrying the message and a false success flag; it sends no
        // notification, so it is lost if nothing is listening.
        protected void ReportCheckoutError(string action, string message)
        {
            Intent progress = new Intent(action);
            progress.PutExtra(EXTRA_CHECKOUT_RESULT_MESSAGE, message);
            progress.PutExtra(Consts.ResultSuccessExtra, false);
            lbm.SendBroadcast(progress);
        }
        // Resolves both string resource ids and sends no call error.
        protected void ShowErrorDetails(int title, int details)
        {
            ShowErrorDetails(GetString(title), GetString(details), null);
        }
        // The CallError is attached as binary data only when present, so receivers must allow that
        // extra to be missing.
        protected void ShowErrorDetails(string title, string details, CallError error = null)
        {
            Intent progress = new Intent(ACTION_SHOW_ERROR_MESSAGE);
            progress.PutExtra(EXTRA_CHECKOUT_RESULT_ERROR_TITLE, title);
            Intent intent1 = progress.PutExtra(EXTRA_CHECKOUT_RESULT_ERROR_DETAILS, details);
            if (error != null)
            {
                progress.PutExtra(EXTRA_CHECKOUT_RESULT_ERROR_CALL, Serializer.BinarySerializeObject(error));
            }
            lbm.SendBroadcast(progress);
        }

        /// <summary>
        /// Creates notification with given title and message.
        /// </summary>
        /// <param name="title">Title of the notification.</param>
        /// <param name="message">
        /// A single-line message for collapsed display mode or the first line of the message
        /// for better look.
        /// </param>
        /// <param name="intent">Intent to receive when user press on notification.</param>
        /// <param name="notification_id">Identifier of the notification.</param>
        protected void CreateCheckoutNotification(Intent intent, string title, string message, int notification_id)
        {
            // Mutates the caller's intent by adding the notification id and the ClearTop flag
            // before wrapping it.
            intent.PutExtra(EXTRA_NOTIFICATION_ID, notification_id);

            // creating notification
            intent.AddFlags(ActivityFlags.ClearTop);
            // Request code 0 with UpdateCurrent means an existing matching pending intent is
            // reused with its extras replaced by this intent's.
            PendingIntent contentIntent = PendingIntent.GetActivity(this.ApplicationContext, 0, intent, PendingIntentFlags.UpdateCurrent);

            Notification notification = new NotificationCompat.Builder(this).SetContentIntent(contentIntent)
                                                                            .SetSmallIcon(Resource.Drawable.ic_stat_hybrid)
                                                                            .SetContentTitle(title)
                                                                            .SetContentText(message)
                                                                            .SetAutoCancel(true).Build();

            NotificationManager notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
            // Posting again with the same id replaces the earlier notification rather than adding
            // another.
            notificationManager.Notify(notification_id, notification);
        }
       
        // Quick-bet path: deserialize the parameters and the bet, place the bet, then report an
        // error, a success broadcast, or a notification plus saved result.
        protected async Task CheckoutQuickBet(Intent intent)
        {
            string action = ACTION_CHECKOUT_QUICK_BET_COMPLETED;

            try
            {   
                // Removes any previous saved result before the new attempt, so LoadResult cannot
                // return an outcome from an earlier checkout.
                ClearResult();
                
                var par = Core.Serializer.BinaryDeserializeObject<HybridCartManager.CheckoutParameters>(intent.GetByteArrayExtra(CheckoutService.EXTRA_CHECKOUT_PARAMS));
                var bets = Core.Serializer.BinaryDeserializeObject<QuickBetRequest>(intent.GetByteArrayExtra(CheckoutService.EXTRA_QUICK_PARAMS));
                // Passing CancellationToken.None means the request cannot be cancelled from here.
                var request = await Core.BL.Managers.CartManager.HybridCartMakeQuickBetTaskAsync(System.Threading.CancellationToken.None, bets.ToBetCoefficient(), bets.Sum, Core.DL.LanguageMapper.CurrentLanguage);

                if (request.Error != null)
                {
                    ShowErrorDetails(GetString(Resource.String.checkout_quick_bet_error), request.Error.Message, null);
                }
                else if (request.Reply != null && request.Reply.Status == 0)
                {
                    // The reply goes into the extra as a JSON string; it is also parsed back into
                    // a HybridCart, but that object is used only for the saved result.
                    string cartString = JsonConvert.SerializeObject(request.Reply);
                    byte[] checkoutParameters = Serializer.BinarySerializeObject(par);
                    HybridCart successCart = JsonConvert.DeserializeObject<HybridCart>(cartString);

                    Intent intent1 = new Intent(action);
                    intent1.PutExtra(Consts.ResultSuccessExtra, true);
                    intent1.PutExtra(CheckoutService.EXTRA_CHECKOUT_PARAMS, checkoutParameters);
                    intent1.PutExtra(CheckoutService.EXTRA_CHECKOUT_RESULT_SUCCESS_CART, cartString);
                    intent1.PutExtra(EXTRA_NOTIFICATION_ID, HYBRID_CHECKOUTED_NOTIFICATION_ID);
                    // False means no receiver heard the success, so the user is notified instead
                    // and the result is saved for later retrieval.
                    if (!lbm.SendBroadcast(intent1))
                    {
                        Intent completed = new Intent(this, typeof(GUIAndroid.Screens.CommonCartCheckoutCompleted));
                        completed.SetAction(action);
                        completed.PutExtra(Consts.ResultSuccessExtra, true);
                        completed.PutExtra(CheckoutService.EXTRA_CHECKOUT_PARAMS, checkoutParameters);
                        completed.PutExtra(CheckoutService.EXTRA_CHECKOUT_RESULT_SUCCESS_CART, cartString);
                        CreateCheckoutNotification(completed, GetString(Resource.String.checkout_success_hybrid_cart_title), GetString(Resource.String.checkout_hybrid_success_dialog), HYBRID_CHECKOUTED_NOTIFICATION_ID);

                        SaveResult(new CommonCheckoutResult()
                        {
                            result = true,
                            successCart = successCart
                        });
                    }
                    else
                    {
                        // The broadcast was delivered, so no saved result is kept.
                        ClearResult();
                    }
                }
                else
                {
                    // Covers a null reply or a nonzero status; with a null reply the shown details
                    // are null.
                    ShowErrorDetails(GetString(Resource.String.checkout_quick_bet_error), request.Reply?.Message, null);
                }
            } catch (Exception ex)
            {
                // Any exception, including failing to deserialize the incoming extras, produces a
                // bare failure broadcast with no message and no error dialog.
                Intent progress = new Intent(action);
                progress.PutExtra(Consts.ResultSuccessExtra, false);
                lbm.SendBroadcast(progress);
            }
        }
        // Cart path: check out the current cart with the given parameters, deposit into and
        // optionally clear the local cart on success, and report the outcome.
        protected async Task CheckoutHybridCart(Intent intent)
        {
            string action = ACTION_CHECKOUT_HYBRID_CART_COMPLETED;

            try
            {                
                ClearResult();
                var par = Core.Serializer.BinaryDeserializeObject<HybridCartManager.CheckoutParameters>(intent.GetByteArrayExtra(CheckoutService.EXTRA_CHECKOUT_PARAMS));
                var request = await Core.BL.Managers.HybridCartManager.HybridCartCheckoutTaskAsync(System.Threading.CancellationToken.None, par, Core.DL.LanguageMapper.CurrentLanguage);

                string message = null;
                bool success = false;
                string cartString = "";
                if (request.Error == null)
                {
                    // Only a non-null reply with status 0 counts as success; a call error leaves
                    // success false.
                    success = request.Reply != null && (request.Reply.Status == 0);
                    if (success)
                    {
                        var cart = HybridCartManager.CurrentCart;
                        if(cart != null)
                        {
                            // Deposit runs before the optional ClearCart, so it acts on the cart
                            // contents as they were at checkout.
                            cart.Deposit();
                        }
                        if (par.ClearCartAfterCheckout)
                        {
                            Core.BL.Managers.HybridCartManager.ClearCart();
                        }
                        cartString = JsonConvert.SerializeObject(request.Reply);
                    } else
                    {
                        message = request.Reply?.Message;
                    }                    
                }

                if (!success)
                {
                    // Every failure path asks the cart screen to redraw before any error is shown.
                    RepaintCart();
                    // An API error with code 409 gets fixed resource texts; other call errors show
                    // the generic title with the CallError attached for details.
                    if(request.Error != null && request.Error.ErrorType == CallError.ErrorTypes.API && request.Error.Code == 409)
                    {
                        ShowErrorDetails(Resource.String.checkout_99000_hybrid_cart, Resource.String.checkout_99000_hybrid_cart_details);
                    }
                    else if (request.Error != null)
                    {
                        ShowErrorDetails(GetString(Resource.String.checkout_99000_hybrid_cart), "", request.Error);
                    }
                    else
                    {
                        // With no call error, the dialog appears only when CartManager.cart is
                        // empty; the failure broadcast with the reply message is always sent.
                        if(Core.BL.Managers.CartManager.cart.Items.Count < 1)
                            ShowErrorDetails(GetString(Resource.String.checkout_99000_hybrid_cart), message);
                        ReportCheckoutError(action, message);
                    }
                }
                else
                {
                    // Success reporting mirrors the quick-bet path, but here the saved result
                    // holds request.Reply directly.
                    byte[] checkoutParameters = Serializer.BinarySerializeObject(par);

                    Intent intent1 = new Intent(action);
                    intent1.PutExtra(CheckoutService.EXTRA_CHECKOUT_PARAMS, checkoutParameters);
                    intent1.PutExtra(CheckoutService.EXTRA_CHECKOUT_RESULT_SUCCESS_CART, cartString);
                    intent1.PutExtra(Consts.ResultSuccessExtra, true);
                    intent1.PutExtra(EXTRA_NOTIFICATION_ID, HYBRID_CHECKOUTED_NOTIFICATION_ID);
                    intent1.SetAction(ACTION_CHECKOUT_HYBRID_CART_COMPLETED);
                    if(!lbm.SendBroadcast(intent1))
                    {
                        Intent completed = new Intent(this, typeof(GUIAndroid.Screens.CommonCartCheckoutCompleted));
                        completed.SetAction(ACTION_CHECKOUT_HYBRID_CART_COMPLETED);
                        completed.PutExtra(CheckoutService.EXTRA_CHECKOUT_RESULT_SUCCESS_CART, cartString);
                        completed.PutExtra(CheckoutService.EXTRA_CHECKOUT_PARAMS, checkoutParameters);
                        completed.PutExtra(Consts.ResultSuccessExtra, true);
                        CreateCheckoutNotification(completed, GetString(Resource.String.checkout_success_hybrid_cart_title), GetString(Resource.String.checkout_hybrid_success_dialog), HYBRID_CHECKOUTED_NOTIFICATION_ID);

                        SaveResult(new CommonCheckoutResult()
                        {
                            result = true,
                            successCart = request.Reply
                        });
                    }
                    else
                    {
                        ClearResult();
                    }
                }
            } catch(Exception ex)
            {
                Intent progress = new Intent(action);
                progress.PutExtra(Consts.ResultSuccessExtra, false);
                lbm.SendBroadcast(progress);
            }
        }
        #endregion
        #region Intents
        // Actions this service handles in OnHandleIntent.
        public const string ACTION_CHECKOUT_HYBRID_CART = "com.beltetra.full.checkout.HYBRID";
		public const string ACTION_CHECKOUT_QUICK_BET = "com.beltetra.full.checkout.QUICK";

		// The completed actions are broadcast by the two checkout methods, carrying success or
		// failure in the result extra.
		public const string ACTION_CHECKOUT_HYBRID_CART_PROGRESS = "com.beltetra.full.checkout.HYBRID_PROGRESS";
		public const string ACTION_CHECKOUT_QUICK_BET_PROGRESS = "com.beltetra.full.checkout.QUICK_PROGRESS";
		public const string ACTION_CHECKOUT_HYBRID_CART_COMPLETED = "com.beltetra.full.checkout.HYBRID_COMPLETED";
		public const string ACTION_CHECKOUT_QUICK_BET_COMPLETED = "com.beltetra.full.checkout.QUICK_COMPLETED";

        // Carry no checkout data; listeners redraw the cart or show the error title, details and
        // optional call error.
        public const string ACTION_CART_REPAINT_NEEDED = "com.beltetra.full.checkout.CART_REPAINT_NEEDED";
        public const string ACTION_SHOW_ERROR_MESSAGE = "com.beltetra.full.checkout.SHOW_ERROR_MESSAGE";
        public const string NOTIFICATION_CHECKED = "com.beltetra.full.checkout.NOTIFICATION_CHECKED";

        // In the checkout methods, CHECKOUT_PARAMS holds binary CheckoutParameters and the
        // success-cart extra holds a JSON string, while ReportProgress puts binary data under that
        // same success-cart key.
        public const string EXTRA_CHECKOUT_PARAMS = "CHECKOUT_PARAMS";
		public const string EXTRA_CHECKOUT_RESULT = "CHECKOUT_RESULT";
        public const string EXTRA_CHECKOUT_RESULT_SUCCESS_CART = "CHECKOUT_RESULT_SUCCESS_CART";
        public const string EXTRA_CHECKOUT_PROGRESS = "CHECKOUT_PROGRESS";
		public const string EXTRA_CHECKOUT_RESULT_MESSAGE = "CHECKOUT_RESULT_MESSAGE";

        // Error-dialog extras: two strings, plus a binary CallError when one exists.
        public const string EXTRA_CHECKOUT_RESULT_ERROR_TITLE = "CHECKOUT_RESULT_ERROR_TILTE";
        public const string EXTRA_CHECKOUT_RESULT_ERROR_DETAILS = "CHECKOUT_RESULT_ERROR_DETAILS";
        public const string EXTRA_CHECKOUT_RESULT_ERROR_CALL = "CHECKOUT_RESULT_ERROR_CALL";


        // Binary-serialized QuickBetRequest read by CheckoutQuickBet.
        public const string EXTRA_QUICK_PARAMS = "CHECKOUT_QUICK_PARAMS";
        
		public const string EXTRA_NOTIFICATION_ID = "NOTIFICATION_ID";

		// Both ids equal 1, so a notification posted with either one replaces a notification
		// posted with the other.
		public const int HYBRID_CHECKOUTED_NOTIFICATION_ID = 1;
		public const int HYBRID_PROGRESS_NOTIFICATION_ID = 1;
        // Set in the constructor and used for every broadcast the service sends.
        protected LocalBroadcastManager lbm;
		#endregion
	}
}
