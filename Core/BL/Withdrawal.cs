/*
 * Serializable records of withdrawal requests. Each carries a list of per-sum taxes and optional
 * tax and commission totals, and its date is shifted to the current time zone on every read.
 */
using System;
using System.Collections.Generic;
using Core.BL.Managers;
using Core.Utils;

namespace Core.BL
{
	[Serializable]
	public class TaxInfo
	{
		public double Sum { get; set; }

		public double TaxSum { get; set; }
	}

	[Serializable]
	public class Withdrawal
	{
		private DateTime date;

		public List<TaxInfo> Taxes { get; set; }

		public long Id { get; private set; }

		public string Comment { get; private set; }

		public double Amount { get; private set; }

		public double? TotalTax { get; set; }

		public double? CommissionSum { get; set; }

		/// <summary>
		/// Set on its own, not computed from Amount, TotalTax or CommissionSum.
		/// </summary>
		public double TotalAmount { get; set; }

		public string Name { get; private set; }

		public string Address { get; private set; }

		public DateTime Date
		{
			get
			{
				// Same shift as Operation.Date: the stored value plus ZoneTotalMinutes minus 180,
				// so with 120 a stored 12:00 reads as 11:00.
				return date.AddMinutes(TimeZoneManager.CurrentTimeZone.ZoneTotalMinutes - 180);
			}
			set
			{
				date = value;
			}
		}

		public WithdrawalStatus Status { get; private set; }

		public bool IsCancellable { get; set; }

		public bool IsNavToCUPIS { get; set; }

		/// <summary>
		/// Settable only within the same assembly.
		/// </summary>
		public bool IsBonus { get; internal set; }

		public Withdrawal(long id, string comment, double amount, string name, WithdrawalStatus status, DateTime date, string address = null)
		{
			Id = id;
			Comment = comment;
			Amount = amount;
			Name = name;
			Status = status;
			// Goes through the setter, which stores the date without any shift.
			Date = date;
			Address = address;

			// Taxes starts as an empty list, so it is not null after construction.
			Taxes = new List<TaxInfo>();
		}


		public enum WithdrawalStatus
		{
			/// <summary>
			/// Pending is the zero value and therefore the default status.
			/// </summary>
			Pending,
			Canceled,
			Expired,
			Completed
		}
	}
}
