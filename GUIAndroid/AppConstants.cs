/*
 * Gives the checkout broadcasts' actions and extras the names the receiver reads. Most alias
 * CheckoutService's constants, so both sides keep the same strings when one changes there. The two
 * webpage actions are literals of their own.
 */
using GUIAndroidService;

namespace GUIAndroid
{
	/// <summary>
	/// Broadcast actions and extra keys of the checkout results, as CheckoutResultReceiver reads them.
	/// They name the same actions and extras that CheckoutService sends.
	/// </summary>
	public static class AppConstants
	{
		public const string ACTION_CHECKOUTINGCOMPLETED = CheckoutService.ACTION_CHECKOUT_HYBRID_CART_COMPLETED;
		/// <summary>
		/// These literals have no CheckoutService counterpart, so whatever sends these actions must
		/// use the same strings.
		/// </summary>
		public const string ACTION_WEBPAGECHECKOUTINGCOMPLETED = "com.beltetra.full.checkout.WEBPAGE_COMPLETED";
		public const string ACTION_CHECKOUTINGPROGRESSCHANGED = CheckoutService.ACTION_CHECKOUT_HYBRID_CART_PROGRESS;
		public const string ACTION_BACKFROMWEBPAGECHECKOUTING = "com.beltetra.full.checkout.BACK_FROM_WEBPAGE";
		public const string ACTION_CHECKOUTINGERROR = CheckoutService.ACTION_SHOW_ERROR_MESSAGE;
		public const string ACTION_REPAINTCARTNEEDED = CheckoutService.ACTION_CART_REPAINT_NEEDED;

		/// <summary>
		/// This key is the same string as Consts.ResultSuccessExtra, so it reads whatever flag a
		/// sender puts under the success key.
		/// </summary>
		public const string SHAREDCHECKOUTDATA_ISANONYMOUS = Consts.ResultSuccessExtra;
		public const string SHAREDCHECKOUTDATA_MESSAGE = CheckoutService.EXTRA_CHECKOUT_RESULT_MESSAGE;
		public const string SHAREDCHECKOUTDATA_ITEMS = CheckoutService.EXTRA_CHECKOUT_RESULT_SUCCESS_CART;
		public const string SHAREDCHECKOUTDATA_PROGRESS = CheckoutService.EXTRA_CHECKOUT_PROGRESS;
		public const string SHAREDCHECKOUTDATA_RUNTIMEPARAMETERS = CheckoutService.EXTRA_CHECKOUT_PARAMS;

		public const string ERROR_TITLE = CheckoutService.EXTRA_CHECKOUT_RESULT_ERROR_TITLE;
		public const string ERROR_DETAILS = CheckoutService.EXTRA_CHECKOUT_RESULT_ERROR_DETAILS;
		public const string ERROR_DATA = CheckoutService.EXTRA_CHECKOUT_RESULT_ERROR_CALL;
	}
}
