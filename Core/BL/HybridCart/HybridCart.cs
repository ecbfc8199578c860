/*
 * Models a betting cart read from JSON, with its selections, systems and output lists, and lets
 * one cart take over the stakes entered in another. Merge walks the incoming cart's items and
 * systems, finds their partners here by Key or Id, and hands each pair to SumCalculations.Merge.
 * ClearUserInput and Deposit put every entered stake back to Bet mode with no sum.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL.HybridCart
{
	[Serializable]
	public class HybridCart
	{
		#region sub classes and enums

		public enum BetType
		{
			ORDINAR = 1,
			EXPRESS = 2,
			SYSTEM = 3,
			QUICK = 4
		}

		/// <summary>
		/// Several names share a value: CheckoutAnyway and WHEN_ANY equal Always (6),
		/// ErrorIfChangedCoefficient equals Never (0), and WHEN_GREATER equals IncreasingOnly (2),
		/// so turning a value into text shows only one of its names.
		/// </summary>
		public enum CoeffChangePolicyEnum
		{
			Never = 0,
			IncreasingOnly = 2,
			Always = 6,
			CheckoutAnyway = Always,
			ErrorIfChangedCoefficient = Never,
			WHEN_ANY = Always,
			WHEN_GREATER = IncreasingOnly
		}

		#endregion sub classes and enums
		#region Properties

		[JsonProperty("status")]
		public long Status { get; set; }

		[JsonProperty("ts")]
		public long TimeStamp { get; set; }

		[JsonProperty("message")]
		public string Message { get; set; }

		[JsonProperty("requests")]
		public string Requests { get; set; }

		[JsonProperty("cab")]
		public long IsFromCheckoutAlertBet { get; set; }

		[JsonProperty("bsks")]
		public List<HybridCartItem> Items { get; set; }

		[JsonProperty("sstms")]
		public List<HybridCartSystem> Systems { get; set; }

		[JsonProperty("bsks_out")]
		public List<HybridCartItem> Out { get; set; }

		[JsonProperty("bsks_out_bets")]
		public List<HybridCardOutBet> OutBets { get; set; }

		/// <summary>
		/// It has no JsonProperty, so Newtonsoft reads and writes it under its own name.
		/// </summary>
		public DateTime? SavedTime { get; set; }

		#endregion Properties
		#region methods

		/// <summary>
		/// Only pairs present in both carts are touched. Incoming items or systems with no match
		/// are not added, unmatched ones here keep their input, and nothing happens if either list
		/// is null.
		/// </summary>
		internal void Merge(HybridCart cart)
		{
			if (cart.Items != null)
			{
				if (this.Items != null)
				{
					foreach (var item in cart.Items)
					{
						var itm = this.Items.FirstOrDefault(a => a.Key == item.Key);
						if (itm != null)
						{
							itm.Merge(item);
						}
					}
				}
			}

			if (cart.Systems != null)
			{
				if (this.Systems != null)
				{
					foreach (var item in cart.Systems)
					{
						var itm = this.Systems.FirstOrDefault(a => a.Id == item.Id);
						if (itm != null)
						{
							itm.Merge(item);
						}
					}
				}
			}
		}

		internal void ClearUserInput()
		{
			if (Items != null)
			{
				foreach (var item in Items)
				{
					item.ClearUserInput();
				}
			}
			if (Systems != null)
			{
				foreach (var item in Systems)
				{
					item.ClearUserInput();
				}
			}
		}

		/// <summary>
		/// The cart's stakes were placed: the entered sums are cleared, the selections stay.
		/// </summary>
		public void Deposit()
		{
			ClearUserInput();
		}

		#endregion methods
	}
}
