/*
 * Shows the outcome of a cart checkout. On creation it reads the checked-out cart (as JSON) and
 * the checkout parameters (in binary form) from either the saved state or the launching intent. It
 * fills the list, then shows or hides the odds, winnings and bonus rows according to the checkout
 * type. It then sets the status counter and the footer colours. While resumed, a
 * CheckoutResultReceiver registered with LocalBroadcastManager passes checkout results and errors
 * to OnCheckoutCompleted and OnCheckoutError, and OnResume also consumes any result
 * CheckoutService has stored. The close and back-to-cart buttons finish the activity with
 * Result.Ok and a "back" flag.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Core.BL.HybridCart;
using Core.BL.Managers;
using static GUIAndroidService.CheckoutService;
using GUIAndroidService;
using System;
using System.Linq;
using System.Threading;

namespace GUIAndroid.Screens
{
    using Core.BL;
    using Core.Utils;
    using Core.DL;
    using Core.Utils;


    /// <summary>
    /// The activity handles keyboard, orientation and screen-size changes itself, so rotating the
    /// device does not recreate it or trigger the saved-state path in OnCreate. The soft keyboard
    /// starts hidden and pans the window.
    /// </summary>
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class CommonCartCheckoutCompleted : AuthorizationRequiredActivity
    {
        public const string IS_VIP_EXTRA = "is_vip";

        protected ListView lvCartCheckoutedItems;
        /// <summary>
        /// This is the first adapter built in OnCreate and is replaced in OnCheckoutCompleted. The
        /// switch in OnCreate gives the list its own new adapter, which this field does not hold.
        /// </summary>
        protected CheckoutedItemsAdapter itemsAdapter;
        /// <summary>
        /// It is created in OnCreate, registered in OnResume and unregistered in OnPause, so its
        /// events only fire while the activity is in the foreground.
        /// </summary>
        protected CheckoutResultReceiver checkoutResultReceiver;
        protected ProgressBar pbLoading;

        /// <summary>
        /// The cart being shown. It is saved as JSON under "CheckoutedItems" and replaced only by a
        /// successful OnCheckoutCompleted that carries items.
        /// </summary>
        protected HybridCart cartCheckoutedItems;
        /// <summary>
        /// Its CheckoutType chooses the layout branch in OnCreate.
        /// </summary>
        protected HybridCartManager.CheckoutParameters checkoutParameters;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.SetSupportProgressBarVisibility(false);

            // The content view and the sliding-menu layout must be set before any FindViewById
            // below, or those lookups find nothing.
            this.SetContentView(Resource.Layout.base_sliding_menu_activity);

            SetSlidingMenuView(Resource.Layout.screen_common_cart_checkout_completed);
            CreateSlidingMenu(Resource.String.cart_edit_checkout_title_checkout_completed);

            FindViewById<Button>(Resource.Id.btnClose).Click += (sender, e) => CloseActivity(false);
            FindViewById<Button>(Resource.Id.btnBackToCart).Click += (sender, e) => CloseActivity(true);

            // A non-null bundle means the activity is being recreated, and OnSaveInstanceState
            // wrote these same two keys. Otherwise the caller must supply both extras, because the
            // cart and the parameters are dereferenced below without null checks.
            if (bundle != null)
            {
                this.cartCheckoutedItems = Newtonsoft.Json.JsonConvert.DeserializeObject<HybridCart>(bundle.GetString("CheckoutedItems"));
                this.checkoutParameters = Core.Serializer.BinaryDeserializeObject<HybridCartManager.CheckoutParameters>(bundle.GetByteArray("CheckoutParameters"));
            }
            else
            {
                this.cartCheckoutedItems = Newtonsoft.Json.JsonConvert.DeserializeObject<HybridCart>(this.Intent.GetStringExtra("CheckoutedItems"));
                this.checkoutParameters = Core.Serializer.BinaryDeserializeObject<HybridCartManager.CheckoutParameters>(this.Intent.GetByteArrayExtra("CheckoutParameters"));
            }

            // Items or OutBets may be null, and the ?. operator then passes null arrays to the
            // adapter.
            this.itemsAdapter = new CheckoutedItemsAdapter(
                this, 
                cartCheckoutedItems.Items?.ToArray(),
                cartCheckoutedItems.OutBets?.ToArray());

            this.lvCartCheckoutedItems = FindViewById<ListView>(Resource.Id.listCartCheckoutedItems);
            this.lvCartCheckoutedItems.Adapter = this.itemsAdapter;

            string currencySymbol;
            // The boolean result is not checked, so currencySymbol is used as the out parameter
            // left it. AuthorizationManager.accountInfo is dereferenced without a check.
            Core.Utils.Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currencySymbol);

            // Disposing the Java wrapper releases only the managed handle; the TextView stays in
            // the layout with its new text.
            using (var systemLabel = FindViewById<TextView>(Resource.Id.txtCartCheckoutTitle))
            {
                var checkoutType = checkoutParameters.CheckoutType;
                // A BetType other than these four matches no case, so the layout keeps its
                // defaults.
                switch (checkoutType)
                {
                    case HybridCart.BetType.SYSTEM:
                    case HybridCart.BetType.EXPRESS:
                        // The system is the one whose Id equals the first out-bet's Id. With no
                        // out-bets the comparison is against null, so no system matches and
                        // cartSystem and systemCoef stay null.
                        HybridCartSystem cartSystem = cartCheckoutedItems.Systems?.FirstOrDefault(a => a.Id == (cartCheckoutedItems.OutBets?.FirstOrDefault()?.Id));
                        decimal? systemCoef = cartSystem?.Coefficient;

                        // Only the first out-bet's stake and bonus are used, even when there are
                        // several.
                        var outBet = cartCheckoutedItems.OutBets?.FirstOrDefault();
                        decimal? bonusSum = outBet?.BonusSum;
                        decimal? betSum = outBet?.Sum;

                        systemLabel.Text = ((cartSystem != null) ? cartSystem.Name : null).UppercaseFirst();

                        // The list gets a new adapter over the same arrays.
                        lvCartCheckoutedItems.Adapter = new CheckoutedItemsAdapter(this, cartCheckoutedItems.Items?.ToArray(), cartCheckoutedItems.OutBets?.ToArray());
                        using (var txtOdd = FindViewById<TextView>(Resource.Id.txtCartCheckoutOdd))
                        {
                            // A null coefficient leaves the odds text empty.
                            txtOdd.Text = systemCoef?.ToString();
                        }
                        using (var txtWinnings = FindViewById<TextView>(Resource.Id.txtCartCheckoutWinnings))
                        {
                            // The format "0.00## " gives two to four decimals plus a trailing
                            // space. This shows coefficient × stake, e.g. 2.5 × 100 gives
                            // "250.00 ", with the currency symbol when there is a bonus. A null
                            // bonusSum makes "> 0" false, and any null operand yields an empty
                            // number.
                            txtWinnings.Text = bonusSum > 0 ? string.Format(Resources.GetString(Resource.String.cart_edit_checkout_checkout_currency_label), (systemCoef * betSum)?.ToString("0.00## "), currencySymbol) : string.Format(Resources.GetString(Resource.String.cart_edit_checkout_checkout_completed_check_winnings_rub), (systemCoef * betSum)?.ToString("0.00## "));
                        }
                        using (var txtBonus = FindViewById<TextView>(Resource.Id.txtCartCheckoutBonus))
                        {
                            // This row shows the stake itself, formatted like the winnings. For
                            // example, betSum 100 gives "100.00 ", followed by the currency symbol
                            // only when bonusSum is above zero.
                            txtBonus.Text = bonusSum > 0 ? string.Format(Resources.GetString(Resource.String.cart_edit_checkout_checkout_currency_label), betSum?.ToString("0.00## "), currencySymbol) : string.Format(Resources.GetString(Resource.String.cart_edit_checkout_checkout_completed_check_winnings_rub), betSum?.ToString("0.00## "));
                        }

                        break;

                    case HybridCart.BetType.QUICK:
                    case HybridCart.BetType.ORDINAR:
                        // QUICK and ORDINAR share the same layout changes, and only QUICK also
                        // hides the back-to-cart button.
                        if (checkoutType == HybridCart.BetType.QUICK)
                        {
                            FindViewById<Button>(Resource.Id.btnBackToCart).Visibility = ViewStates.Gone;
                        }
                        using (var txtOdd = FindViewById<TextView>(Resource.Id.txtCartCheckoutOdd))
                        {
                            txtOdd.Visibility = ViewStates.Gone;
                        }
                        using (var lblOdd = FindViewById<TextView>(Resource.Id.lblCartCheckoutOdd))
                        {
                            lblOdd.Visibility = ViewStates.Gone;
                        }
                        using (var lblWinnings = FindViewById<TextView>(Resource.Id.lblCartCheckoutWinnings))
                        {
                            lblWinnings.Visibility = ViewStates.Gone;
                        }
                        using (var txtWinnings = FindViewById<TextView>(Resource.Id.txtCartCheckoutWinnings))
                        {
                            txtWinnings.Visibility = ViewStates.Gone;
                        }
                        using (var lblBonus = FindViewById<TextView>(Resource.Id.lblCartCheckoutBonus))
                        {
                            lblBonus.Visibility = ViewStates.Gone;
                        }
                        using (var txtBonus = FindViewById<TextView>(Resource.Id.txtCartCheckoutBonus))
                        {
                            txtBonus.Visibility = ViewStates.Gone;
                        }
                        // These types have no system name, so the title uses the generic
                        // system_checkout string.
                        systemLabel.Text = GetString(Resource.String.system_checkout).UppercaseFirst();

                        lvCartCheckoutedItems.Adapter = new CheckoutedItemsAdapter(this, cartCheckoutedItems.Items?.ToArray(), cartCheckoutedItems.OutBets?.ToArray());

                        break;
                }
            }

            // pbLoading must be assigned before AdjustCountersState, which sets its visibility at
            // the end.
            pbLoading = base.FindViewById<ProgressBar>(Resource.Id.pbLoading);
            pbLoading.Visibility = ViewStates.Invisible;

            AdjustCountersState(cartCheckoutedItems);

            // Both handlers are attached here, and OnResume (which Android calls after OnCreate)
            // registers the receiver.
            this.checkoutResultReceiver = new CheckoutResultReceiver();
            this.checkoutResultReceiver.CheckoutCompleted += this.OnCheckoutCompleted;
            this.checkoutResultReceiver.Error += this.OnCheckoutError;
        }

        /// <summary>
        /// The BL error with code 7 gets the dedicated invalid-bet-count title and details, and
        /// every other error shows the service message with its CallError.
        /// </summary>
        private void OnCheckoutError(string message, string error, CallError callError)
        {
            pbLoading.Visibility = ViewStates.Invisible;
            if (callError.ErrorType == CallError.ErrorTypes.BL && callError.Code == 7)
            {
                ShowErrorDetails(Resource.String.cart_edit_checkout_invalid_bet_count, Resource.String.cart_edit_checkout_invalid_bet_count_details, null);
            }
            else
            {
                ShowErrorDetails(message, callError, null);
            }
        }

        /// <summary>
        /// Builds the counter text and colours from the given cart. With isCheckoutCompleted set to
        /// true, both buttons are enabled, the title is the checkout-completed string and the
        /// progress bar is invisible. For example, 3 out-bets give the bets counter formatted with
        /// 3 on a Success background, and 0 out-bets give empty text on a Warning background.
        /// </summary>
        protected void AdjustCountersState(HybridCart checkoutedItems)
        {
            bool isCheckoutCompleted = true;

            int itemsCount = 0;
            // A null OutBets counts as zero bets.
            int outBetsCount = checkoutedItems.OutBets == null ? 0 : checkoutedItems.OutBets.Count();

            FindViewById<Button>(Resource.Id.btnClose).Enabled = isCheckoutCompleted;
            FindViewById<Button>(Resource.Id.btnBackToCart).Enabled = isCheckoutCompleted;

            var checkoutCompletedStatusText = FindViewById<TextView>(Resource.Id.txtCheckoutCompletedStatus);
            string checkoutCompletedStatus = string.Empty;

            if (outBetsCount > 0)
            {
                checkoutCompletedStatus += string.Format(Resources.GetString(Resource.String.cart_edit_checkout_checkout_completed_bets_counter), outBetsCount);

                if (itemsCount > 0)
                {
                    checkoutCompletedStatus += "<br/>";
                }
            }

            if (itemsCount > 0)
            {
                checkoutCompletedStatus += string.Format(Resources.GetString(Resource.String.cart_edit_checkout_date_check_done_items_counter), itemsCount);
            }

            // FromHtml is used because the status may join counters with "<br/>".
            checkoutCompletedStatusText.TextFormatted = Android.Text.Html.FromHtml(checkoutCompletedStatus);
            var bgView = this.FindViewById(Resource.Id.rlFooter);
            var txtCounter = this.FindViewById(Resource.Id.llCheckoutCompletedStatus);
            if (isCheckoutCompleted)
            {
                // The status area and the footer always get the same colour.
                txtCounter.SetBackgroundColor(CheckoutedItemsAdapter.GetBackgroundColor(outBetsCount > 0 ? CheckoutState.Success : CheckoutState.Warning));
                bgView.SetBackgroundColor(CheckoutedItemsAdapter.GetBackgroundColor(outBetsCount > 0 ? CheckoutState.Success : CheckoutState.Warning));
            }
            else
            {
                txtCounter.SetBackgroundColor(CheckoutedItemsAdapter.GetBackgroundColor(CheckoutState.Pending));
                bgView.SetBackgroundColor(CheckoutedItemsAdapter.GetBackgroundColor(CheckoutState.Pending));
            }

            FindViewById<TextView>(Resource.Id.txtCheckoutTitle).Text = GetCheckoutCompletedStatusTitle(isCheckoutCompleted);
            pbLoading.Visibility = isCheckoutCompleted ? ViewStates.Invisible : ViewStates.Visible;
        }

        /// <summary>
        /// Subclasses can override this. The value true gives the checkout-completed title and
        /// false gives the check-completed title.
        /// </summary>
        protected virtual string GetCheckoutCompletedStatusTitle(bool isCheckoutCompleted)
        {
            return isCheckoutCompleted ? this.GetString(Resource.String.cart_edit_checkout_title_checkout_completed) : this.GetString(Resource.String.cart_edit_checkout_title_check_completed);
        }

        protected virtual string GetCheckoutCompletedCounter()
        {
            return this.GetString(Resource.String.cart_edit_checkout_checkout_completed_bets_counter);
        }

        /// <summary>
        /// The cart is saved from the field, so it reflects any update made by OnCheckoutCompleted.
        /// The parameters are copied unchanged from the original intent's bytes. The keys match the
        /// ones OnCreate reads.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString("CheckoutedItems", Newtonsoft.Json.JsonConvert.SerializeObject(this.cartCheckoutedItems));
            outState.PutByteArray("CheckoutParameters", this.Intent.GetByteArrayExtra("CheckoutParameters"));
        }

        /// <summary>
        /// When items are present, the list is always rebuilt from them, but the counters and the
        /// stored cart change only when result is true. When items are null, the message is shown
        /// only if it is not blank; otherwise nothing beyond hiding the progress bar happens.
        /// </summary>
        public virtual void OnCheckoutCompleted(bool result, string message, HybridCart items, HybridCartManager.CheckoutParameters checkoutParameters)
        {
            this.pbLoading.Visibility = ViewStates.Gone;

            if (items != null)
            {
                this.itemsAdapter = new CheckoutedItemsAdapter(this, items.Items?.ToArray(), items.OutBets?.ToArray());
                this.lvCartCheckoutedItems = this.FindViewById<ListView>(Resource.Id.listCartCheckoutedItems);
                this.lvCartCheckoutedItems.Adapter = this.itemsAdapter;

                if (result)
                {
                    AdjustCountersState(items);
                    cartCheckoutedItems = items;
                }
            }
            else if (!string.IsNullOrWhiteSpace(message))
            {
                ShowErrorDetails(message, "");
            }
        }

        /// <summary>
        /// Sets the progress label and recomputes the counters from the cart passed in.
        /// </summary>
        public virtual void OnCheckoutProgressChanged(HybridCart checkoutedItems, CartManager.CheckoutProgress progress)
        {
            FindViewById<TextView>(Resource.Id.txtCheckoutProgress).Text = GetString(Resource.String.cart_edit_checkout_items_process_label);
            AdjustCountersState(checkoutedItems);
        }

        /// <summary>
        /// Returns Result.Ok with the "back" extra to the caller. Close passes false and
        /// back-to-cart passes true. OverridePendingTransition after Finish sets the exit
        /// animation.
        /// </summary>
        protected void CloseActivity(bool backToCart)
        {
            var intent = new Intent(this, typeof(CartEditCheckout)).PutExtra("back", backToCart);
            SetResult(Result.Ok, intent);
            this.Finish();
            OverridePendingTransition(Resource.Animation.my_anim, Resource.Animation.my_anim_fadeout);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // These are the five service actions the receiver listens for while the activity is
            // resumed.
            var intentFilter = new IntentFilter();
            intentFilter.AddAction(CheckoutService.ACTION_CHECKOUT_HYBRID_CART_COMPLETED);
            intentFilter.AddAction(CheckoutService.ACTION_CHECKOUT_QUICK_BET_COMPLETED);
            intentFilter.AddAction(CheckoutService.ACTION_CHECKOUT_HYBRID_CART_PROGRESS);
            intentFilter.AddAction(CheckoutService.ACTION_SHOW_ERROR_MESSAGE);
            intentFilter.AddAction(CheckoutService.NOTIFICATION_CHECKED);

            // подписываемся на окончание обработки заявок
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(this.checkoutResultReceiver, intentFilter);

            try
            {
                // Consumes a result that CheckoutService has stored. An error is shown first, and
                // the result still goes through OnCheckoutCompleted. ClearResult then keeps the
                // same result from being handled again on the next resume.
                var checkoutResult = CheckoutService.LoadResult();
                if (checkoutResult != null)
                {
                    if (checkoutResult.error != null)
                    {
                        ShowErrorDetails(checkoutResult.message, checkoutResult.error, null);
                    }

                    this.OnCheckoutCompleted(checkoutResult.result, checkoutResult.message, checkoutResult.successCart, checkoutResult.checkoutParameters);
                    CheckoutService.ClearResult();
                }
            }
            catch (Exception)
            {
            }

            // Cancels the posted notifications with the listed ids.
            NotificationManager notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
            int[] cancelNotificationIds = { 1, 1 };
            foreach (var id in cancelNotificationIds)
            {
                notificationManager.Cancel(id);
            }

            // The returned task is not awaited, so OnResume finishes without waiting for the
            // refresh.
            AuthorizationManager.GetAccountInfoTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage, false); // принудительно обновляем информацию о балансе клиента
        }

        /// <summary>
        /// Unregistering here pairs with the registration in OnResume, so no broadcasts reach the
        /// receiver while the activity is paused.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            // отписываемся от окончания обработки заявок
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(this.checkoutResultReceiver);
        }
    }
}
