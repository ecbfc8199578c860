/*
 * Turns checkout broadcasts into C# events with their payloads deserialized. If a broadcast
 * carries a positive notificationId, that notification is dismissed first. The intent action then
 * picks one event to raise: completion, progress, error or cart repaint. Any other action only
 * goes through the notification step.
 */
using Android.App;
using Android.Content;
using Core;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json;
using System;

namespace GUIAndroid.Screens
{
    [BroadcastReceiver]
    public class CheckoutResultReceiver : BroadcastReceiver
    {
        public delegate void CheckoutCompletedEventHandler(bool result, string message, HybridCart items, HybridCartManager.CheckoutParameters parameters);
        public delegate void CheckoutProgressChangedEventHandler(CommonCheckoutedItems checkoutedItems, CartManager.CheckoutProgress progress);
        public delegate void ErrorEventHandler(string title, string details, CallError error);
        public delegate void CartRepaintEventHandler();

        /// <summary>
        /// Each event starts with an empty delegate, so the direct calls below such as Error(...)
        /// still work when nobody has subscribed.
        /// </summary>
        public event CheckoutCompletedEventHandler CheckoutCompleted = delegate { };
        public event CheckoutProgressChangedEventHandler CheckoutProgressChanged = delegate { };
        public event ErrorEventHandler Error = delegate { };
        public event CartRepaintEventHandler CartRepaintNeeded = delegate { };
        public override void OnReceive(Context context, Intent intent)
        {
            // A missing extra reads as 0, and 0 skips cancellation, so only positive ids are
            // cancelled.
            var notificationId = intent.GetIntExtra(@"notificationId", 0);
            if (notificationId > 0)
            {
                var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                notificationManager.Cancel(notificationId);
            }
            // These three actions share one payload layout and all raise CheckoutCompleted.
            if (intent.Action == AppConstants.ACTION_CHECKOUTINGCOMPLETED || intent.Action == GUIAndroidService.CheckoutService.ACTION_CHECKOUT_QUICK_BET_COMPLETED ||
                intent.Action == AppConstants.ACTION_WEBPAGECHECKOUTINGCOMPLETED)
            {
                // This anonymous flag is what handlers receive as the first argument of
                // CheckoutCompleted.
                var isAnonymous = intent.GetBooleanExtra(AppConstants.SHAREDCHECKOUTDATA_ISANONYMOUS, false);
                var message = intent.GetStringExtra(AppConstants.SHAREDCHECKOUTDATA_MESSAGE);
                HybridCart items = null;
                var itemsData = intent.GetStringExtra(AppConstants.SHAREDCHECKOUTDATA_ITEMS);
                if (itemsData != null)
                    items = new HybridCart();
                var parameters = new HybridCartManager.CheckoutParameters();

                // The cart items arrive as a JSON string, so items stays null when that extra is
                // absent.
                if (itemsData != null)
                    items = JsonConvert.DeserializeObject<HybridCart>(itemsData);
                // Parameters arrive as binary-serialized bytes; without them, handlers get a
                // default-constructed CheckoutParameters rather than null.
                var runtimeParameters = intent.GetByteArrayExtra(AppConstants.SHAREDCHECKOUTDATA_RUNTIMEPARAMETERS);
                if (runtimeParameters != null)
                    parameters = Serializer.BinaryDeserializeObject<HybridCartManager.CheckoutParameters>(runtimeParameters);
                CheckoutCompleted?.Invoke(isAnonymous, message, items, parameters);
            }
            else if (intent.Action == AppConstants.ACTION_CHECKOUTINGPROGRESSCHANGED ||
                     intent.Action == AppConstants.ACTION_BACKFROMWEBPAGECHECKOUTING)
            {
                // Here the items extra is a binary-serialized byte array, not JSON as in the
                // completion branch, and it uses a different payload type.
                var checkoutedItems = Serializer.BinaryDeserializeObject<CommonCheckoutedItems>(intent.GetByteArrayExtra(AppConstants.SHAREDCHECKOUTDATA_ITEMS));
                var progress = Serializer.BinaryDeserializeObject<CartManager.CheckoutProgress>(intent.GetByteArrayExtra(AppConstants.SHAREDCHECKOUTDATA_PROGRESS));
                CheckoutProgressChanged(checkoutedItems, progress);
            }
            else if (intent.Action == AppConstants.ACTION_CHECKOUTINGERROR)
            {
                var title = intent.GetStringExtra(AppConstants.ERROR_TITLE);
                var details = intent.GetStringExtra(AppConstants.ERROR_DETAILS);
                var errorData = intent.GetByteArrayExtra(AppConstants.ERROR_DATA);
                // Error stays null when the intent has no ERROR_DATA extra. Title and details are
                // passed on as read and are null if their extras are missing.
                CallError error = null;
                if (errorData != null)
                    error = Serializer.BinaryDeserializeObject<CallError>(errorData);

                Error(title, details, error);
            }
            else if (intent.Action == AppConstants.ACTION_REPAINTCARTNEEDED)
                CartRepaintNeeded();
        }
    }
}
