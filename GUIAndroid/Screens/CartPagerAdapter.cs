/*
 * Serves a fixed set of cart fragments to a ViewPager, each page labelled by the upper-cased title
 * at the same index. It also sends VIP mode changes and data refreshes to every page in order.
 */
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using GUIAndroid.Screens.Cart.Fragments;
using System;
using System.Linq;
using Object = Java.Lang.Object;

namespace GUIAndroid.Screens
{
    public class CartPagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// titles[i] labels pages[i], so titles needs at least as many entries as pages.
        /// </summary>
        string[] titles;
        CommonCartFragment[] pages;
        int count;

        public CartPagerAdapter(string[] titles, CommonCartFragment[] pages, FragmentManager fm)
            : base(fm)
        {
            this.titles = titles;
            this.pages = pages;
            // Count is cached here, and the pages array is never replaced afterwards.
            this.count = pages.Count();
        }

        public void SetVipMode(bool IsEnabled)
        {
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].OnVipModeChanged(IsEnabled);
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // Returns the same fragment instance each time rather than creating a new one.
            return pages[position];
        }

        public override int Count
        {
            get
            {
                return count;
            }
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // For example, a title of "Singles" is shown as "SINGLES".
            return new Java.Lang.String(this.titles[position].ToUpper());
        }

        /// <summary>
        /// Shows the pages afresh after the slip was emptied by a checkout.
        /// </summary>
        public void Clear()
        {
            // No page is removed; each page only reloads its own data through UpdatePages.
            UpdatePages();
        }

        internal void UpdatePages()
        {
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].UpdateData();
            }
        }
    }
}
