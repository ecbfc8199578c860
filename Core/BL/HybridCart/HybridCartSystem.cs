/*
 * Describes a system bet in the cart, with stake figures from SumCalculations, and treats systems
 * with the same Id as equal.
 */
using Newtonsoft.Json;
using System;

namespace Core.BL.HybridCart
{
	[Serializable]
	public class HybridCartSystem : SumCalculations
	{
		#region Properties

		[JsonProperty("id")]
		public long Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("var_num")]
		public long VariantsCount { get; set; }

		[JsonProperty("bets_cnt")]
		public long BetsCount { get; set; }

		[JsonProperty("ex_cnt")]
		public long ExpresSize { get; set; }

		[JsonProperty("min")]
		public double MinimumBet { get; set; }

		[JsonIgnore]
		public override long IsCoefficientChanged
		{
			get
			{
				// Yields 0 only when PreviousCoefficientValue is set and equals Coefficient.
				// Before any Merge it is null, so the flag reads 1. A previous value of 2.5 with a
				// current one of 2.7 also gives 1.
				return !(PreviousCoefficientValue == Coefficient && PreviousCoefficientValue != null) ? 1 : 0;
			}
		}

		#endregion Properties

		#region methods

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;
			return Id == (obj as HybridCartSystem).Id;
		}
		#endregion methods
	}
}
