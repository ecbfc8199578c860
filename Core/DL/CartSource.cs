/*
 * Builds the HTTP requests for a betting cart and a separate live cart: adding, removing, clearing
 * and listing items, quick bets, symbol lookups, checkout and checkout-status polling. Each method
 * appends query parameters to API_BASE_URL plus a method path, adds the language parameter from
 * GetLangUrlParam, and passes the URL and cancellation token to GetApiRequestTask or
 * PostApiRequestTask from BaseSource. The checkout methods also send form fields: per-item stake
 * and bonus entries keyed by bracketed ids, and a "jsoncart" JSON document. No state is kept
 * between calls apart from the inherited IsAvailable flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;

namespace Core.DL
{
    public class CartSource : BaseSource
    {
        /// <summary>
        /// Query and form parameter names. The names ending in "[" are prefixes; an id and
        /// ARRAY_PARAM_SUFFIX are appended to them, so item id 42 gives the form key "coef[42]".
        /// </summary>
        private const string ACCESS_TOKEN_PARAM = "access_token";
        private const string ID_PARAM = "id";
        private const string POS_PARAM = "pos";
        private const string COEFF_PARAM = "coeff";
        private const string SUM_PARAM = "sum";
        private const string TS_PARAM = "timestamp";
        private const string LINKED_VALUE_PARAM = "linkv";
        private const string CLEAR_CART_PARAM = "clear_cart";
        private const string CHECKOUT_ID_PARAM = "ids";
        private const string ITEMS_PARAM = "items";
        private const string ITEM_ID_PARAM = "item[";
        private const string COEF_ID_PARAM = "coef[";
        private const string BONUS_ID_PARAM = "bonus[";
        private const string SYS_SUM_ID_PARAM = "sys_sum[";
        private const string KOEF_ID_PARAM = "koef[";
        private const string ARRAY_PARAM_SUFFIX = "]";

        /// <summary>
        /// Sets IsAvailable to false whatever request type is passed in.
        /// </summary>
        public override void LockAvailable(int RequsetType)
        {
            IsAvailable = false;
        }

        public const string IDS_DELIMITER = ",";

        /// <summary>
        /// Places a single live bet in one GET request. The twelve placeholders alternate name and
        /// value, so id 12 and pos 3 become "id=12&amp;pos=3". Only accessToken and ts are escaped
        /// with Uri.EscapeDataString, which throws if either is null; the numbers need no escaping.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> LiveCartMakeQuickBet(CancellationToken token, string accessToken, long id, long pos,
            double coeff, double? linkedValue, double sum, string ts, String LangIso3, long? CheckoutType = null)
        {
            string url = API_BASE_URL + API_METHOD_MAKE_QUICK_BET
                         + "?{0}={1}&{2}={3}&{4}={5}&{6}={7}&{8}={9}&{10}={11}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken), ID_PARAM, id,
                POS_PARAM, pos, COEFF_PARAM, coeff.ToString(DOUBLE_FORMAT), SUM_PARAM, sum.ToString(DOUBLE_FORMAT), TS_PARAM, Uri.EscapeDataString(ts));

            // linkv is sent only when a linked value is given. After it come checkouttype and then
            // the language parameter, which is always last.
            if (linkedValue != null)
                url += string.Format("&{0}={1}", LINKED_VALUE_PARAM, linkedValue.Value.ToString(DOUBLE_FORMAT));

            if (CheckoutType != null)
                url += $"&checkouttype={CheckoutType}";

            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }

        /// <summary>
        /// Adds one position to the live cart. Unlike CartAddItem it also sends the coefficient k,
        /// formatted with DOUBLE_FORMAT.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> LiveCartAddItem(CancellationToken token, string accessToken, long id, long pos,
            double k, double? linkedValue, String LangIso3)
        {
            string url = API_BASE_URL + API_METHOD_ADD_LIVECART_ITEM
                         + "?{0}={1}&{2}={3}&{4}={5}&{6}={7}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken), ID_PARAM, id, POS_PARAM, pos, COEFF_PARAM, k.ToString(DOUBLE_FORMAT));
            if (linkedValue != null)
            {
                url += string.Format("&{0}={1}", LINKED_VALUE_PARAM, linkedValue.Value.ToString(DOUBLE_FORMAT));
            }
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }

		/// <summary>
		/// Sends only the token and language. The response tells the caller whether the live cart
		/// was emptied.
		/// </summary>
		public Task<ApiCallCompletedEventArgs> LiveCartClearItems(CancellationToken token, string accessToken, String LangIso3)
		{
            string url = API_BASE_URL + API_METHOD_CLEAR_LIVECART + "?{0}={1}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken));
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }
        
		/// <summary>
		/// id selects the live cart entry to remove. The same ID_PARAM name carries the event id in
		/// the add calls.
		/// </summary>
		public Task<ApiCallCompletedEventArgs> LiveCartRemoveItem(CancellationToken token, string accessToken, long id, String LangIso3)
		{
            string url = API_BASE_URL + API_METHOD_REMOVE_LIVECART_ITEM + "?{0}={1}&{2}={3}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken), ID_PARAM, id);
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }
        
        /// <summary>
        /// Requests symbol data for a list of coefficients from either the live or the pre-match
        /// endpoint. The token travels in the URL and the items travel as POST form fields. A null
        /// Data list still posts, with no item fields.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> CartItemSymbols(CancellationToken token, string accessToken, List<BetCoefficient> Data, bool IsLive, String LangIso3)
        {
            string url = API_BASE_URL + (IsLive ? API_METHOD_GET_LIVECART_ITEM_SYMBOLS : API_METHOD_GET_CART_ITEM_SYMBOLS) + "?{0}={1}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken));
            url += GetLangUrlParam(LangIso3);

            var fields = new List<KeyValuePair<string, string>>();
			
            if (Data != null)
            {
                foreach (var item in Data)
                {
					string itemID;
					// When a coefficient has no bet id, its parent's id is used, so several
					// coefficients under one parent share a key.
					if (item.IdBet == null)
					{
						itemID = item.Parent.Id.ToString();
					}
					else
					{
						itemID = item.IdBet.Value.ToString();
					}

                    // The field value is a small JSON object. It always has position and has
                    // linked_value_1 and linked_value_2 only when they are set, for example
                    // {"position":3} for an item with no linked values.
                    var dict = new Dictionary<string, object>
                    {
		                { "position", item.Position },
		            };

                    if (item.LinkedValue1 != null)
                    {
						dict.Add("linked_value_1", item.LinkedValue1);
                    }
                    if (item.LinkedValue2 != null)
                    {
						dict.Add("linked_value_2", item.LinkedValue2);
                    }
                    
                    // Each item becomes a field such as "item[42]". The list accepts repeated
                    // keys, so two items with the same id produce two fields.
                    fields.Add(new KeyValuePair<string, string>(ITEM_ID_PARAM + itemID + ARRAY_PARAM_SUFFIX, fastJSON.JSON.ToJSON(dict)));
                }
            }

            return PostApiRequestTask(url, fields, token);
        }
        
        /// <summary>
        /// Checks out the live cart. clear_cart and timestamp go in the URL. Single-item stakes and
        /// bonuses, system stakes, bonuses and coefficients, optional checkouttype and vip, and the
        /// jsoncart document all go in the POST body.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> LiveCartCheckout(CancellationToken token, string accessToken, CommonCartItem[] cartItems, CommonBetSystem[] systemItems, int clearCart,
		    long ts, String LangIso3, long? CheckoutType = null, bool? IsVip = null)
        {
            string url = API_BASE_URL + API_METHOD_CHECKOUT_LIVECART + "?{0}={1}&{2}={3}&{4}={5}";
            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken), CLEAR_CART_PARAM, clearCart.ToString(),
                TS_PARAM, ts);
            url += GetLangUrlParam(LangIso3);

            var fields = new List<KeyValuePair<string, string>>();
            var jsonCart = new Dictionary<string, object>();

            if (CheckoutType != null)
                fields.Add(new KeyValuePair<string, string>("checkouttype", CheckoutType.ToString()));

            // vip is sent as the literal text "true" or "false", and only when a value is given.
            // CartCheckout always sends it as an integer.
            if (IsVip != null)
                fields.Add(new KeyValuePair<string, string>("vip", IsVip.Value ? "true" : "false"));

            var cartValues = new Dictionary<string, object>();
            // Every cart item is described in jsoncart, keyed by its id, whether or not it carries
            // a stake. Dictionary.Add throws if two items share an Id.
            if (cartItems != null)
            {
                decimal? bonus;
                var bonusValues = new Dictionary<string, object>();
                var coefValues = new Dictionary<string, object>();

                foreach (var item in cartItems)
                {
                    var dict = new Dictionary<string, object>
                    {
                        { "event_id",     item.EventId },
                        { "position",     item.Position },
                        { "coef",         item.CoefficientValue },
		                { "ts",           item.Timestamp },
                    };

                    if (item.LinkedValue != null)
                    {
                        dict.Add("linked_value", item.LinkedValue);
                    }

                    cartValues.Add(item.Id.ToString(), dict);
                    
                    // A per-item coef[id] field holding TotalSum is sent only when stakes are
                    // positive and systemItems is null. Any non-null systemItems array suppresses
                    // these fields, even an empty one, which also skips the system loop because of
                    // its Length check.
                    if (item.TotalSum > 0)
                    {
                        if (systemItems == null)
                        {
                            coefValues.Add(item.Id.ToString(), item.TotalSum.ToString(DOUBLE_FORMAT));

                            fields.Add(new KeyValuePair<string, string>(
                                COEF_ID_PARAM + item.Id.ToString() + ARRAY_PARAM_SUFFIX, 
                                item.TotalSum.ToString(DOUBLE_FORMAT)));
                        }
                    }
                    // The assignment reads Bonus once. A null Bonus makes the lifted comparison
                    // with 0 false, so only a positive bonus with IsBonusEnabled set passes, for
                    // example Bonus 5 but not 0 or null.
                    if (item.IsBonusEnabled && (bonus = item.Bonus) > 0 && bonus != null)
                    {
                        if (systemItems == null)
                        {
                            bonusValues.Add(item.Id.ToString(), item.Bonus.ToString());
                            
                            fields.Add(new KeyValuePair<string, string>(BONUS_ID_PARAM + item.Id.ToString() + ARRAY_PARAM_SUFFIX, item.Bonus.Value.ToString(DOUBLE_FORMAT)));
                        }
                    }
                }

                // When cartItems is null, jsoncart is serialized without an items key.
                jsonCart.Add(ITEMS_PARAM, cartValues);
            }

            if (systemItems != null && systemItems.Length > 0)
            {
                decimal? bonus;
                var systemValues = new Dictionary<string, object>();

                foreach (var item in systemItems)
                {
                    // A system is skipped only when its TotalSum is exactly zero, so a negative
                    // total still produces fields. Single items instead require a stake above
                    // zero.
                    if (item.TotalSum != 0)
                    {
                        var systemDict = new Dictionary<string, object>
	                    {
	                        { "coef", item.OverallCoefficientValue },
	                        { "sum", item.Sum },
	                    };

                        systemValues.Add(item.Id.ToString(), fastJSON.JSON.ToJSON(systemDict));

                        // Each staked system sends sys_sum[id], then bonus[id] if a positive bonus
                        // is enabled, then koef[id] with its overall coefficient. These use the
                        // same bracket format as the single-item fields.
                        fields.Add(new KeyValuePair<string, string>(SYS_SUM_ID_PARAM + item.Id.ToString() + ARRAY_PARAM_SUFFIX, item.TotalSum.ToString(DOUBLE_FORMAT)));

                        if (item.IsBonusEnabled && (bonus = item.Bonus) > 0 && bonus != null)
                        {
                            fields.Add(new KeyValuePair<string, string>(BONUS_ID_PARAM + item.Id.ToString() + ARRAY_PARAM_SUFFIX, item.Bonus.Value.ToString(DOUBLE_FORMAT)));
                        }

					    // item.Id is concatenated directly here, which gives the same text as the
					    // ToString calls used on the other keys.
					    fields.Add(new KeyValuePair<string, string>(KOEF_ID_PARAM + item.Id + ARRAY_PARAM_SUFFIX, item.OverallCoefficientValue.ToString(DOUBLE_FORMAT)));
                    }
                }
            }

            // jsoncart is added after all other fields, so it is always the last form field.
            fields.Add(new KeyValuePair<string, string>("jsoncart", fastJSON.JSON.ToJSON(jsonCart)));

            return PostApiRequestTask(url, fields, token);
        }
        
        
        /// <summary>
        /// Checks out the pre-match cart with the same body layout as LiveCartCheckout. The
        /// differences are that vip is an integer that is always sent and that no per-system JSON
        /// is built. The language parameter is appended after the checkouttype field is queued;
        /// both steps work independently of each other.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> CartCheckout(CancellationToken token, string accessToken, CommonCartItem[] cartItems, CommonBetSystem[] systemItems, int vip, int clearCart,
		    long ts, String LangIso3, long? CheckoutType = null)
        {
            string url = API_BASE_URL + API_METHOD_CHECKOUT_CART + "?{0}={1}&{2}={3}&{4}={5}";
            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken), CLEAR_CART_PARAM, clearCart.ToString(),
                TS_PARAM, ts);

            var fields = new List<KeyValuePair<string, string>>();
            var jsonCart = new Dictionary<string, object>();

            fields.Add(new KeyValuePair<string, string>("vip", vip.ToString()));

            if (CheckoutType != null)
                fields.Add(new KeyValuePair<string, string>("checkouttype", CheckoutType.ToString()));

            url += GetLangUrlParam(LangIso3);

            var cartValues = new Dictionary<string, object>();
            if (cartItems != null)
            {
                decimal? bonus;
                var bonusValues = new Dictionary<string, object>();
                var coefValues = new Dictionary<string, object>();

                foreach (var item in cartItems)
                {
                    var dict = new Dictionary<string, object>
                    {
                        { "event_id", item.EventId },
                        { "position", item.Position },
                        { "coef", item.CoefficientValue },
		                { "ts", item.Timestamp },
                    };

                    if (item.LinkedValue != null)
                    {
                        dict.Add("linked_value", item.LinkedValue);
                    }

                    cartValues.Add(item.Id.ToString(), dict);

                    // Follows the same rule as the live checkout: coef[id] is sent only for
                    // positive stakes and only when systemItems is null.
                    if (item.TotalSum > 0)
                    {
                        if (systemItems == null)
                        {
                            coefValues.Add(item.Id.ToString(), item.TotalSum.ToString(DOUBLE_FORMAT));

                            fields.Add(new KeyValuePair<string, string>(COEF_ID_PARAM + item.Id.ToString() + ARRAY_PARAM_SUFFIX, item.TotalSum.ToString(DOUBLE_FORMAT)));
                        }
                    }
                    // A null or non-positive Bonus fails the lifted comparison. Only enabled
                    // positive bonuses are sent, formatted with DOUBLE_FORMAT.
                    if (item.IsBonusEnabled && (bonus = item.Bonus) > 0 && bonus != null)
                    {
                        if (systemItems == null)
                        {
                            bonusValues.Add(item.Id.ToString(), item.Bonus.Value.ToString(DOUBLE_FORMAT));

                            fields.Add(new KeyValuePair<string, string>(BONUS_ID_PARAM + item.Id.ToString() + ARRAY_PARAM_SUFFIX, item.Bonus.Value.ToString(DOUBLE_FORMAT)));
                        }
                    }
                }

                jsonCart.Add(ITEMS_PARAM, cartValues);
            }

            if (systemItems != null && systemItems.Length > 0)
            {
                decimal? bonus;

                foreach (var item in systemItems)
                {
                    // Zero-total systems are left out entirely. Any other total sends sys_sum, the
                    // optional bonus and koef for that system id.
                    if (item.TotalSum != 0)
                    {
                        fields.Add(new KeyValuePair<string, string>(SYS_SUM_ID_PARAM + item.Id.ToString() + ARRAY_PARAM_SUFFIX, 
                            item.TotalSum.ToString(DOUBLE_FORMAT)));

                        if (item.IsBonusEnabled && (bonus = item.Bonus) > 0 && bonus != null)
                        {
                            fields.Add(new KeyValuePair<string, string>(BONUS_ID_PARAM + item.Id.ToString() + ARRAY_PARAM_SUFFIX, item.Bonus.Value.ToString(DOUBLE_FORMAT)));
                        }
                        fields.Add(new KeyValuePair<string, string>(KOEF_ID_PARAM + item.Id + ARRAY_PARAM_SUFFIX, item.OverallCoefficientValue.ToString(DOUBLE_FORMAT)));
                    }
                }
            }

            fields.Add(new KeyValuePair<string, string>("jsoncart", fastJSON.JSON.ToJSON(jsonCart)));

            return PostApiRequestTask(url, fields, token);
        }

		/// <summary>
		/// Fetches the current live cart contents with only the token and language.
		/// </summary>
		public Task<ApiCallCompletedEventArgs> LiveCartListItems(CancellationToken token, string accessToken, String LangIso3)
		{
            string url = API_BASE_URL + API_METHOD_LIST_LIVECART + "?{0}={1}";

		    url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken));
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }

        /// <summary>
        /// Adds a pre-match cart item. No coefficient is sent, unlike LiveCartAddItem, and linkv is
        /// appended only when a linked value is supplied.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> CartAddItem(CancellationToken token, string accessToken, long id, long pos,
            double? linkedValue, String LangIso3)
        {
            string url = API_BASE_URL + API_METHOD_ADD_CART_ITEM
                + "?{0}={1}&{2}={3}&{4}={5}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken), ID_PARAM, id, POS_PARAM, pos);
            if (linkedValue != null)
            {
                url += string.Format("&{0}={1}", LINKED_VALUE_PARAM, (linkedValue.Value).ToString(DOUBLE_FORMAT));
            }
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }

		/// <summary>
		/// Clears the pre-match cart and takes the same inputs as LiveCartClearItems.
		/// </summary>
		public Task<ApiCallCompletedEventArgs> CartClearItems(CancellationToken token, string accessToken, String LangIso3)
		{
            string url = API_BASE_URL + API_METHOD_CLEAR_CART + "?{0}={1}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken));
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }
        
		/// <summary>
		/// Removes the pre-match cart entry identified by id.
		/// </summary>
		public Task<ApiCallCompletedEventArgs> CartRemoveItem(CancellationToken token, string accessToken, long id, String LangIso3)
		{
            string url = API_BASE_URL + API_METHOD_REMOVE_CART_ITEM + "?{0}={1}&{2}={3}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken), ID_PARAM, id);
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }
        
		/// <summary>
		/// Lists the pre-match cart and takes the same inputs as LiveCartListItems.
		/// </summary>
		public Task<ApiCallCompletedEventArgs> CartListItems(CancellationToken token, string accessToken, String LangIso3)
		{
            string url = API_BASE_URL + API_METHOD_LIST_CART_ITEMS + "?{0}={1}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken));
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }
        
        /// <summary>
        /// Calls the cart checklist endpoint, sending only the token and language.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> CartCheckList(CancellationToken token, string accessToken, String LangIso3)
        {
            string url = API_BASE_URL + API_METHOD_CHECKLIST_CART + "?{0}={1}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken));
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }
        
        /// <summary>
        /// Polls the status of earlier checkouts on the live or offline endpoint. The request ids
        /// are joined with commas, so { 5, 7 } gives "ids=5,7", and an empty array sends an empty
        /// ids value.
        /// </summary>
        public Task<ApiCallCompletedEventArgs> GetCheckoutStatus(CancellationToken token, string accessToken, bool isLiveCheckout, long[] idReq, String LangIso3)
        {
            string url = API_BASE_URL + (isLiveCheckout ? API_METHOD_GET_LIVE_CHECKOUT_STATUS : API_METHOD_GET_OFFLINE_CHECKOUT_STATUS) + "?{0}={1}&{2}={3}";

            url = string.Format(url, ACCESS_TOKEN_PARAM, Uri.EscapeDataString(accessToken), CHECKOUT_ID_PARAM, string.Join(",", idReq));
            url += GetLangUrlParam(LangIso3);

            return GetApiRequestTask(url, token);
        }
    }
}
