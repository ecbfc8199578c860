/*
 * Describes one selection in the cart, mapped from JSON, with its stake figures inherited from
 * SumCalculations. Key joins the event and position ids so that HybridCart.Merge can pair items
 * across carts. ToOutCartItem copies the identifying fields and the coefficient into the small
 * OutHybridCardItem shape.
 */
using Newtonsoft.Json;
using System;

namespace Core.BL.HybridCart
{
	[Serializable]
	public class HybridCartItem : SumCalculations
	{
		#region sub classes

		[Serializable]
		public class Messages
		{
			[JsonProperty("msgN")]
			public string Message { get; set; }
		}

		/// <summary>
		/// Its properties carry no JsonProperty, so Newtonsoft writes them under the names as they
		/// stand, such as id_ev, kf and fora.
		/// </summary>
		[Serializable]
		public class OutHybridCardItem
		{
			public long id_ev { get; set; }

			public long ps { get; set; }

			public decimal kf { get; set; }

			public long is_live { get; set; }

			public string t { get; set; }

			public string s { get; set; }

			public decimal? fora { get; set; }
		}

		#endregion sub classes

		#region Keys

		/// <summary>
		/// Joins EventId and PosId with an underscore, so event 100 and position 7 give "100_7".
		/// Two items with the same pair count as one selection in HybridCart.Merge, which takes the
		/// first match.
		/// </summary>
		public string Key
		{
			get
			{
				return $"{EventId}_{PosId}";
			}
		}

		#endregion Keys

		#region Properties

		/// <summary>
		/// Only an event status of zero counts as active.
		/// </summary>
		public bool IsActive => EventStatus == 0;

		#region Deserializable props

		[JsonProperty("messages")]
		public Messages Message { get; set; }

		[JsonProperty("id_pos")]
		public long PosId { get; set; }

		[JsonProperty("num_per")]
		public long NumPer { get; set; }

		[JsonProperty("name_ev")]
		public string EventName { get; set; }

		[JsonProperty("symb")]
		public string Symbol { get; set; }

		[JsonProperty("group")]
		public string TemplateGroupKey { get; set; }

		[JsonProperty("col_name")]
		public string TemplateColumnKey { get; set; }

		[JsonProperty("id_templ")]
		public long IdTemplate { get; set; }

		[JsonProperty("lv")]
		public decimal? LinkedValue { get; set; }

		[JsonProperty("id_ch")]
		public long IdChamp { get; set; }

		[JsonProperty("id_ev")]
		public long EventId { get; set; }

		[JsonProperty("is_live")]
		public long IsLive { get; set; }

		[JsonProperty("id_ev_update")]
		public long IdEventForCartUpdate { get; set; }

		[JsonProperty("s")]
		public string CartStateHash { get; set; }

		[JsonProperty("t")]
		public string CurrentCartTime { get; set; }

		[JsonProperty("md")]
		public long ModifyDate { get; set; }

		[JsonProperty("st_ev")]
		public long EventStatus { get; set; }

		/// <summary>
		/// Unlike HybridCartSystem, which derives this flag, an item takes it straight from the
		/// "md_kf" key and can set it.
		/// </summary>
		[JsonProperty("md_kf")]
		public override long IsCoefficientChanged { get; set; }

		[JsonProperty("md_symb")]
		public long IsSymbolChanged { get; set; }

		[JsonProperty("md_max")]
		public long IsMaximumChanged { get; set; }

		[JsonProperty("md_st")]
		public long IsStatusChanged { get; set; }

		[JsonProperty("name_ch")]
		public string ChampName { get; set; }

		[JsonProperty("id_sp")]
		public long IdSport { get; set; }

		[JsonProperty("id_req")]
		public long RequestInfo { get; set; }

		[JsonProperty("single")]
		public long IsOnlyOrdinar { get; set; }

		#endregion Deserializable props

		#endregion Properties

		#region methodss

		/// <summary>
		/// Copies into a new object: Coefficient goes to kf, LinkedValue to fora (it may be null),
		/// CartStateHash to s and CurrentCartTime to t. NumPer, the names and the entered stake are
		/// not carried over.
		/// </summary>
		public OutHybridCardItem ToOutCartItem()
		{
			var i = new OutHybridCardItem()
			{
				id_ev = this.EventId,
				is_live = this.IsLive,
				kf = this.Coefficient,
				ps = this.PosId,
				s = this.CartStateHash,
				t = this.CurrentCartTime,
				fora = this.LinkedValue
			};
			return i;
		}

		#endregion methodss
	}
}
