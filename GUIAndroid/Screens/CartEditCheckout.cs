/*
 * Hosts the cart screen with three bet-type tabs and starts a checkout by handing serialized
 * checkout parameters to a background service while a modal progress dialog is shown. Progress and
 * completion callbacks open the checkout-completed screen with the serialized cart data. That
 * screen's "back" result is passed up to this activity's own caller, and this activity closes
 * unless "back" is true.
 */
#region Using directives

using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Preferences;

using Android.Text;
using Android.Text.Method;
using Android.Widget;
using Android.Transitions;

using Android.Util;
using Android.Support.V4.View;
using Android.Support.Design.Widget;
using Android.Provider;

using Android.Support.V4.App;
using Android.Runtime;
using Android.Graphics;
using GUIAndroid.Screens.Cart.Fragments;
using Core.BL.Managers;
using Core.Utils;
using GUIAndroidService;
using Core.BL.HybridCart;

using Newtonsoft.Json;
using Serializer = Core.Serializer;

#endregion

namespace GUIAndroid.Screens
{
	#region Activity

	/// <summary>
	/// Orientation, screen-size and keyboard changes are handled without recreating the activity,
	/// and the layout resizes when the soft keyboard opens.
	/// </summary>
	[Activity(Label="",  WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden))]

	public class CartEditCheckout : CommonCartEditCheckout
	{		

		protected override void OnCreate (Bundle bundle) 
		{
			// These resource ids are assigned before base.OnCreate so they already hold this
			// screen's values when the base runs.
			layoutResId = Resource.Layout.CartMain;
			slidingMenuResId = Resource.Layout.GenericSlidingMenu;
			titleResId = Resource.String.cart_multiple_bets;			

			base.OnCreate(bundle);			
		}
		
		protected override CommonCartFragment [] CreateTabs ()
		{
			// The order here must match GetTabsTitles: index 0 is titled cart_btn_odinars, 1
			// cart_btn_express and 2 cart_btn_systems.
			return new CommonCartFragment []{ new OdinarsFragment (), new ExpressFragment () , new SystemsFragment ()};
		}

		protected override string [] GetTabsTitles()
		{
			return new string[]{  GetString(Resource.String.cart_btn_odinars),
			                      GetString(Resource.String.cart_btn_express),
			                      GetString(Resource.String.cart_btn_systems) }; 
		}

		#region CartManager.ICheckoutListener implementation
        public override void DoCartCheckout(HybridCartManager.CheckoutParameters checkoutParams)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(this);
            // With IsConfirmCoeffChange set to true the checkout goes through even if a
            // coefficient changed. When it is false or missing, the default false gives
            // ErrorIfChangedCoefficient.
            checkoutParams.CoeffChangePolicy = (preferences.GetBoolean(AppPrefrences.Keys.IsConfirmCoeffChange, false)) ? Core.BL.HybridCart.HybridCart.CoeffChangePolicyEnum.CheckoutAnyway : Core.BL.HybridCart.HybridCart.CoeffChangePolicyEnum.ErrorIfChangedCoefficient;

            Intent popup = new Intent(this.ApplicationContext, typeof(GUIAndroidService.CheckoutService));
            popup.SetAction(CheckoutService.ACTION_CHECKOUT_HYBRID_CART);
            // The parameters travel to the service as a binary-serialized extra, so they are
            // copied rather than shared.
            popup.PutExtra(CheckoutService.EXTRA_CHECKOUT_PARAMS, Serializer.BinarySerializeObject(checkoutParams));

            // The last argument makes the dialog indeterminate. It is shown before the service
            // starts and kept in progressDialog.
            progressDialog = ProgressDialog.Show(this, GetString(Resource.String.common_please_wait), GetString(Resource.String.common_wait_sending_waytt), true);

            StartService(popup);
        }

		public override void OnCheckoutProgressChanged (CommonCheckoutedItems checkoutedItems, CartManager.CheckoutProgress progress)
		{					
			base.OnCheckoutProgressChanged (checkoutedItems, progress);			

			// Every progress callback opens the completed screen with request code 0, carrying the
			// binary-serialized items.
			Intent intent = new Intent(this, typeof(CommonCartCheckoutCompleted)); 
			intent.PutExtra(Constants.EmitCartFieldName, Serializer.BinarySerializeObject(checkoutedItems));
            this.StartActivityForResult(intent, 0);
		}
		
		
		public override void OnCheckoutCompleted (bool result, string message, HybridCart checkoutedItems, HybridCartManager.CheckoutParameters checkoutParameters)
		{
			base.OnCheckoutCompleted (result, message, checkoutedItems, checkoutParameters);
			

			if (result)
			{
                Intent intent = new Intent(this, typeof(CommonCartCheckoutCompleted));

                // A successful result with null items opens nothing.
                if (checkoutedItems != null)
                {
                    // The parameters go in binary form under EmitBeFieldName, while the cart goes
                    // as JSON under EmitCartFieldName.
                    intent.PutExtra(Constants.EmitBeFieldName, Serializer.BinarySerializeObject(checkoutParameters));
                    intent.PutExtra(Constants.EmitCartFieldName, JsonConvert.SerializeObject(checkoutedItems));


                    if (_adapter != null)
                    {
                        // The list adapter is emptied before the completed screen opens.
                        _adapter.Clear();
                    }


                    this.StartActivityForResult(intent, 0);
                }
			}
			else
			{
				ShowErrorDetails(message, "", null, null);
			}
		}
		#endregion

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			// Only an Ok result is handled, and any other result code leaves this screen as it is.
			if (resultCode == Result.Ok)
			{
				var back = data.GetBooleanExtra("back", false);
                // The "back" flag defaults to false when absent and is forwarded unchanged to this
                // activity's caller.
                this.SetResult(Result.Ok, new Intent().PutExtra("back", back));
				if (!back)
				{
                    this.Finish();
				}
                // The slide animation runs whether the activity finishes or stays open.
                this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
			}
		}

		#region Activity lifecycle
		//Виконується після першого запуску і коли нас повертають на верх стеку				
		protected override void OnResume()
		{			
			base.OnResume();
			base.SetAnalyticsScreen("/Cart");

			HighlightItem(MenuItemId.Cart);
		}
		
		protected override void OnPause()
		{
			base.OnPause();
		}		
		#endregion
		
	}
	#endregion	
}
