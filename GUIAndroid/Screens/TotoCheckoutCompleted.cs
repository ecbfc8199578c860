/*
 * Shows the result of a completed toto checkout: the item's name, its bet list and the total paid
 * with a currency symbol. OnCreate reads the item and sum from the saved-state bundle if there is
 * one, otherwise from the launching intent. OnSaveInstanceState writes them back under the same
 * keys. The bet list uses an expandable list whose groups all start expanded.
 */
using Android.OS;
using Android.App;
using Android.Widget;
using Java.Lang;
using Core.BL;
using GUIAndroid.Adapters;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;
using SQLite;
using Core.BL.Managers;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class TotoCheckoutCompleted : AuthorizationRequiredActivity
    {
        /// <summary>
        /// These keys serve as both intent extra names and saved-state keys. The item travels as
        /// binary-serialized bytes.
        /// </summary>
        public const string EXTRA_ITEMS = "ITEMS";
        public const string EXTRA_SUM = "SUM";

        TotoItem mTotoItem;
        double mSum;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetSupportProgressBarVisibility(false);
            SetContentView(Resource.Layout.TotoCheckoutComplated);
            SetSlidingMenuView(Resource.Layout.SlidingMenu);
            CreateSlidingMenu(Resource.Layout.AppHeader);
            FindViewById<Button>(Resource.Id.btnBackBottom).Click += (a, e) =>
            {
                this.Finish();
            };
            // Saved state wins over the intent. Rotation and keyboard changes are handled in
            // place, so this path covers other recreations.
            if (bundle != null)
            {
                mTotoItem = Core.Serializer.BinaryDeserializeObject<TotoItem>(bundle.GetByteArray(EXTRA_ITEMS));
                mSum = bundle.GetDouble(EXTRA_SUM);
            }
            else
            {
                mTotoItem = Core.Serializer.BinaryDeserializeObject<TotoItem>(this.Intent.GetByteArrayExtra(EXTRA_ITEMS));
                // If the sum extra is missing, the total shows 0.
                mSum = this.Intent.GetDoubleExtra(EXTRA_SUM, 0);
            }
            FindViewById<TextView>(Resource.Id.txtTitle).Text = mTotoItem.Name;
            ExpandableListView expandableBetChampsList = FindViewById<ExpandableListView>(Resource.Id.listFavs);
            var listAdapter = new TotoCheckoutedAdapter(this, mTotoItem.BetChampsList);
            expandableBetChampsList.SetAdapter(listAdapter);
            TextView total = FindViewById<TextView>(Resource.Id.txtAmount);
            string str = "";
            // The lookup's success flag is ignored, so the total shows whatever str holds after
            // the call.
            Core.Utils.Utils.TryGetCurrencySymbolByCode(Core.DL.LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out str);
            total.Text = mSum.ToString() + " " + str;
            // Expanding every group shows all bets without tapping; for example, three groups
            // expand indexes 0, 1 and 2.
            int i = 0;
            while (i < listAdapter.GroupCount)
            {
                expandableBetChampsList.ExpandGroup(i);
                i++;
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saved in the same serialized form that OnCreate reads back.
            outState.PutByteArray(EXTRA_ITEMS, Core.Serializer.BinarySerializeObject(mTotoItem));
            outState.PutDouble(EXTRA_SUM, mSum);
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Reports this screen to analytics each time it becomes visible.
            SetAnalyticsScreen("CheckoutCompleted");
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
    }
}
