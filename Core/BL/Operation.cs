/*
 * Serializable, read-only record of one account money operation: a deposit, a withdrawal, or a
 * commission on either. Its date is shifted to the current time zone each time it is read.
 */
using System;
using Core.Utils;

namespace Core.BL
{
	[Serializable]
	public class Operation
	{
		public long Id { get; private set; }

		public string Name { get; private set; }

		public string Comment { get; private set; }

		public long Status { get; private set; }

		private DateTime date;
		public DateTime Date {
			get {
				// The stored date is shifted on every read by the current zone's total minutes
				// minus 180. With ZoneTotalMinutes 240, a stored 12:00 reads as 13:00; with 180 it
				// reads unchanged.
				return date.AddMinutes(Managers.TimeZoneManager.CurrentTimeZone.ZoneTotalMinutes - 180);
			}
			set {
				date = value;
			}
		}

		public OperationTypeEnum OperationType { get; private set; }

		public decimal Sum { get; protected set; }

		public Operation(long id, OperationTypeEnum operationType, decimal sum, string name, string comment, long status, DateTime date)
		{
			Id = id;
			Date = date;
			OperationType = operationType;
			Status = status;
			Name = name;
			Sum = sum;
			Comment = comment;
		}

		public enum OperationTypeEnum
		{
			Unknown,
			Deposit,
			DepositCommission,
			Withdraw,
			WithdrawCommission,
		}
	}
}
