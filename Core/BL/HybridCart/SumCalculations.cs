/*
 * Keeps a stake that the user enters in one of three modes: as the stake itself, as the wanted
 * win, or as a bonus. Only Sum is stored; PotentialWin reads and writes through it, Bonus sets it
 * too, and setting Sum drops the bonus. SwitchBetType and Merge rely on these setters to move a
 * figure between modes.
 */
using Newtonsoft.Json;
using System;

namespace Core.BL.HybridCart
{
	[Serializable]
	public class SumCalculations
	{
		#region Variables

		private decimal? _sum;
		private decimal? _bonus;

		#endregion Variables

		#region Properties

		[JsonIgnore]
		public decimal? Sum
		{
			get { return _sum; }
			set
			{
				_sum = value;
				_bonus = null;
			}
		}

		[JsonIgnore]
		public decimal? Bonus
		{
			get { return _bonus; }
			set
			{
				_bonus = value;
				_sum = value;
			}
		}

		/// <summary>
		/// For Bet the win is Coefficient × Sum, and for Won and Bonus it is (Coefficient − 1) ×
		/// Sum, so kf 2.5 and Sum 10 give 25 and 15. The setter divides back, so 15 in Won mode
		/// gives Sum 10. A coefficient of 0 in Bet mode, or 1 in Won or Bonus mode, makes the
		/// decimal division throw DivideByZeroException.
		/// </summary>
		[JsonIgnore]
		public decimal? PotentialWin
		{
			get
			{
				switch (BetType)
				{
					case BetPamentTypes.Bet:
						decimal? multiplie = Coefficient;
						return multiplie * Sum;

					case BetPamentTypes.Won:
					case BetPamentTypes.Bonus:
						var mult = Coefficient - 1;
						return mult * Sum;

					default:
						return null;
				}
			}

			set
			{
				switch (BetType)
				{
					case BetPamentTypes.Bet:
						var val = value;
						var multiplie = Coefficient;
						Sum = val != null ? (val / multiplie) : null;
						break;

					case BetPamentTypes.Won:
					case BetPamentTypes.Bonus:
						var val2 = value;
						var multiplie2 = Coefficient - 1;
						Sum = val2 != null ? (val2 / multiplie2) : null;
						break;

					default:
						return;
				}
			}
		}

		#endregion Properties

		#region Deserializable Props

		[JsonProperty("kf")]
		public decimal Coefficient { get; set; }

		[JsonIgnore]
		public decimal? PreviousCoefficientValue { get; set; }

		[JsonProperty("bet_payment_type")]
		public BetPamentTypes BetType { get; set; } = BetPamentTypes.Bet;

		/// <summary>
		/// Reads the figure shown in the old mode and writes it back in the new one, so the number
		/// stays and the stake is recalculated. Bet with Sum 10 and kf 2.5, switched to Won, keeps
		/// 10 as the win, giving Sum 10 / 1.5 ≈ 6.67.
		/// </summary>
		public void SwitchBetType(BetPamentTypes newBetType)
		{
			decimal? value = null;
			switch (BetType)
			{
				case BetPamentTypes.Bet:
					value = Sum;
					break;

				case BetPamentTypes.Won:
					value = PotentialWin;
					break;

				case BetPamentTypes.Bonus:
					value = Bonus;
					break;
			}

			BetType = newBetType;
			switch (newBetType)
			{
				case BetPamentTypes.Bet:
					Sum = value;   break;

				case BetPamentTypes.Won:
					PotentialWin = value; break;

				case BetPamentTypes.Bonus:
					Bonus = value; break;
			}
		}

		public virtual long IsCoefficientChanged { get; set; }

		[JsonProperty("max")]
		public decimal MaximumBet { get; set; }

		#endregion Deserializable Props

		#region methods

		/// <summary>
		/// Takes the other item's mode and its figure in that mode. In Won mode the win is kept and
		/// Sum is recalculated from this item's coefficient. The other item's coefficient becomes
		/// the previous value that HybridCartSystem.IsCoefficientChanged compares with.
		/// </summary>
		internal void Merge(SumCalculations item)
		{
			this.BetType = item.BetType;
			switch (BetType)
			{
				case BetPamentTypes.Bet:
					this.Sum = item.Sum;
					break;

				case BetPamentTypes.Won:
					this.PotentialWin = item.PotentialWin;
					break;

				case BetPamentTypes.Bonus:
					this.Bonus = item.Bonus;
					break;

				default:
					break;
			}
			this.PreviousCoefficientValue = item.Coefficient;
		}

		public void ClearUserInput()
		{
			this.BetType = BetPamentTypes.Bet;
			this.Sum = null;
		}

		/// <summary>
		/// Takes over the entry mode and the figure the user entered on another item, as Merge does,
		/// but keeps this item's own previous coefficient.
		/// </summary>
		public void CopyUserInputFrom(SumCalculations item)
		{
			// Merge overwrites PreviousCoefficientValue, so it is saved here and restored
			// afterwards.
			var previous = this.PreviousCoefficientValue;
			Merge(item);
			this.PreviousCoefficientValue = previous;
		}
		#endregion methods
	}
}
