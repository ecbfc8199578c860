// Part of the backend stand-in: the bet slip and its checkout, the account history (operations,
// withdrawals, placed bets), payment systems and their forms, cash desks, notifications and the
// helpdesk chat.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.BL;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.DAL;
using Core.DL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
	public sealed partial class BackendServer
	{
		private const string CartDateFormat = "yyyy-MM-ddTHH:mm:ss";

		/// <summary>
		/// What the bets list writes for a line (not live) bet; anything else reads as live.
		/// </summary>
		private static readonly string LineBetMark = global::i.a(24431);

		partial void RegisterCartRoutes()
		{
			Route(BaseSource.API_METHOD_ADD_HYBRID_CART, CartAdd);
			Route(BaseSource.API_METHOD_LIST_HYBRID_CART, request => CartReply(request, "cart", null));
			Route(BaseSource.API_METHOD_CHECKOUT_HYBRID_CART, CartCheckout);
			Route(BaseSource.API_METHOD_QUICK_HYBRID_CART, CartQuick);
			Route(BaseSource.API_METHOD_GET_OFFLINE_CHECKOUT_STATUS, CheckoutStatus);
			Route(BaseSource.API_METHOD_GET_LIVE_CHECKOUT_STATUS, CheckoutStatus);
			Route(BaseSource.API_METHOD_GET_OPERATIONS, Operations);
			Route(BaseSource.API_METHOD_GET_WITHDRAWALS, Withdrawals);
			Route(BaseSource.API_METHOD_GET_CURRENT_BETS, request => PlacedBets(request, true));
			Route(BaseSource.API_METHOD_GET_CALCULATED_BETS, request => PlacedBets(request, false));
			Route(BaseSource.API_METHOD_CANCEL_WITHDRAWAL, CancelWithdrawal);
			Route(BaseSource.API_METHOD_GET_AVAILABLE_DEPOSIT_SYSTEMS, request => PaymentSystems(request, "deposit"));
			Route(BaseSource.API_METHOD_GET_AVAILABLE_WITHDRAW_SYSTEMS, request => PaymentSystems(request, "withdraw"));
			Route(BaseSource.API_METHOD_GET_DEPOSIT_PAYMENT_FORM, request => PaymentForm(request, "deposit", BaseSource.API_METHOD_MAKE_DEPOSIT));
			Route(BaseSource.API_METHOD_GET_WITHDRAW_PAYMENT_FORM, request => PaymentForm(request, "withdraw", BaseSource.API_METHOD_MAKE_WITHDRAW));
			Route(BaseSource.API_METHOD_MAKE_WITHDRAW, MakeWithdrawal);
			Route(BaseSource.API_METHOD_GET_CASSES_LIST, CashDesks);
			Route(BaseSource.API_METHOD_GET_NOTIFICATIONS, Notifications);
			Route(BaseSource.API_METHOD_MARK_NOTIFICATION_READED, NotificationRead);
			Route(HelpdeskBase + BaseSource.API_METHOD_CALL_OPERATOR, HelpdeskGroups);
			Route(HelpdeskBase + BaseSource.API_METHOD_AUTH, HelpdeskAuthorize);
			Route(HelpdeskBase + BaseSource.API_METHOD_ADD_MESSAGE, HelpdeskAddMessage);
			Route(HelpdeskBase + BaseSource.API_METHOD_LIST_MESSAGES, HelpdeskMessages);
			Route(HelpdeskBase + BaseSource.API_METHOD_CLOSE_SESSION, HelpdeskClose);
		}

		#region Account

		/// <summary>
		/// The account of the request's session; a request without one is refused with the code that
		/// signs the app out.
		/// </summary>
		private JObject CartAccount(ApiRequest request)
		{
			string login;
			if (request.Token == null || !State.Sessions.TryGetValue(request.Token, out login))
			{
				throw new ApiException(4, "Not signed in");
			}
			return State.Data["accounts"].Cast<JObject>().First(a => (string)a["login"] == login);
		}

		private static decimal Balance(JObject account)
		{
			return (decimal)account["balance"];
		}

		private JArray Table(string key)
		{
			if (State.Data[key] == null)
			{
				State.Data[key] = new JArray();
			}
			return (JArray)State.Data[key];
		}

		private IEnumerable<JObject> Rows(string key, JObject account)
		{
			return Table(key).Cast<JObject>().Where(r => (string)r["login"] == (string)account["login"]);
		}

		private long NextId(string key)
		{
			return Table(key).Select(r => (long)r["id"]).DefaultIfEmpty(0).Max() + 1;
		}

		private static string Now()
		{
			return DateTime.Now.ToString(CartDateFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A date of the data as the lists write it (the data file's dates are read as dates).
		/// </summary>
		private static string DateOf(JToken date)
		{
			return date.Type == JTokenType.Date ? ((DateTime)date).ToString(CartDateFormat, CultureInfo.InvariantCulture) : (string)date;
		}

		#endregion

		#region Bet slip

		/// <summary>
		/// The selections the app sends in a form field: a JSON map key -> selection, or "all" for none.
		/// </summary>
		private static List<HybridCartItem.OutHybridCardItem> SentSlip(ApiRequest request, string field)
		{
			string json = request[field];
			if (string.IsNullOrEmpty(json) || json == "all")
			{
				return new List<HybridCartItem.OutHybridCardItem>();
			}
			return JsonConvert.DeserializeObject<Dictionary<string, HybridCartItem.OutHybridCardItem>>(json).Values.ToList();
		}

		/// <summary>
		/// The slip of these selections as the server holds it for the account: the items, the express
		/// and the systems they make (coefficients by the app's own calculator), with the balance as
		/// the maximum stake. It is kept under "cart" by login.
		/// </summary>
		private HybridCart Slip(JObject account, List<HybridCartItem.OutHybridCardItem> selections)
		{
			decimal max = Balance(account);
			var slip = new HybridCart
			{
				TimeStamp = State.ModifyDate,
				Items = selections.Select(s => new HybridCartItem { EventId = s.id_ev, PosId = s.ps, Coefficient = s.kf, IsLive = s.is_live, LinkedValue = s.fora, CartStateHash = s.s, CurrentCartTime = s.t, MaximumBet = max }).ToList(),
				Systems = new List<HybridCartSystem>(),
				Out = new List<HybridCartItem>(),
				OutBets = new List<HybridCardOutBet>()
			};
			slip.Items.ForEach(NameItem);
			var coefficients = slip.Items.Select(item => item.Coefficient).ToList();
			if (coefficients.Count >= 2)
			{
				var express = CoeffCalculator.GetExpressSystem(coefficients, 0, slip.Items.Any(item => item.IsLive != 0));
				slip.Systems.Add(new HybridCartSystem { Id = express.Id, Name = "Express", VariantsCount = express.VariantsCount, BetsCount = 1, ExpresSize = coefficients.Count, Coefficient = express.OverallCoefficientValue, MaximumBet = max });
			}
			foreach (var system in CoeffCalculator.GetBetSystems(coefficients))
			{
				slip.Systems.Add(new HybridCartSystem { Id = system.Id, Name = "System " + system.Id, VariantsCount = system.VariantsCount, BetsCount = system.VariantsCount, Coefficient = system.OverallCoefficientValue, MaximumBet = max });
			}
			if (State.Data["cart"] == null)
			{
				State.Data["cart"] = new JObject();
			}
			State.Data["cart"][(string)account["login"]] = JArray.FromObject(selections);
			return slip;
		}

		/// <summary>
		/// The slip of the sent selections plus one added selection, if any.
		/// </summary>
		private object CartReply(ApiRequest request, string field, HybridCartItem.OutHybridCardItem added)
		{
			lock (State.Lock)
			{
				var account = CartAccount(request);
				var selections = SentSlip(request, field);
				if (added != null && !selections.Any(s => s.id_ev == added.id_ev && s.ps == added.ps))
				{
					selections.Add(added);
				}
				return Ok(Slip(account, selections));
			}
		}

		private object CartAdd(ApiRequest request)
		{
			var added = new HybridCartItem.OutHybridCardItem
			{
				id_ev = request.Long("id"),
				ps = request.Long("pos"),
				kf = decimal.Parse(request["kf"], CultureInfo.InvariantCulture),
				is_live = request.Long("live"),
				fora = request["linkv"] == null ? (decimal?)null : decimal.Parse(request["linkv"], CultureInfo.InvariantCulture)
			};
			return CartReply(request, "cart", added);
		}

		private static decimal Stake(ApiRequest request, string name)
		{
			decimal sum;
			return decimal.TryParse(request[name], NumberStyles.Number, CultureInfo.InvariantCulture, out sum) ? sum : 0;
		}

		/// <summary>
		/// Checks out the sent slip: a sum[key] stake per single, a system[id] stake per express or
		/// system. No stake is refused (status 1), stakes over the balance too (status 2); otherwise the
		/// stakes are taken from the balance and each becomes a placed bet, its id the item's request id.
		/// </summary>
		private object CartCheckout(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = CartAccount(request);
				var slip = Slip(account, SentSlip(request, "bets"));
				var stakes = new List<Tuple<decimal, List<HybridCartItem>, decimal, CommonBet.BetTypes, string>>();
				foreach (var item in slip.Items.Where(item => Stake(request, "sum[" + item.Key + "]") > 0))
				{
					stakes.Add(Tuple.Create(Stake(request, "sum[" + item.Key + "]"), new List<HybridCartItem> { item }, item.Coefficient, CommonBet.BetTypes.Ordinar, item.Key));
				}
				foreach (var system in slip.Systems.Where(system => Stake(request, "system[" + system.Id + "]") > 0))
				{
					stakes.Add(Tuple.Create(Stake(request, "system[" + system.Id + "]"), slip.Items, system.Coefficient, system.Id == 2 ? CommonBet.BetTypes.Express : CommonBet.BetTypes.System, system.Id.ToString()));
				}
				return Ok(Place(account, slip, stakes));
			}
		}

		/// <summary>
		/// A quick bet: the one sent selection with the stake in "odds".
		/// </summary>
		private object CartQuick(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = CartAccount(request);
				var slip = Slip(account, SentSlip(request, "bets"));
				var item = slip.Items.FirstOrDefault(i => i.EventId == request.Long("evId") && i.PosId == request.Long("posId"));
				var stakes = new List<Tuple<decimal, List<HybridCartItem>, decimal, CommonBet.BetTypes, string>>();
				if (item != null && Stake(request, "odds") > 0)
				{
					stakes.Add(Tuple.Create(Stake(request, "odds"), new List<HybridCartItem> { item }, item.Coefficient, CommonBet.BetTypes.Ordinar, item.Key));
				}
				return Ok(Place(account, slip, stakes));
			}
		}

		private HybridCart Place(JObject account, HybridCart slip, List<Tuple<decimal, List<HybridCartItem>, decimal, CommonBet.BetTypes, string>> stakes)
		{
			decimal total = stakes.Sum(s => s.Item1);
			if (total <= 0)
			{
				slip.Status = (long)Core.BL.Managers.CartManager.LiveCartCheckoutCompletedEventArgs.ActionStatus.NoSum;
				slip.Message = "No stake";
				return slip;
			}
			if (total > Balance(account))
			{
				slip.Status = (long)Core.BL.Managers.CartManager.LiveCartCheckoutCompletedEventArgs.ActionStatus.BalanceExeeded;
				slip.Message = "The stakes exceed the balance";
				return slip;
			}
			account["balance"] = Balance(account) - total;
			foreach (var stake in stakes)
			{
				long id = NextId("bets");
				Table("bets").Add(new JObject
				{
					{ "id", id },
					{ "login", account["login"] },
					{ "type", (long)stake.Item4 },
					{ "sum", stake.Item1 },
					{ "coefficient", stake.Item3 },
					{ "date", Now() },
					{ "status", (long)CommonBet.BetStatus.Current },
					{ "checkout", (long)CheckoutState.Accepted },
					{ "events", new JArray(stake.Item2.Select(item => new JObject { { "id", item.EventId }, { "position", item.PosId }, { "coefficient", item.Coefficient }, { "live", item.IsLive }, { "name", item.EventName }, { "championship", item.ChampName } })) }
				});
				if (stake.Item4 == CommonBet.BetTypes.Ordinar)
				{
					stake.Item2[0].RequestInfo = id;
				}
				// A single is told by its "EventId-PosId", an express or system bet by its system's id, as the result screen and the cart parser match them.
				bool single = stake.Item4 == CommonBet.BetTypes.Ordinar;
				slip.OutBets.Add(new HybridCardOutBet { Id = single ? id : long.Parse(stake.Item5), Sum = stake.Item1, Item = single ? stake.Item2[0].EventId + "-" + stake.Item2[0].PosId : stake.Item5 });
			}
			State.Changed();
			slip.TimeStamp = State.ModifyDate;
			return slip;
		}

		/// <summary>
		/// The states of the account's placed bets by request id; an id it doesn't know is NA.
		/// </summary>
		private object CheckoutStatus(ApiRequest request)
		{
			lock (State.Lock)
			{
				var bets = Rows("bets", CartAccount(request)).ToList();
				var states = (request["ids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).Select(id => new Dictionary<string, object>
				{
					{ CMD_ATTR_LiveScores.Key, id },
					{ CMD_ATTR_LiveScores.Status, (long?)bets.FirstOrDefault(b => (long)b["id"] == id)?["checkout"] ?? (long)CheckoutState.NA }
				});
				return Ok(new Dictionary<string, object> { { CMD_ATTR_LiveScores.CheckoutStates, states.ToList() } });
			}
		}

		#endregion

		#region Account history

		/// <summary>
		/// One page of rows (pages from 1) with the paging the lists read.
		/// </summary>
		private Dictionary<string, object> Page<T>(ApiRequest request, List<T> rows, string key, object items)
		{
			return new Dictionary<string, object> { { key, items }, { "TotalItemsCount", (long)rows.Count }, { "PagesCount", (long)((rows.Count + PerPage(request) - 1) / PerPage(request)) }, { "Time", State.ModifyDate } };
		}

		private static long PerPage(ApiRequest request)
		{
			return Math.Max(1, request.Long("per_page", 20));
		}

		private static List<T> PageOf<T>(ApiRequest request, List<T> rows)
		{
			return rows.Skip((int)((Math.Max(1, request.Long("page", 1)) - 1) * PerPage(request))).Take((int)PerPage(request)).ToList();
		}

		private object Operations(ApiRequest request)
		{
			lock (State.Lock)
			{
				var rows = Rows("operations", CartAccount(request)).OrderByDescending(r => (long)r["id"]).ToList();
				return Ok(Page(request, rows, "Operations", PageOf(request, rows).Select(r => new Dictionary<string, object>
				{
					{ "Id", (long)r["id"] }, { "OperationType", (long)r["type"] }, { "Name", (string)r["name"] }, { "Balance", (double)r["amount"] },
					{ "Comment", (string)r["comment"] }, { "Status", (long)r["status"] }, { "Date", DateOf(r["date"]) }
				}).ToList()));
			}
		}

		private object Withdrawals(ApiRequest request)
		{
			lock (State.Lock)
			{
				var rows = Rows("withdrawals", CartAccount(request)).OrderByDescending(r => (long)r["id"]).ToList();
				return Ok(Page(request, rows, "Operations", PageOf(request, rows).Select(r => new Dictionary<string, object>
				{
					{ "Id", (long)r["id"] }, { "Comment", (string)r["system"] }, { "Balance", (double)r["amount"] }, { global::i.a(32501), (double)r["amount"] },
					{ global::i.a(19387), (string)r["details"] }, { "Status", (long)r["status"] }, { "Date", DateOf(r["date"]) },
					{ global::i.a(29949), (long)r["status"] == (long)Withdrawal.WithdrawalStatus.Pending ? 2L : 0L }
				}).ToList()));
			}
		}

		/// <summary>
		/// Placed bets: the current ones, or the settled ones (of one day if the request names it).
		/// </summary>
		private object PlacedBets(ApiRequest request, bool current)
		{
			lock (State.Lock)
			{
				string day = request["date"];
				var rows = Rows("bets", CartAccount(request))
					.Where(b => ((long)b["status"] == (long)CommonBet.BetStatus.Current) == current)
					.Where(b => current || string.IsNullOrEmpty(day) || (DateOf(b["date"])).StartsWith(day, StringComparison.Ordinal))
					.OrderByDescending(b => (long)b["id"]).ToList();
				var bets = new Dictionary<string, object>();
				foreach (var b in PageOf(request, rows))
				{
					long order = 0;
					bets[((long)b["id"]).ToString()] = new Dictionary<string, object>
					{
						{ global::i.a(32374), (long)b["id"] }, { "Status", (long)b["status"] }, { global::i.a(30141), (long)b["id"] },
						{ global::i.a(32337), (double)b["sum"] }, { global::i.a(18838), (double)b["coefficient"] }, { global::i.a(32313), (long)b["id"] },
						{ global::i.a(32308), DateOf(b["date"]) }, { global::i.a(29949), (long)b["type"] }, { global::i.a(32356), BetName(b) },
						{ global::i.a(32175), Math.Round((double)b["sum"] * (double)b["coefficient"], 2) },
						{ global::i.a(18994), b["events"].Any(e => (long)e["live"] != 0) ? "live" : LineBetMark },
						{ global::i.a(28959), b["events"].ToDictionary(e => (++order).ToString(), e => (object)new Dictionary<string, object>
							{
								{ global::i.a(28935), (long)e["id"] }, { global::i.a(31181), ((long)e["position"]).ToString() }, { global::i.a(18838), (double)e["coefficient"] },
								{ "Status", (long)b["status"] }, { global::i.a(29093), (string)e["championship"] ?? "" }, { global::i.a(32212), (string)e["name"] ?? ((long)e["id"]).ToString() },
								{ global::i.a(31140), DateOf(b["date"]) }, { global::i.a(30141), order }
							}) }
					};
				}
				return Ok(Page(request, rows, global::i.a(29294), bets));
			}
		}

		/// <summary>
		/// Cancels a pending withdrawal of the account; its sum goes back to the balance.
		/// </summary>
		private object CancelWithdrawal(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = CartAccount(request);
				var withdrawal = Rows("withdrawals", account).FirstOrDefault(r => (long)r["id"] == request.Long("id"));
				if (withdrawal == null || (long)withdrawal["status"] != (long)Withdrawal.WithdrawalStatus.Pending)
				{
					throw new ApiException(3, "No pending withdrawal " + request["id"]);
				}
				withdrawal["status"] = (long)Withdrawal.WithdrawalStatus.Canceled;
				account["balance"] = Balance(account) + (decimal)withdrawal["amount"];
				State.Changed();
				return Ok(null);
			}
		}

		#endregion

		#region Payments

		private object PaymentSystems(ApiRequest request, string operation)
		{
			lock (State.Lock)
			{
				CartAccount(request);
				var systems = ((JObject)State.Data["paymentSystems"][operation]).Properties().ToDictionary(p => p.Name, p => (object)new Dictionary<string, object>
				{
					{ "name", (string)p.Value["name"] }, { "order", (long)p.Value["order"] }, { "commission", (double)p.Value["commission"] }, { "minWithdrawValue", (double)p.Value["min"] }
				});
				return Ok(new Dictionary<string, object> { { "paymentSystems", systems } });
			}
		}

		/// <summary>
		/// A payment system's form: its rows from the data, submitted to the operation's path, with the
		/// system's id as a hidden field and the balance as the largest withdrawal.
		/// </summary>
		private object PaymentForm(ApiRequest request, string operation, string submitUrl)
		{
			lock (State.Lock)
			{
				var account = CartAccount(request);
				var system = State.Data["paymentSystems"][operation][request["paySysId"] ?? ""];
				if (system == null)
				{
					throw new ApiException(3, "No payment system " + request["paySysId"]);
				}
				var form = (JObject)system["form"].DeepClone();
				form["SubmitUrl"] = submitUrl;
				form["Commission"] = new JObject { { "RatePercent", system["commission"] } };
				foreach (var amount in form.SelectTokens("Rows[*].Items[?(@.Type == 'amount')]"))
				{
					amount["Min"] = system["min"];
					amount["Currency"] = account["currency"];
					if (operation == "withdraw")
					{
						amount["Max"] = Balance(account);
					}
				}
				((JArray)form["Rows"]).Add(new JObject { { "Items", new JArray(new JObject { { "Type", "hidden" }, { "Param", "paysysid" }, { "DefaultValue", request["paySysId"] } }) } });
				return Ok(form);
			}
		}

		/// <summary>
		/// A payment form sent to a system of this kind ("deposit", "withdraw"): the system, the prefix of the
		/// form's fields, the amount, and the messages of an amount below the system's minimum (or over max, if
		/// given) and of each field left empty.
		/// </summary>
		private (JToken System, string Prefix, decimal Amount, Dictionary<string, object> Errors) SentForm(ApiRequest request, string kind, decimal? max)
		{
			string prefix = request.Parameters.Keys.Where(k => k.EndsWith("paysysid", StringComparison.Ordinal)).Select(k => k.Substring(0, k.Length - "paysysid".Length)).FirstOrDefault() ?? "";
			var system = State.Data["paymentSystems"][kind][request[prefix + "paysysid"] ?? ""];
			if (system == null)
			{
				throw new ApiException(3, "No payment system");
			}
			var errors = new Dictionary<string, object>();
			decimal amount = Stake(request, prefix + "amount");
			if (amount < (decimal)system["min"] || amount > max)
			{
				errors["amount"] = max == null
					? string.Format(CultureInfo.InvariantCulture, "From {0}", (decimal)system["min"])
					: string.Format(CultureInfo.InvariantCulture, "From {0} to {1}", (decimal)system["min"], max);
			}
			foreach (var param in system["form"].SelectTokens("Rows[*].Items[*].Param").Select(p => (string)p).Where(p => string.IsNullOrEmpty(request[prefix + p])))
			{
				errors[param] = "Required";
			}
			return (system, prefix, amount, errors);
		}

		/// <summary>
		/// A withdrawal request: the amount within the balance and the system's minimum and every
		/// field of the form given, else the fields' messages; it holds the sum from the balance and
		/// shows in the withdrawals and operations.
		/// </summary>
		private object MakeWithdrawal(ApiRequest request)
		{
			lock (State.Lock)
			{
				var account = CartAccount(request);
				var form = SentForm(request, "withdraw", Balance(account));
				if (form.Errors.Count > 0)
				{
					return Ok(new Dictionary<string, object> { { "validationParams", form.Errors } });
				}
				account["balance"] = Balance(account) - form.Amount;
				Table("withdrawals").Add(new JObject { { "id", NextId("withdrawals") }, { "login", account["login"] }, { "system", form.System["name"] }, { "amount", form.Amount }, { "details", request[form.Prefix + "card"] ?? "" }, { "status", (long)Withdrawal.WithdrawalStatus.Pending }, { "date", Now() } });
				Table("operations").Add(new JObject { { "id", NextId("operations") }, { "login", account["login"] }, { "type", (long)Operation.OperationTypeEnum.Withdraw }, { "name", form.System["name"] }, { "amount", -form.Amount }, { "comment", "Withdrawal request" }, { "status", 0L }, { "date", Now() } });
				State.Changed();
				return Ok(null);
			}
		}

		#endregion

		#region Cash desks and notifications

		/// <summary>
		/// The cash desks by city.
		/// </summary>
		private object CashDesks(ApiRequest request)
		{
			var cities = ((JObject)State.Data["cashDesks"]).Properties().ToDictionary(city => city.Name, city => (object)city.Value.Select(desk => new Dictionary<string, object>
			{
				{ global::i.a(30626), city.Name }, { global::i.a(31863), (long)desk["number"] }, { global::i.a(31852), (string)desk["address"] }, { global::i.a(31851), (string)desk["hours"] }
			}).ToList());
			return Ok(new Dictionary<string, object> { { global::i.a(31877), new Dictionary<string, object> { { global::i.a(31872), cities } } } });
		}

		private object Notifications(ApiRequest request)
		{
			lock (State.Lock)
			{
				var rows = Rows("notifications", CartAccount(request)).Where(n => !(bool)n["read"]);
				return Ok(new Dictionary<string, object>
				{
					{ "Notifications", rows.Select(n => new Dictionary<string, object> { { "ID", (long)n["id"] }, { "Title", (string)n["title"] }, { "Message", (string)n["message"] }, { "Timestamp", (string)n["timestamp"] } }).ToList() }
				});
			}
		}

		private object NotificationRead(ApiRequest request)
		{
			lock (State.Lock)
			{
				var notification = Rows("notifications", CartAccount(request)).FirstOrDefault(n => (long)n["id"] == request.Long("NotifyID"));
				if (notification == null)
				{
					throw new ApiException(3, "No notification " + request["NotifyID"]);
				}
				notification["read"] = true;
				State.Changed();
				return Ok(null);
			}
		}

		#endregion

		#region Helpdesk

		/// <summary>
		/// The helpdesk's API base under the helpdesk host (HelpdeskSource).
		/// </summary>
		private const string HelpdeskBase = "/api/v1";

		private const string HelpdeskTimeFormat = "yyyy-MM-dd HH:mm:ss";

		private JObject Helpdesk
		{
			get { return (JObject)State.Data["helpdesk"]; }
		}

		/// <summary>
		/// The groups the user can write to.
		/// </summary>
		private object HelpdeskGroups(ApiRequest request)
		{
			return Ok(new Dictionary<string, object>
			{
				{ "result", Helpdesk["operators"].Any() }, { "message", HelpdeskBanMessage(request) },
				{ "list", Helpdesk["groups"].Select(g => new Dictionary<string, object> { { "id", (long)g["id"] }, { "order", (long)g["order"] }, { "name", (string)g["name"] } }).ToList() }
			});
		}

		/// <summary>
		/// The chat session of the request's id and access code.
		/// </summary>
		private JObject HelpdeskSession(ApiRequest request)
		{
			var session = Helpdesk["sessions"].Cast<JObject>().FirstOrDefault(s => (long)s["uid"] == request.Long("id") && ((long)s["code"]).ToString() == request["access_token"]);
			if (session == null)
			{
				throw new ApiException(3, "No helpdesk session " + request["id"]);
			}
			return session;
		}

		/// <summary>
		/// Adds the user's message to the session and the operator's answer to it.
		/// </summary>
		private List<JToken> HelpdeskPost(JObject session, string text)
		{
			var messages = (JArray)session["messages"];
			string now = DateTime.Now.ToString(HelpdeskTimeFormat, CultureInfo.InvariantCulture);
			string operatorName = (string)Helpdesk["operators"][(int)(session["uid"].Value<long>() % Helpdesk["operators"].Count())];
			var posted = new List<JToken>
			{
				new JObject { { "message_id", messages.Count + 1L }, { "status", (long)HelpdeskMessage.StatusEnum.UserMessage }, { "message", text }, { "timestamp", now }, { "source", (string)session["login"] } },
				new JObject { { "message_id", messages.Count + 2L }, { "status", (long)HelpdeskMessage.StatusEnum.OperatorMessage }, { "message", operatorName + ": we have your message \"" + text + "\" and are looking into it" }, { "timestamp", now }, { "source", operatorName }, { "flags", operatorName } }
			};
			foreach (var message in posted)
			{
				messages.Add(message);
			}
			State.Changed();
			return posted;
		}

		private static Dictionary<string, object> HelpdeskMessageMap(IEnumerable<JToken> messages)
		{
			return messages.ToDictionary(m => ((long)m["message_id"]).ToString(), m => (object)m);
		}

		/// <summary>
		/// Opens a chat session for a login (the user's phone) in a group, with the first message if any.
		/// </summary>
		private object HelpdeskAuthorize(ApiRequest request)
		{
			lock (State.Lock)
			{
				if (string.IsNullOrEmpty(request["login"]) || !Helpdesk["groups"].Any(g => (long)g["id"] == request.Long("group", -1)))
				{
					return Ok(new Dictionary<string, object> { { "result", false }, { "uid", -1L }, { "user_group", request.Long("group", -1) }, { "code", -1L }, { "message", "Unknown group" } });
				}
				var sessions = (JArray)Helpdesk["sessions"];
				long uid = sessions.Select(x => (long)x["uid"]).DefaultIfEmpty(0).Max() + 1;
				var session = new JObject { { "uid", uid }, { "code", Math.Abs((long)Guid.NewGuid().GetHashCode()) }, { "login", request["login"] }, { "group", request.Long("group") }, { "device", request["device_id"] }, { "messages", new JArray() } };
				sessions.Add(session);
				var posted = string.IsNullOrEmpty(request["Message"]) ? new List<JToken>() : HelpdeskPost(session, request["Message"]);
				return Ok(new Dictionary<string, object> { { "result", true }, { "uid", uid }, { "user_group", (long)session["group"] }, { "code", (long)session["code"] }, { "message", "" }, { "messages", HelpdeskMessageMap(posted) } });
			}
		}

		private object HelpdeskAddMessage(ApiRequest request)
		{
			lock (State.Lock)
			{
				var posted = HelpdeskPost(HelpdeskSession(request), request["Message"] ?? "");
				return Ok(new Dictionary<string, object> { { "result", true }, { "message", "" }, { "messages", HelpdeskMessageMap(posted) } });
			}
		}

		private object HelpdeskMessages(ApiRequest request)
		{
			lock (State.Lock)
			{
				var session = HelpdeskSession(request);
				return Ok(new Dictionary<string, object> { { "result", true }, { "message", "" }, { "uid", (long)session["uid"] }, { "user_uname", (string)session["login"] }, { "messages", HelpdeskMessageMap(session["messages"]) } });
			}
		}

		private object HelpdeskClose(ApiRequest request)
		{
			lock (State.Lock)
			{
				HelpdeskSession(request).Remove();
				State.Changed();
				return Ok(null);
			}
		}

		#endregion
	}
}
