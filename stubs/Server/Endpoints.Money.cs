// Part of the backend stand-in: the money job's calls (deposits).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.BL;
using Core.DL;
using Newtonsoft.Json.Linq;

namespace Server
{
	public sealed partial class BackendServer
	{
		partial void RegisterMoneyRoutes()
		{
			Route(BaseSource.API_METHOD_MAKE_DEPOSIT, MakeDeposit);
		}

		/// <summary>
		/// A deposit: the amount at least the system's minimum and every field of the form given, else the
		/// fields' messages; the sum goes to the balance and shows in the operations.
		/// </summary>
		private object MakeDeposit(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = CartAccount(request);
				string prefix = request.Parameters.Keys.Where(k => k.EndsWith("paysysid", StringComparison.Ordinal)).Select(k => k.Substring(0, k.Length - "paysysid".Length)).FirstOrDefault() ?? "";
				var system = State.Data["paymentSystems"]["deposit"][request[prefix + "paysysid"] ?? ""];
				if (system == null)
				{
					throw new ApiException(3, "No payment system");
				}
				var errors = new Dictionary<string, object>();
				decimal amount = Stake(request, prefix + "amount");
				if (amount < (decimal)system["min"])
				{
					errors["amount"] = string.Format(CultureInfo.InvariantCulture, "From {0}", (decimal)system["min"]);
				}
				foreach (var param in system["form"].SelectTokens("Rows[*].Items[*].Param").Select(p => (string)p).Where(p => string.IsNullOrEmpty(request[prefix + p])))
				{
					errors[param] = "Required";
				}
				if (errors.Count > 0)
				{
					return Ok(new Dictionary<string, object> { { "validationParams", errors } });
				}
				account["balance"] = Balance(account) + amount;
				Table("operations").Add(new JObject { { "id", NextId("operations") }, { "login", account["login"] }, { "type", (long)Operation.OperationTypeEnum.Deposit }, { "name", system["name"] }, { "amount", amount }, { "comment", "Deposit" }, { "status", 0L }, { "date", Now() } });
				State.Changed();
				return Ok(null);
			}
		}
	}
}
