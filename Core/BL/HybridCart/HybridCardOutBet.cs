/*
 * Carries one entry of HybridCart.OutBets as mapped from JSON: stake sum, bonus sum and type,
 * status, and the item as text.
 */
using Newtonsoft.Json;
using System;

namespace Core.BL.HybridCart
{
	[Serializable]
    public class HybridCardOutBet
    {
		#region Properties

		#region Deserializable props
		[JsonProperty("sum")]
		public decimal Sum { get; set; }

		/// <summary>
		/// The JSON key is "ids", but it maps to a single long.
		/// </summary>
		[JsonProperty("ids")]
		public long Id { get; set; }		

		[JsonProperty("item")]
		public string Item { get; set; }

		[JsonProperty("bonus_sum")]
		public decimal BonusSum { get; set; }

		[JsonProperty("bonus_type")]
		public long BonusType{ get; set; }

		[JsonProperty("status")]
		public long Status { get; set; }

		#endregion Deserializable props

		#endregion Properties
	}
}
