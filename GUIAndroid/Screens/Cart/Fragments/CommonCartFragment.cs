/*
 * Base fragment for cart screens that reacts to checkout broadcasts. OnAttach creates a
 * CheckoutResultReceiver and routes its events to overridable handlers, OnResume registers it with
 * the local broadcast manager for subclass-supplied actions plus fixed ones and then refreshes,
 * and OnPause unregisters it, so broadcasts reach the fragment only while it is resumed.
 * Subclasses supply the action list and checkout button logic and may extend UpdateData and the
 * handlers.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Widget;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;

namespace GUIAndroid.Screens.Cart.Fragments {
    public abstract class CommonCartFragment : Fragment
    {
        protected TextView tvError;
        protected TextView tvHint;
        protected Button btnCheckout;

        protected string CurrencySymbol;

        protected CheckoutResultReceiver checkoutResultReceiver;

        /// <summary>
        /// The host activity must be a CommonCartEditCheckout for this flag to be read.
        /// </summary>
        protected bool IsVip { get => (Activity as CommonCartEditCheckout).IsVIP; }

        public abstract void AdjustCheckoutButtonAvailability();

        public virtual void OnVipModeChanged(bool IsVipEnabled) {
            UpdateData();
        }

        /// <summary>
        /// Null or empty hides the error label; unlike ShowHint, a whitespace-only result is still
        /// shown.
        /// </summary>
        protected void AdjustErrorMessage(string result)
        {
            if (tvError != null)
            {
                if (string.IsNullOrEmpty(result))
                {
                    tvError.Visibility = Android.Views.ViewStates.Gone;
                }
                else
                {
                    tvError.Visibility = Android.Views.ViewStates.Visible;
                    tvError.Text = result;
                }
            }
        }

        public virtual void UpdateData()
        {
            // Because CurrencySymbol is an out argument, the field is overwritten on every refresh
            // whether or not the lookup succeeds.
            Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out CurrencySymbol);

            AdjustErrorMessage("");
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // A new receiver is built on each attach, and since OnAttach precedes OnResume it
            // exists before registration; a repaint request calls UpdateData directly.
            checkoutResultReceiver = new CheckoutResultReceiver();
            checkoutResultReceiver.CheckoutCompleted += OnCheckoutCompleted;
            checkoutResultReceiver.CheckoutProgressChanged += OnCheckoutProgressChanged;
            checkoutResultReceiver.Error += OnCheckoutError;
            checkoutResultReceiver.CartRepaintNeeded += UpdateData;
        }

        public abstract List<string> GetReceiverActions();

        public virtual void OnCheckoutError(string title, string details, CallError error) { }

        public virtual void OnCheckoutProgressChanged(CommonCheckoutedItems checkoutedItems, CartManager.CheckoutProgress currentStep) { }

        /// <summary>
        /// The default completion shows the returned message as an error, where an empty one hides
        /// the label, then lets the subclass re-evaluate the checkout button.
        /// </summary>
        public virtual void OnCheckoutCompleted(bool result, string message, HybridCart items, HybridCartManager.CheckoutParameters checkoutParameters)
        {
            AdjustErrorMessage(message);
            AdjustCheckoutButtonAvailability();
        }

        public override void OnResume()
        {
            base.OnResume();

            var intent = new IntentFilter();

            foreach (var action in GetReceiverActions())
            {
                intent.AddAction(action);
            }

            intent.AddAction(HelpdeskManager.CurrencyListUpdatedEvent);
            intent.AddAction("UNREADABLE_ACTION");

            // The same receiver instance must be unregistered in OnPause, keeping each resume and
            // pause balanced.
            LocalBroadcastManager.GetInstance(Android.App.Application.Context).RegisterReceiver(checkoutResultReceiver, intent);

            // Refreshing on every resume shows changes made while paused, when no broadcasts were
            // delivered.
            UpdateData();
        }

        public override void OnPause()
        {
            base.OnPause();

            LocalBroadcastManager.GetInstance(Android.App.Application.Context).UnregisterReceiver(checkoutResultReceiver);
        }

        public void ShowHint(string message)
        {
            if (tvHint != null)
            {
                tvHint.Text = message;
                tvHint.Visibility = string.IsNullOrWhiteSpace(message) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            }
        }

        public void HideHint()
        {
            if (tvHint != null)
            {
                // Text is cleared as well as hidden, so a later visibility change cannot reveal a
                // stale hint.
                tvHint.Text = "";
                tvHint.Visibility = Android.Views.ViewStates.Gone;
            }
        }
    }
}
