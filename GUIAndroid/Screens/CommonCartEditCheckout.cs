/*
 * Base activity for the cart screen: it shows the cart in tabbed fragments on a ViewPager and lets
 * the user refresh it, delete items, clear it and set checkout options with two footer checkboxes.
 * Subclasses supply the tab fragments, their titles, the layout, sliding-menu and title resource
 * ids, and the checkout call itself. Cart state lives in the static HybridCartManager.CurrentCart;
 * refresh, delete and clear each end in RefreshCartTask, which reloads the list, updates the
 * footer and menu, and broadcasts ACTION_CART_ITEMS_UPDATED. A CheckoutResultReceiver reports
 * checkout progress, completion and errors back to the virtual handlers here; it is registered in
 * OnResume and unregistered in OnPause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using GUIAndroid.Screens.Cart.Fragments;
using Android.Runtime;
using Core.BL;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.DL;
using Java.Interop;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using ActionBarDrawerToggle = Android.Support.V7.App.ActionBarDrawerToggle;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Fragment = Android.Support.V4.App.Fragment;
using Thread = System.Threading.Thread;
using Options = Android.Graphics.BitmapFactory.Options;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// AdjustResize lets the footer checkboxes stay above the soft keyboard, and the listed
    /// configuration changes are handled without recreating the activity.
    /// </summary>
    [Activity(Label = "", WindowSoftInputMode = SoftInput.AdjustResize,
           ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public abstract class CommonCartEditCheckout : AuthorizationRequiredActivity
    {
        /// <summary>
        /// Public so the tab fragments can read and set the bet system that is selected in the
        /// cart.
        /// </summary>
        public HybridCartSystem SelectedBetSystem;
        /// <summary>
        /// Created in OnCreate, but it only receives broadcasts between OnResume and OnPause.
        /// </summary>
        protected CheckoutResultReceiver checkoutResultReceiver;
        /// <summary>
        /// Set by DeleteCartItem; HideProgress and OnPause dismiss it if it is still present.
        /// </summary>
        protected ProgressDialog progressDialog;
        protected CheckBox chbxClearCartAfterCheckout;
        protected CheckBox chbxVipCheckout;
        /// <summary>
        /// Stays null until OnCreateOptionsMenu runs, which is why AdjustClearCartMenuItem checks
        /// it first.
        /// </summary>
        protected IMenuItem clearCartMenuItem;

        protected TabLayout _tabs;
        protected ViewPager _pager;
        protected CartPagerAdapter _adapter;
        /// <summary>
        /// Holds the open clear-cart confirmation so OnPause can dismiss it; its DismissEvent sets
        /// it back to null.
        /// </summary>
        protected AlertDialog clearCartDialog;

        /// <summary>
        /// Subclasses must assign these three ids before calling base.OnCreate, because OnCreate
        /// passes them to SetContentView, SetSlidingMenuView and CreateSlidingMenu.
        /// </summary>
        protected int layoutResId;
        protected int slidingMenuResId;
        protected int titleResId;

        public abstract void DoCartCheckout(Core.BL.Managers.HybridCartManager.CheckoutParameters checkoutParams);
        protected abstract CommonCartFragment[] CreateTabs();
        protected abstract string[] GetTabsTitles();

        /// <summary>
        /// True only when the VIP box is checked and also visible, so a stale check on a hidden box
        /// (live items or a VIP restriction) never asks for VIP checkout.
        /// </summary>
        public bool IsVIP
        {
            get
            {
                return chbxVipCheckout.Checked && chbxVipCheckout.Visibility == ViewStates.Visible;
            }
        }

        public bool ClearCartAfterCheckout
        {
            get
            {
                return chbxClearCartAfterCheckout.Checked;
            }
        }

        /// <summary>
        /// The receiver's events are wired before any layout work, and the adapter exists before
        /// the checkbox handler that uses it is attached.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            checkoutResultReceiver = new CheckoutResultReceiver();
            checkoutResultReceiver.CheckoutProgressChanged += OnCheckoutProgressChanged;
            checkoutResultReceiver.CheckoutCompleted += OnCheckoutCompleted;
            checkoutResultReceiver.Error += OnCheckoutError;

            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            SetContentView(layoutResId);

            _tabs = FindViewById<TabLayout>(Resource.Id.tabs);
            _pager = FindViewById<ViewPager>(Resource.Id.pager);


            _adapter = new CartPagerAdapter(GetTabsTitles(), CreateTabs(), SupportFragmentManager);      

            chbxVipCheckout = FindViewById<CheckBox>(Resource.Id.chbxVipCheckout);

            chbxClearCartAfterCheckout = FindViewById<CheckBox>(Resource.Id.chbxClearCartAfterCheckout);

            // Passes each change of the VIP box to the adapter, so every tab can redraw itself for
            // VIP mode.
            chbxVipCheckout.CheckedChange += delegate (object s, CompoundButton.CheckedChangeEventArgs args) {
                _adapter.SetVipMode(args.IsChecked);
            };

            SetSlidingMenuView(slidingMenuResId);

            _pager.Adapter = _adapter;

            // Closes the soft keyboard whenever the user swipes to another tab, so it does not
            // stay open over a page with no focused input.
            _pager.PageSelected += (sender, args) =>
            {
                if (CurrentFocus != null)
                    (GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager).HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            };

            _tabs.SetupWithViewPager(_pager);

            SetSupportProgressBarVisibility(false);

            CreateSlidingMenu(titleResId);

            _tabs.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.primaryColor));

            // Opens the second tab when the current cart already has systems; otherwise the first
            // tab stays selected.
            if (Core.BL.Managers.HybridCartManager.CurrentCart?.Systems?.Count > 0)
                _tabs.GetTabAt(1).Select();
                
        }

        /// <summary>
        /// A business-logic INACTIVE_BRANCH error is shown with a fixed localized title and
        /// message; any other error is shown with the given title and the error's own details.
        /// Neither case offers a retry action.
        /// </summary>
        public virtual void OnCheckoutError(string title, string details, CallError error)
        {
			HideProgress();

            if (error.Code == (int)ECheckoutParameterErrorCode.INACTIVE_BRANCH && error.ErrorType == CallError.ErrorTypes.BL)
                ShowErrorDetails(Resource.String.cartCheckoutParameterErrorTitle, Resource.String.inactiveBranchError, null);
            else
				ShowErrorDetails(title, error, null);
        }

        /// <summary>
        /// Copies stakes from the cart as it was before checkout onto the cart after checkout,
        /// matching items by Position and EventId rather than by dictionary key. For example, an
        /// item after checkout at position 2 for event 500 takes the Sum of the first pre-checkout
        /// item at position 2 for event 500; items with no match keep their own Sum.
        /// </summary>
        protected void FillCartSums(Dictionary<long, CommonCartItem> preCheckoutCartItems, Dictionary<long, CommonCartItem> afterCheckoutCartItems)
        {
            foreach (var item in afterCheckoutCartItems.Values)
            {
                var newPreCheckoutItems = preCheckoutCartItems.Values.Where(a => a.Position == item.Position && a.EventId == item.EventId).FirstOrDefault();
                if (newPreCheckoutItems != null)
                    item.Sum = newPreCheckoutItems.Sum;
            }           
        }

        public void HideProgress()
        {
            if (progressDialog != null)
                progressDialog.Dismiss();
        }

        /// <summary>
        /// Default handling only closes the progress dialog; subclasses override this to react to
        /// the result.
        /// </summary>
        public virtual void OnCheckoutCompleted(bool result, string message, HybridCart items, Core.BL.Managers.HybridCartManager.CheckoutParameters checkoutParameters)
		{
            HideProgress();
        }

        public virtual void OnCheckoutProgressChanged(CommonCheckoutedItems checkoutedItems, CartManager.CheckoutProgress progress)
        {
            HideProgress();
        }

        protected async Task<BaseApiCallCompletedEventArgs> RemoveItemTask(CancellationToken token, string id)
        {
            var result = await CartManager.HybridCartRemoveItemTaskAsync(token, id, LanguageMapper.CurrentLanguage);
            return result;
        }

        /// <summary>
        /// Empties only the in-memory item list of the current cart and makes no server call; a
        /// missing cart or item list is ignored.
        /// </summary>
        protected void ClearCart()
        {
            var cart = Core.BL.Managers.HybridCartManager.CurrentCart;
            if (cart == null) return;
            var cartItems = cart?.Items;
            if (cartItems == null) return;
            cartItems.Clear();
        }

        protected async Task<BaseApiCallCompletedEventArgs> GetCartItemsTask(CancellationToken token)
        {
            var result = await CartManager.HybridCartListItemsTaskAsync(token, LanguageMapper.CurrentLanguage);
            return result;
        }

        /// <summary>
        /// Returns 0 when there is no cart or no item list, so callers can compare the count
        /// without null checks.
        /// </summary>
        public int GetCartItemsCount()
        {
            return Core.BL.Managers.HybridCartManager.CurrentCart?.Items?.Count ?? 0;
        }

        /// <summary>
        /// The clear-after-checkout box is shown only when the cart has items. The VIP box is
        /// hidden when any item has a nonzero IsLive or when VipRestrict is nonzero; if accountInfo
        /// is null the comparison null != 0 is true, so the VIP box is hidden then too.
        /// </summary>
        protected virtual void UpdateFooterControlsVisibility()
        {
            if (Core.BL.Managers.HybridCartManager.CurrentCart?.Items?.Count() > 0)
                chbxClearCartAfterCheckout.Visibility = ViewStates.Visible;
            else
                chbxClearCartAfterCheckout.Visibility = ViewStates.Gone;

            if (Core.BL.Managers.HybridCartManager.CurrentCart?.Items?.Any(a => a.IsLive != 0) == true ||
                Core.BL.Managers.AuthorizationManager.accountInfo?.VipRestrict != 0)
            {
                chbxVipCheckout.Visibility = ViewStates.Gone;
            }
            else
                chbxVipCheckout.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Runs only when ClearAsyncOperations returns false. The new token source is added to
        /// ctsList and removed after the load unless it was cancelled while the load ran.
        /// </summary>
        protected async Task RefreshCartTask()
        {
            if (!ClearAsyncOperations())
            {
                var asyncOperationCTS = new CancellationTokenSource();
                ctsList.Add(asyncOperationCTS);
                CancellationToken cancellationToken = asyncOperationCTS.Token;

                AdjustRefreshMenuItem();

                try
                {
                    // The cart is reloaded, then the footer, the pull-to-refresh spinner, the cart
                    // view or error dialog, and the clear-cart menu item are updated in that
                    // order.
                    var result = await GetCartItemsTask(CancellationToken.None);

                    if (!cancellationToken.IsCancellationRequested)
                        ctsList.Remove(asyncOperationCTS);

                    AdjustRefreshMenuItem();

                    UpdateFooterControlsVisibility();

                    if (refresher != null)
                        refresher.Refreshing = false;

                    if (result.Error != null)
                        ShowErrorDetails(Resource.String.cartCheckoutRefreshingErrorTitle, result.Error, async delegate { await RefreshCartTask(); });
                    else
                        RepaintCart();

                    AdjustClearCartMenuItem();

                    // After a successful load the refresh item is locked for 3 seconds; the
                    // finally block unlocks it whether the load succeeded, failed or threw.
                    if (result.Error == null)
                    {
                        LockRefreshItem(true);
                        await Task.Delay(3000);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    LockRefreshItem(false);
                }
            }
        }

        /// <summary>
        /// Shows an indeterminate progress dialog during the server removal. Results are acted on
        /// only while isVisible is true: an error opens a dialog whose retry repeats this delete,
        /// and a success reloads the cart.
        /// </summary>
        public async Task DeleteCartItem(string id)
        {
            progressDialog = ProgressDialog.Show(this, GetString(Resource.String.cartCheckoutRefreshingConnectionTitle),
               GetString(Resource.String.cartCheckoutRefreshingConnectionDetails), true);

            var result = await RemoveItemTask(CancellationToken.None, id);

            progressDialog.Dismiss();

            if (isVisible )
            {
                if (result.Error != null)
                    ShowErrorDetails(Resource.String.cartCheckoutRefreshingErrorTitle, result.Error, async delegate { await DeleteCartItem(id);} );
                else
                    await RefreshCartTask();
            }
        }

        /// <summary>
        /// Clears the local list, then reloads it from the server; if the screen is still visible
        /// and the reloaded cart is empty, the activity closes with a slide animation.
        /// </summary>
        public async Task OnClearCart()
        {
            ClearCart();
            await RefreshCartTask();
       
            if (isVisible)
            {
                if (GetCartItemsCount() < 1)
                {
                    Finish();
                    OverridePendingTransition(Resource.Animation.slide_out_left, Resource.Animation.slide_in_right);
                }
            }
        }     

        /// <summary>
        /// The broadcast also reaches this activity's own receiver, which OnResume registers for
        /// the same action. The empty-cart hint is shown at a count of 0 and hidden otherwise.
        /// </summary>
        protected void RepaintCart()
        {
            LocalBroadcastManager.GetInstance(Android.App.Application.Context).SendBroadcast(new Intent(EventAction.ACTION_CART_ITEMS_UPDATED));

            if (GetCartItemsCount() == 0)
                ShowHint(Resource.String.emptyCartMessage);
            else
                HideHint();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Starts with an empty hint; RepaintCart sets the real one only for an authorized
            // user.
            ShowHint("");

            // Checkout-complete and cart-updated broadcasts are received only while resumed;
            // OnPause unregisters the same receiver.
            IntentFilter filter = new IntentFilter();
            filter.AddAction(EventAction.ACTION_CHECKOUT_COMPLETE);
            filter.AddAction(EventAction.ACTION_CART_ITEMS_UPDATED);
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(checkoutResultReceiver, filter);

            if (AuthorizationManager.IsAuthorized)
                RepaintCart();

            UpdateFooterControlsVisibility();
        }

        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            // The refresh runs only when the refresher's Clickable is false; the spinner is
            // stopped in either case.
            if (!refresher.Clickable)
                await RefreshCartTask();

            refresher.Refreshing = false;
        }

        /// <summary>
        /// Unregisters the receiver registered in OnResume and closes any open confirmation or
        /// progress dialog so none outlives the paused screen.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            LocalBroadcastManager.GetInstance(this).UnregisterReceiver(checkoutResultReceiver);

            if (clearCartDialog != null)
                clearCartDialog.Dismiss();

            HideProgress();
        }

        /// <summary>
        /// Keeps references to the refresh and clear-cart items so later cart changes and drawer
        /// events can show or hide them.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.MenuInflater.Inflate(Resource.Menu.cart_menu, menu);

            refreshMenuItem = menu.FindItem(Resource.Id.menu_refresh);

            clearCartMenuItem = menu.FindItem(Resource.Id.menu_clear_cart);

            AdjustRefreshMenuItem();

            AdjustClearCartMenuItem();

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            switch (item.ItemId)
            {
                case Resource.Id.menu_refresh:
                    Core.Logging.Log("menu_refresh");

					// The refresh is started on the UI thread because it updates views and menu
					// items.
					base.RunOnUiThread(new Action(async () => await RefreshCartTask()));

					return true;
                case Resource.Id.menu_clear_cart:
                    {
                        Core.Logging.Log("mmenu_clear_cart");
                        // The cart is cleared only from the Yes button; Cancel does nothing except
                        // close the dialog.
                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        builder.SetIcon(Android.Resource.Drawable.IcDialogAlert).SetTitle(GetString(Resource.String.clearCartMessage))
                            .SetPositiveButton(GetString(Android.Resource.String.Yes), async delegate (object s, DialogClickEventArgs arg) 
                            {
                                await OnClearCart();
                            })
                            .SetNegativeButton(GetString(Android.Resource.String.Cancel), delegate (object s, DialogClickEventArgs arg) { });

                        clearCartDialog = builder.Create();
                        clearCartDialog.Show();
                        // Resetting the field on dismiss keeps OnPause from dismissing a dialog
                        // that is already closed.
                        clearCartDialog.DismissEvent += delegate {
                            clearCartDialog = null;
                        };
                        return true;
                    }
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// The clear-cart item is shown only when the cart has at least one item.
        /// </summary>
        protected void AdjustClearCartMenuItem()
        {
            if (clearCartMenuItem != null)
                clearCartMenuItem.SetVisible(GetCartItemsCount() > 0);
        }

        /// <summary>
        /// Both cart actions are hidden while the sliding menu is open.
        /// </summary>
        protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerOpened(sender, e);

            refreshMenuItem.SetVisible(false);
            clearCartMenuItem.SetVisible(false);
        }

        /// <summary>
        /// Refresh always comes back when the drawer closes, but clear-cart comes back only if the
        /// cart still has items.
        /// </summary>
        protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerClosed(sender, e);

            refreshMenuItem.SetVisible(true);
            AdjustClearCartMenuItem();
        }
    }
}
