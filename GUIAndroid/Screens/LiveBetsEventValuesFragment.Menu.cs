/*
 * Drives the options menu of the live event coefficient screen. OnCreateOptionsMenu inflates the
 * menu and caches its items in fields, and the other helpers read those fields to keep icons and
 * visibility in step with three things: quick bet mode (bgl and bgm), the host activity's
 * selectedVisualGroups, and the current cart's item count. OnOptionsItemSelected sends taps to one
 * of three paths: the filter request, a refresh, or the quick bet toggle, which may go through a
 * dialog first. Helpers without null checks, such as HideRefreshAndShowFilter, expect
 * OnCreateOptionsMenu to have run already.
 */
namespace GUIAndroid.Screens
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;
    using Android.Animation;
    using Android.App;
    using Android.Content;
    using Android.Content.Res;
    using Android.OS;
    using Android.Support.Design.Widget;
    using Android.Support.V4.Content;
    using Android.Support.V4.Graphics.Drawable;
    using Android.Support.V7.Widget;
    using Android.Support.V7.Widget.Helper;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using Core;
    using Core.BL;
    using static Core.BL.CommonForm;
    using Core.BL.Managers;
    using XamDroid.ExpandableRecyclerView;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Экран детализированного отображения коэффициентов для сообщения live-события
    /// </summary>
    public partial class LiveBetsEventValuesFragment : LiveFragment
    {
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The menu is inflated first because every FindItem below looks up an item in it, and
            // the results are kept in fields for the other methods.
            inflater.Inflate(Resource.Menu.menu_live_event, menu);

            refreshMenuItem = menu.FindItem(Resource.Id.action_refresh);
            quickBetMenuItem = menu.FindItem(Resource.Id.action_quickbet);
            filterMenuItem = menu.FindItem(Resource.Id.action_filter);

            //hard-coded cart icon
            cartMenuItem = menu.FindItem(Resource.Id.action_cart);
            // The cart item gets a custom layout so a badge can be drawn. A custom action view
            // receives its own clicks, so the handler is attached to the layout rather than
            // handled in OnOptionsItemSelected.
            cartMenuItem.SetActionView(Resource.Layout.mycarticon);

            ((RelativeLayout)cartMenuItem.ActionView).FindViewById<ImageView>(Resource.Id.cart_view_btn_ImageView).SetImageResource(Resource.Drawable.cart_white_24dp);
            ((RelativeLayout)cartMenuItem.ActionView).Click += OnCartClicked;

            // Unauthorized users never see the quick bet button.
            quickBetMenuItem.SetVisible(AuthorizationManager.IsAuthorized);
            updateMenuItems();
            AdjustRefreshMenuItem();
            // Sets the filter icon from the current selection.
            showFilterMenuItem();

            base.OnCreateOptionsMenu(menu, inflater);
        }

        protected void OnCartClicked(object sender, EventArgs e)
        {
            // When the fragment is detached, Activity is unavailable, so a late click is ignored.
            if (IsAdded)
            {
                Intent intent = new Intent(Activity, typeof(CartEditCheckout));
                StartActivity(intent);
                // The custom transition is applied right after starting the cart activity.
                Activity.OverridePendingTransition(Resource.Animation.open_next, Resource.Animation.close_main);
            }
        }

        //------------------------------------------------------------------------------------------
        private void showFilterMenuItem()
        {
            if (filterMenuItem is null)
                return;

            // A null selection and an empty one both get the plain icon. Only a non-empty
            // selection, for example one group, gets the active icon.
            if (((LiveBetsEventValuesScreen)Activity).selectedVisualGroups is null)
            {
                filterMenuItem.SetIcon(Resource.Drawable.ic_white_filter_list_black_24dp);
            }
            else if (((LiveBetsEventValuesScreen)Activity).selectedVisualGroups.Count() > 0)
            {
                filterMenuItem.SetIcon(Resource.Drawable.ic_white_filter_list_black_24dp_active);
            }
            else
            {
                filterMenuItem.SetIcon(Resource.Drawable.ic_white_filter_list_black_24dp);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Items handled here return true, and all others fall through to the base
            // implementation.
            switch (item.ItemId)
            {
                case Resource.Id.action_filter:
                    this.showFilterMenu();
                    return true;

                case Resource.Id.action_refresh:
                    Snapshot = null;
                    Activity.RunOnUiThread(() => refreshEvents());
                    return true;

                case Resource.Id.action_quickbet:
                    {
                        // If bgl is already on, it is switched off at once. Switching it on goes
                        // through a dialog that cannot be cancelled, and only the dialog's
                        // QuickBetModeEnabled callback stores the amount and toggles the mode.
                        if (bgl)
                        {
                            this.setQuickBetMode();
                        }
                        else//включаем быстроставку
                        {
                            var dlg = QuickBetDialogFragment.NewInstance(Resources.GetString(Resource.String.arg_f_kfname_height_anim), bgm);
                            dlg.Cancelable = false;
                            dlg.QuickBetModeEnabled += OnQickBetModeChanged;
                            dlg.Show(Activity.SupportFragmentManager, "qb_dlg");
                        }
                    }
                    return true;

                // Both items show the same long toast.
                case Resource.Id.action_unavailable://Для не авторизованного пользователя
                case Resource.Id.action_live_registration:
                    Toast.MakeText(Activity, Resource.String.res_0x7f02007f_abc_action_bar_home_description, ToastLength.Long).Show();
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected void OnQickBetModeChanged(object sender, decimal e)
        {
            // The value is stored before toggling because setQuickBetMode persists bgm.
            bgm = e;
            this.setQuickBetMode();
        }

        private void showFilterMenu()
        {
            // Maps each visual group to the number of main and extra containers that list it. For
            // example, containers listing [1,2] and [2] give {group 1: 1, group 2: 2}. Nothing is
            // shown when SportEvent is null.
            var groupItemsDict = new Dictionary<VisualGroup, long>();
            if (SportEvent is SportEvent a)
            {
                var vgIDs = new List<long>();
                var groupContainers = new List<SportEvent.GroupsContainer>();
                groupContainers = SportEvent.MainCoefficients.Values.ToList();
                groupContainers.AddRange(SportEvent.ExtraCoefficients.Values.ToList());
                foreach (var cvgid in groupContainers.Select(c => c.VisualGroupIdsList).ToList())
                    vgIDs.AddRange(cvgid);
                // Duplicates are removed first because Dictionary.Add throws on a repeated key.
                vgIDs = vgIDs.Distinct().ToList();
                foreach (var vgid in vgIDs)
                {
                    groupItemsDict.Add(Core.BL.Template.VisualGroupsData[vgid], groupContainers.Count(c => c.VisualGroupIdsList.Contains(vgid)));
                }

                ((IFilterableByBetTypes)Activity).ShowFilterRequested(groupItemsDict, ((LiveBetsEventValuesScreen)Activity).selectedVisualGroups);
            }
        }

        //быстрые ставки
        private void setQuickBetMode()
        {
            // The assignment inside the call flips bgl and saves the new value in one step, and
            // the amount is saved alongside it.
            var editor = Core.BL.Managers.SettingsManager.localSettings
                .PutValue(nameof(bgl), bgl = !bgl)
                .PutValue(nameof(bgm), (float)bgm).Commit();//сохранить разницу коэфа, куда бы не уходил

            // Turning quick bet mode off empties the current cart's items.
            if (!bgl)
            {
                var hc = HybridCartManager.CurrentCart;
                if (hc != null)
                {
                    var hci = hc.Items;
                    hci?.Clear();
                }
            }

            showQuickBetIndicator();
            // The snackbar text is chosen from the state after the toggle.
            var snack_text = bgl ? Resource.String.arg_f_kfname_height_anim : Resource.String.arg_f_kfname_height_close;
            Snackbar.Make(View, snack_text, Snackbar.LengthShort).Show();
        }

        private void showQuickBetIndicator()
        {
            if (bgl)
            {
                quickBetMenuItem.SetIcon(Resource.Drawable.ic_white_flash_on_black_24dp);
            }
            else
            {
                quickBetMenuItem.SetIcon(Resource.Drawable.ic_white_flash_off_black_24dp);
            }

            // Visibility is applied again because authorization may have changed since the menu
            // was built.
            quickBetMenuItem.SetVisible(AuthorizationManager.IsAuthorized);
        }

        private void updateTextTopTV()
        {
            // Labels are left untouched while the screen is not visible.
            if (isVisible)
            {
                if (SportEvent != null)
                {
                    clockTextView.Text = GetClock(SportEvent);
                }
                else
                {
                    clockTextView.Text = string.Empty;
                }

                //если пустой текст, то скрываем TextView не занимая места
                clockTextView.Visibility = string.IsNullOrWhiteSpace(clockTextView.Text) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        private void AdjustNumberOfBetslip()
        {
            // Before the menu exists or after detach, there is no badge to update.
            if (!IsAdded)
                return;

            if (cartMenuItem is null)
                return;

            try
            {
                var badgeTextView = ((RelativeLayout)cartMenuItem.ActionView).FindViewById<TextView>(Resource.Id.cart_view_btn_badge_TextView);
                // If the cart or its items are null, the badge text becomes null. The comparison
                // with 0 is then false, so the cart item is hidden.
                badgeTextView.Text = HybridCartManager.CurrentCart?.Items?.Count.ToString();
                cartMenuItem.SetVisible(AuthorizationManager.IsAuthorized
                    && HybridCartManager.CurrentCart?.Items?.Count > 0);
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so AdjustRefreshMenuItem still runs.
                LogAnalyticsException(e);
            }

            AdjustRefreshMenuItem();
        }

        private void HideRefreshAndShowFilter()
        {
            // Hides all four cached items, filter included. It has no null checks, so the menu
            // must already be created.
            refreshMenuItem.SetVisible(false);
            cartMenuItem.SetVisible(false);
            quickBetMenuItem.SetVisible(false);
            filterMenuItem.SetVisible(false);
        }

        private void StopRefreshAndShowFilter()
        {
            // Only refresh and filter are shown directly, and updateMenuItems decides the rest.
            refreshMenuItem.SetVisible(true);
            filterMenuItem.SetVisible(true);
            updateMenuItems();
        }

        private bool groupIdsHasIntersectionWithSelected(XamDroid.ExpandableRecyclerView.IParentObject parentObject)
            => ((CommonBetsEventValuesWrapper.GroupsContainerWrapper)parentObject).obj.VisualGroupIdsList.Intersect(((LiveBetsEventValuesScreen)Activity).selectedVisualGroups).Count() > 0;
    }
}
