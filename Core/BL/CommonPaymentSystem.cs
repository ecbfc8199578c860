using System;
using Newtonsoft.Json;

namespace Core.BL
{
	/// <summary>
	/// Marked for binary serialization; the Newtonsoft import is not used by any member shown.
	/// </summary>
	[Serializable]
	public class CommonPaymentSystem
	{
		public string Id { get; set; }

		/// <summary>
		/// Название метода платежной системы (например, МТС)
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Комиссия вывода в %
		/// </summary>
		public double? Commission { get; set; }

		/// <summary>
		/// Минимально допустимая сумма для пополнения
		/// </summary>
		public double MinDeposit { get; set; }

		/// <summary>
		/// Минимально допустимая сумма для вывода
		/// </summary>
		public double MinWithdraw { get; set; }

		/// <summary>
		/// Порядок отображения в списке
		/// </summary>
		public long Order { get; set; }

		/// <summary>
		/// Требуется ли ввод кода подтверждения
		/// </summary>
		public bool IsPaypassRequired { get; set; }

		/// <summary>
		/// MinDeposit, MinWithdraw and Order keep their defaults of zero unless set afterwards.
		/// </summary>
		public CommonPaymentSystem(string id, string name = null, double? commission = null)
		{
			Id = id;
			this.Name = name;
			Commission = commission;
			// Confirmation code is off by default and has to be turned on after construction.
			IsPaypassRequired = false;
		}
	}
}
