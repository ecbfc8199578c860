// Part of the backend stand-in: the money job's calls (deposits).
using System.Collections.Generic;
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
				var form = SentForm(request, "deposit", null);
				if (form.Errors.Count > 0)
				{
					return Ok(new Dictionary<string, object> { { "validationParams", form.Errors } });
				}
				account["balance"] = Balance(account) + form.Amount;
				Table("operations").Add(new JObject { { "id", NextId("operations") }, { "login", account["login"] }, { "type", (long)Operation.OperationTypeEnum.Deposit }, { "name", form.System["name"] }, { "amount", form.Amount }, { "comment", "Deposit" }, { "status", 0L }, { "date", Now() } });
				State.Changed();
				return Ok(null);
			}
		}
	}
}
