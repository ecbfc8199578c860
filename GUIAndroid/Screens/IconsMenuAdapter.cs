/*
 * Builds a two-level expandable icon menu for Android from a dictionary of menu entries, each
 * holding its own dictionary of sub-entries. The adapter turns list positions into entries by
 * enumeration order through ElementAt, so group and child positions follow the dictionaries'
 * iteration order. Group rows show an icon, a title and, for the cart, notifications and helpdesk
 * entries, a count badge read from manager state each time the row is bound. Child rows show only
 * an icon and a title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Core.BL.Managers;
using Core.Utils;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// One menu entry. It starts with an empty subItems dictionary, so an entry that gets no
    /// sub-entries shows as a group with zero children.
    /// </summary>
    public class IconMenuItem
    {
        public string Title;
        public int ImageResourceId;
        public MenuItemId Id;
        public Dictionary<MenuItemId, IconMenuItem> subItems;

        public IconMenuItem(MenuItemId id, string title, int iconId)
        {
            Id = id;
            Title = title;
            ImageResourceId = iconId;

            subItems = new Dictionary<MenuItemId, IconMenuItem>();
        }
    }

    public class IconsMenuAdapter : BaseExpandableListAdapter
    {
        private readonly Activity _context;
        /// <summary>
        /// Stored as given. Its enumeration order defines which entry each group position maps to.
        /// </summary>
        private readonly Dictionary<MenuItemId, IconMenuItem> _items;

        public IconsMenuAdapter(Activity context, Dictionary<MenuItemId, IconMenuItem> items)
        {
            _context = context;
            _items = items;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // ElementAt on a dictionary walks the enumeration up to the position, so each lookup
            // is linear in groupPosition.
            return _items.ElementAt(groupPosition).Value.subItems.Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return _items.ElementAt(groupPosition).Value.Title;
        }

        public override long GetGroupId(int groupPosition)
        {
            // The id is the entry's MenuItemId value cast to int, so group ids are distinct only
            // because dictionary keys are.
            return (int) _items.ElementAt(groupPosition).Value.Id;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View view, ViewGroup parent)
        {
            var item = _items.ElementAt(groupPosition);
            var menuItem = item.Value;

            // A recycled view is reused as-is, and a new row is inflated only when the list passes
            // none.
            if (view == null) view = _context.LayoutInflater.Inflate(Resource.Layout.IconExpandableMenuItem, null);

            view.FindViewById<ImageView>(Resource.Id.ImageView).SetImageResource(menuItem.ImageResourceId);
            view.FindViewById<TextView>(Resource.Id.TextViewTitle).Text = menuItem.Title;

            // Every branch below sets the badge's visibility, because a recycled view may still
            // show the previous row's badge.
            var txtIndicatorMessage = view.FindViewById<TextView>(Resource.Id.TextViewIndicatorMessage);
            if (item.Value.Id == MenuItemId.Cart)
            {
                // The count is null when there is no current cart or its Items is null. In C#,
                // null > 0 is false, so that case hides the badge.
                var count = HybridCartManager.CurrentCart?.Items?.Count();
                if (count > 0)
                {
                    // GetValueOrDefault cannot fall back here, since count > 0 already proved it
                    // non-null.
                    txtIndicatorMessage.Text = Utils.FormatItemsCount(count.GetValueOrDefault());
                    txtIndicatorMessage.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtIndicatorMessage.Visibility = ViewStates.Invisible;
                }
            }
            else if (item.Value.Id == MenuItemId.Notifications)
            {
                if (NotificationsManager.Notifications.Count > 0)
                {
                    txtIndicatorMessage.Text = NotificationsManager.Notifications.Count.ToString();
                    txtIndicatorMessage.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtIndicatorMessage.Visibility = ViewStates.Invisible;
                }
            }
            else if (item.Value.Id == MenuItemId.Helpdesk)
            {
                // The unread count is shown only to an authorized helpdesk user. Otherwise the
                // badge is hidden, even when unread messages exist.
                if (GUIAndroidService.Helpdesk.UnreadedMessages > 0 && HelpdeskManager.IsAuthorized())
                {
                    txtIndicatorMessage.Text = Utils.FormatItemsCount(GUIAndroidService.Helpdesk.UnreadedMessages);
                    txtIndicatorMessage.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtIndicatorMessage.Visibility = ViewStates.Invisible;
                }
            }
            else
            {
                txtIndicatorMessage.Visibility = ViewStates.Invisible;
            }

            // Backgrounds alternate by position: 0 is light, 1 is dark, 2 is light, and so on.
            if (groupPosition % 2 == 0)
                view.SetBackgroundResource(Resource.Drawable.bg_list_item_light);
            else
                view.SetBackgroundResource(Resource.Drawable.bg_list_item_dark);
            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView,
            ViewGroup parent)
        {
            var item = _items.ElementAt(groupPosition);
            // The child is picked by its position in the group's subItems enumeration, matching
            // GetChildrenCount and GetChildId.
            var subItem = item.Value.subItems.ElementAt(childPosition);
            var result = subItem.Value;

            var view = convertView;
            if (view == null)
                view = _context.LayoutInflater.Inflate(Resource.Layout.IconExpandableSubMenuItem, null);

            view.FindViewById<ImageView>(Resource.Id.ImageView).SetImageResource(result.ImageResourceId);
            view.FindViewById<TextView>(Resource.Id.TextViewTitle).Text = result.Title;
            return view;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return _items.ElementAt(groupPosition).Value.subItems.ElementAt(childPosition).Value.Title;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return (int)_items.ElementAt(groupPosition).Value.subItems.ElementAt(childPosition).Value.Id;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // All children can be tapped.
            return true;
        }

        public override int GroupCount
        {
            get { return _items.Count; }
        }

        public override bool HasStableIds
        {
            // Reporting unstable ids tells the list not to rely on the MenuItemId-based ids across
            // data changes.
            get { return false; }
        }
    }
}
