/*
 * Wraps a single HybridCartSource behind static methods. Each method (add, list, checkout, quick)
 * awaits the matching source call and passes the raw reply to ParseHybridCartAction. The parser
 * turns the reply into a HybridCart, merges the caller's current cart into it, and wraps the cart
 * and any error in HybridCartActionCompletedEventArgs. All these calls share the one instance and
 * its source, created once by the static constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using fastJSON;
using Newtonsoft.Json;
using Core.BL.Managers;
using Core.BL.HybridCart;
using Core.DL;
using Core.BL;

namespace Core.DAL
{
	public class HybridCartManager
	{
		#region Singleton
		/// <summary>
		/// Singleton implementation
		/// </summary>
		private HybridCartSource source;
		protected static HybridCartManager _me;
		#endregion

		/// <summary>
		/// Runs before any static member is first used, so _me is never null inside the static
		/// methods.
		/// </summary>
		static HybridCartManager ()
		{
			_me = new HybridCartManager ();
		}

		protected HybridCartManager ()
		{
			source = new HybridCartSource ();
		}

		#region HybridCart

		public static async Task<HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartAdd (
			CancellationToken token, string accessToken, HybridCart currentCart, long id, long pos, decimal coeff, decimal? linkedValue, long isLive, string LangIso3)
		{
			var args = await _me.source.HybridCartAdd (token, accessToken, currentCart, id, pos,
				coeff, linkedValue, isLive, LangIso3);
			var parsingObject = _me.ParseHybridCartAction (args, currentCart);
			return parsingObject;
		}

		public static async Task<HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartList (
			CancellationToken token, string accessToken, HybridCart currentCart, string LangIso3)
		{
			var args = await _me.source.HybridCartList (token, accessToken, currentCart, LangIso3);
			var parsingObject = _me.ParseHybridCartAction (args, currentCart);
			return parsingObject;
		}

		/// <summary>
		/// The parameters type comes from the same-named manager in Core.BL.Managers, not from this
		/// class.
		/// </summary>
		public static async Task<HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartCheckout (
			CancellationToken token, string accessToken, HybridCart currentCart, Core.BL.Managers.HybridCartManager.CheckoutParameters parameters, string LangIso3)
		{
			var args = await _me.source.HybridCartCheckout (token, accessToken, currentCart, parameters, LangIso3);
			var parsingObject = _me.ParseHybridCartAction (args, currentCart);
			return parsingObject;
		}

		public static async Task<HybridCartManager.HybridCartActionCompletedEventArgs> HybridCartQuick (
			CancellationToken token, string accessToken, HybridCart currentCart, long isLive, string LangIso3)
		{
			var args = await _me.source.HybridCartQuick (token, accessToken, currentCart, isLive, LangIso3);
			var parsingObject = _me.ParseHybridCartAction (args, currentCart);
			return parsingObject;
		}

		protected HybridCartActionCompletedEventArgs ParseHybridCartAction (
			ApiCallCompletedEventArgs args, HybridCart currentCart)
		{
			HybridCart reply = null;
			// With a call error, reply stays null and the original error passes through unchanged.
			if (args.Error == null) {
				try {
					// fastJSON first writes args.Reply out as JSON text, and Newtonsoft then reads
					// that text into a HybridCart.
					reply = JsonConvert.DeserializeObject<HybridCart > (JSON.ToJSON (args.Reply));
					// If deserializing yields null, this call throws, and the catch below reports
					// it as a parse error.
					reply.Merge(currentCart);
				} catch (Exception ex) {
					reply = null;
					// Any failure in deserializing or merging is recorded on args as a Parse error
					// with code 2, using the call's Url.
					args.Error = new CallError (CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null, null);
				}
			}
			return new HybridCartActionCompletedEventArgs (reply, args.Error);
		}
		#endregion

		#region Helper items
		public class HybridCartActionCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			public HybridCart Reply;

			public HybridCartActionCompletedEventArgs (HybridCart reply, CallError error)
                : base (error)
			{
				Reply = reply;
			}
		}

		public class HybridCartCheckoutReply : HybridCartActionCompletedEventArgs
		{
			/// <summary>
			/// This field hides the inherited Reply, so the constructor sets both to the same cart.
			/// </summary>
			public HybridCart Reply;
			public int Status;

			public HybridCartCheckoutReply (HybridCart reply, CallError error)
                : base (reply, error)
			{
				Reply = reply;
			}
		}

		#endregion
	}



}
