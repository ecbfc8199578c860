/*
 * Serializable record of one bet and its events. Amounts are stored as given, and two derived
 * properties subtract the bonus part from the stake and from the potential win. ToString builds a
 * log line from a localized format, choosing a localized name for the bet type and appending a
 * live marker when the bet is live.
 */
using System;
using System.Collections.Generic;
using Core.Utils;

namespace Core.BL
{
	[Serializable]
	public class CommonBet
	{
		public long Id { get; set; }

		public string Name { get; set; }

		public long Order { get; set; }

		private DateTime date;
		public DateTime Date {
			get {
				return date;
			}
			set {
				date = value;
			}
		}

		public BetStatus Status { get; set; }

		public double Sum { get; set; }

		public double Bonus { get; set; }

		/// <summary>
		/// For Sum 100 and Bonus 20 this gives 80; it is recomputed on every read and never stored.
		/// </summary>
		public double SumWithoutBonus => Sum - Bonus;

		public double Coefficient { get; set; }

		public double? BonusPercent { get; set; }

		public bool IsLive { get; set; }

		public long IdBetLine { get; set; }

		public long Number { get; set; }

		public BetTypes BetType { get; set; }

		public string Comment { get; set; }

		public double PotentialWin { get; set; }

		public double BonusWin { get; set; }

		/// <summary>
		/// For PotentialWin 250 and BonusWin 50 this gives 200.
		/// </summary>
		public double WinSumWithoutBonus => PotentialWin - BonusWin;

		public string Hash { get; set; }

		public List<EventItem> Events { get; set; }

		public bool IsVip { get; set; }

		public bool IsVipCanceled { get; set; }

		/// <summary>
		/// Only code in the same assembly can set this flag.
		/// </summary>
		public bool IsBonus { get; internal set; }

		public CommonBet(long id)
		{
			Id = id;
			// Events starts as an empty list rather than null, so callers can add events right
			// after construction.
			Events = new List<EventItem>();
		}

		public override string ToString()
		{
			string type;
			switch (BetType) {
				case BetTypes.Ordinar:
				type = CommonLibrary.Instance.GetMessage(Messages.BET_TYPE_ORDINAR);
				break;
				case BetTypes.Express:
				type = CommonLibrary.Instance.GetMessage(Messages.BET_TYPE_EXPRESS);
				break;
				case BetTypes.System:
				type = CommonLibrary.Instance.GetMessage(Messages.BET_TYPE_SYSTEM);
				break;
				case BetTypes.Toto:
				type = CommonLibrary.Instance.GetMessage(Messages.BET_TYPE_TOTO);
				break;
				case BetTypes.ComplexSystem:
				type = CommonLibrary.Instance.GetMessage(Messages.BET_TYPE_COMPLEX);
				break;
				default:
				type = "";
				break;
			}

			// The lowercased live marker is appended with no separator, and only to a recognized
			// type. None or an unmapped value yields an empty type with no live marker.
			if (IsLive && type != string.Empty)
				type += CommonLibrary.Instance.GetMessage(Messages.LIVE).ToLower();


			// The localized format receives five arguments in this order: date, id, type, stake
			// and potential win, each rendered with the current culture.
			return String.Format(CommonLibrary.Instance.GetMessage(Messages.BET_LOG_STRING_FORMAT), 
			                     Date.ToString(), 
			                     Id.ToString(), 
			                     type, 
			                     Sum.ToString(), 
			                     PotentialWin.ToString());
		}

		public enum BetStatus
		{
			/// <summary>
			/// None is the zero value, so a bet or event whose status was never set reads as None.
			/// </summary>
			None,
			Current,
			Win,
			Loss,
			MoneyBack
		}

		public enum BetTypes
		{
			None,
			Ordinar,
			Express,
			System,
			Toto,
			ComplexSystem
		}

		[Serializable]
		public class EventItem
		{
			private DateTime date;

			public long Id { get; set; }

			public long Order { get; set; }

			public DateTime Date {
				get {
					return date;
				}
				set {
					date = value;
				}
			}

			public string Name { get; set; }

			public string ChampionshipName { get; set; }

			public string Symbol { get; set; }

			public double Coefficient { get; set; }

			/// <summary>
			/// Events reuse the outer class's BetStatus values.
			/// </summary>
			public BetStatus Status { get; set; }

			public string Result { get; set; }

			public string IntermediateResult { get; set; }

			public EventItem(long id)
			{
				Id = id;
			}

			public bool IsLive { get; set; }
		}
	}
}
