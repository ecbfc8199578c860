/*
 * Fetches account history from the server and turns each raw reply dictionary into a typed result:
 * withdrawals, operations, current and calculated bets, the outcome of a withdrawal cancel, and a
 * URL. Each public static method awaits the matching call on the AccountOperationsSource held by
 * the static instance _me, then passes the ApiCallCompletedEventArgs to a private parser. A parser
 * does nothing when the call already carries an error. On any exception it logs the message and
 * replaces args.Error with a Parse CallError. The withdrawal, operation and calculated-bet parsers
 * also drop their data to null. Paging counts from ReadPaging are copied onto a result only when
 * it has no error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.DL;
using Core.BL;
using ManagerResults = Core.BL.Managers.OperationsManager;

namespace Core.DAL
{
    /// <summary>
    /// The static constructor creates one shared instance, and callers use only the static methods,
    /// which route through it. The protected constructor stops outside code from building other
    /// instances but still allows subclasses.
    /// </summary>
    public class OperationsManager
	{
		/// <summary>
		/// Issues the actual server calls. It is created once in the constructor, so every static
		/// method uses the same source through _me.
		/// </summary>
		private AccountOperationsSource _source;

		/// <summary>
		/// The single instance the static methods use. The static constructor runs before any
		/// static member is accessed, so this is set before any call.
		/// </summary>
		protected static Core.DAL.OperationsManager _me;

		static OperationsManager()
		{
			_me = new OperationsManager();
		}

		protected OperationsManager()
		{
			_source = new AccountOperationsSource();
		}

		/// <summary>
		/// Builds the withdrawals result from a reply. The loop throws on a missing required
		/// attribute, an id that cannot be read, or a duplicate id. The outer catch turns each of
		/// these into a Parse error with a null dictionary, so one bad item discards the whole
		/// page. Time stays 0 when the reply has no Time.
		/// </summary>
		private async Task<ManagerResults.GetWithdrawalsCompletedEventArgs> ParseWithdrawals(ApiCallCompletedEventArgs args)
		{
			long totalItemsCount = 0L;
			long pagesCount = 0L;
			long time = 0L;
			Dictionary<long, Withdrawal> withdrawals = null;

			// Parsing runs on a thread-pool task. The locals above are captured and written inside
			// it, and they are read only after the await completes.
			await Task.Factory.StartNew(() =>
			{
				// A transport or server error passes through unchanged, giving null withdrawals
				// and zeroed paging.
				if (args.Error != null)
				{
					return;
				}

				try
				{
					ReadPaging(args.Reply, out totalItemsCount, out pagesCount);
					// A reply without an Operations list gives an empty dictionary, not null, so
					// an empty page can be told apart from a failure.
					withdrawals = new Dictionary<long, Withdrawal>();
					if (BaseParser.HasOptionalAttribute(args.Reply, "Operations", typeof(List<object>), "ParseMetadata"))
					{
						foreach (Dictionary<string, object> item in args.Reply["Operations"] as List<object>)
						{
							string context = global::i.a(32590);
							string note = null;
							BaseParser.CheckAttribute(item, "Id", typeof(long), context);
							long id;
							try
							{
								// Id was type-checked just above, so this unbox normally succeeds.
								// The context is then rebuilt with the id so that later error
								// messages name the item.
								id = (long)item["Id"];
								context = string.Format(global::i.a(32579), id);
							}
							catch (Exception)
							{
								throw new Exception(global::i.a(32560));
							}

							BaseParser.CheckAttribute(item, "Comment", typeof(string), context);
							string comment = Convert.ToString(item["Comment"]);
							if (BaseParser.HasOptionalAttribute(item, global::i.a(31852), typeof(string), context))
							{
								note = Convert.ToString(item[global::i.a(31852)]);
							}

							BaseParser.CheckAttribute(item, "Balance", typeof(double), context);
							// The reply's Balance becomes the withdrawal amount.
							double amount = Convert.ToDouble(item["Balance"]);

							double? totalTax;
							if (BaseParser.HasOptionalAttribute(item, global::i.a(32517), typeof(double), context))
							{
								totalTax = Convert.ToDouble(item[global::i.a(32517)]);
							}
							else
							{
								totalTax = null;
							}

							double? commission;
							if (BaseParser.HasOptionalAttribute(item, global::i.a(32509), typeof(double), context))
							{
								commission = Convert.ToDouble(item[global::i.a(32509)]);
								// A zero commission is treated the same as a missing one, so
								// consumers see null rather than 0.
								if (commission == 0d)
								{
									commission = null;
								}
							}
							else
							{
								commission = null;
							}

							BaseParser.CheckAttribute(item, global::i.a(32501), typeof(double), context);
							double totalAmount = Convert.ToDouble(item[global::i.a(32501)]);
							BaseParser.CheckAttribute(item, global::i.a(19387), typeof(string), context);
							string details = Convert.ToString(item[global::i.a(19387)]);
							BaseParser.CheckAttribute(item, "Status", typeof(long), context);
							// The boxed value is a long, so it must be unboxed as long before
							// converting to the enum. Casting the object straight to int would
							// throw.
							Withdrawal.WithdrawalStatus status = (Withdrawal.WithdrawalStatus)(long)item["Status"];

							BaseParser.CheckAttribute(item, "Date", typeof(string), context);
							DateTime date;
							// Unlike the operation and bet parsers, a bad date does not abort the
							// page. DateTime.Parse uses the current culture, and a failure leaves
							// DateTime.MinValue.
							try
							{
								date = DateTime.Parse(Convert.ToString(item["Date"]));
							}
							catch
							{
								date = default(DateTime);
							}

							Withdrawal withdrawal = new Withdrawal(id, comment, amount, details, status, date, note)
							{
								TotalTax = totalTax,
								TotalAmount = totalAmount,
								CommissionSum = commission
							};
							// Dictionary.Add throws on a repeated id. The exception is rewrapped
							// with the item context, then caught by the outer handler, which fails
							// the whole parse.
							try
							{
								withdrawals.Add(id, withdrawal);
							}
							catch (Exception ex)
							{
								throw new Exception(string.Format(global::i.a(32491), context, ex.Message));
							}

							// A withdrawal is cancellable only when this optional flag equals 2
							// and the status is Pending. Flag 2 with Pending gives true, and flag
							// 2 with any other status gives false. When the flag is absent,
							// IsCancellable keeps the Withdrawal default.
							if (BaseParser.HasOptionalAttribute(item, global::i.a(29949), typeof(long), context))
							{
								withdrawal.IsCancellable = (long)item[global::i.a(29949)] == 2L && status == Withdrawal.WithdrawalStatus.Pending;
							}

							withdrawal.IsNavToCUPIS = false;
							// This must run after the cancellable check. When this optional string
							// attribute is present, it forces IsCancellable to false and sets
							// IsNavToCUPIS for Pending withdrawals instead.
							if (BaseParser.HasOptionalAttribute(item, global::i.a(30232), typeof(string), context))
							{
								withdrawal.IsCancellable = false;
								withdrawal.IsNavToCUPIS = status == Withdrawal.WithdrawalStatus.Pending;
							}

							if (BaseParser.HasOptionalAttribute(item, global::i.a(32465), typeof(long), context))
							{
								withdrawal.IsBonus = Convert.ToDouble(item[global::i.a(32465)]) > 0d;
							}

							// The context switches here so that errors in the nested tax list
							// report the tax context instead of the withdrawal id.
							context = global::i.a(32456);
							if (BaseParser.HasOptionalAttribute(item, global::i.a(32451), typeof(List<object>), context))
							{
								// Each tax entry needs both Balance and the same tax attribute
								// used for TotalTax. Entries are appended to the withdrawal's
								// Taxes list in reply order.
								foreach (Dictionary<string, object> tax in item[global::i.a(32451)] as List<object>)
								{
									BaseParser.CheckAttribute(tax, "Balance", typeof(double), context);
									BaseParser.CheckAttribute(tax, global::i.a(32517), typeof(double), context);
									withdrawal.Taxes.Add(new TaxInfo
									{
										Sum = Convert.ToDouble(tax["Balance"]),
										TaxSum = Convert.ToDouble(tax[global::i.a(32517)])
									});
								}
							}
						}
					}

					if (BaseParser.HasOptionalAttribute(args.Reply, "Time", typeof(long), "ParseMetadata"))
					{
						time = (long)args.Reply["Time"];
					}
				}
				catch (Exception ex)
				{
					// Every exception from the loop ends up here, including those rethrown with
					// context. The message is logged and becomes the text of the Parse CallError
					// that replaces args.Error, and the partly filled dictionary is dropped.
					Logging.Error(ex.Message);
					withdrawals = null;
					args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null, null);
				}
			});

			// Paging values are copied only when parsing succeeded, so a failed result reports
			// zero pages and zero items.
			ManagerResults.GetWithdrawalsCompletedEventArgs result = new ManagerResults.GetWithdrawalsCompletedEventArgs(withdrawals, time, args.Error);
			if (args.Error == null)
			{
				result.PagesCount = pagesCount;
				result.TotalItemsCount = totalItemsCount;
			}
			return result;
		}

		/// <summary>
		/// Works the same way as ParseWithdrawals, but every item field except OperationType is
		/// required. A bad date fails the whole page instead of falling back to a default.
		/// </summary>
		private async Task<ManagerResults.GetOperationsCompletedEventArgs> ParseOperations(ApiCallCompletedEventArgs args)
		{
			long totalItemsCount = 0L;
			long pagesCount = 0L;
			long time = 0L;
			Dictionary<long, Operation> operations = null;

			await Task.Factory.StartNew(() =>
			{
				if (args.Error != null)
				{
					return;
				}

				CultureInfo invariantCulture = CultureInfo.InvariantCulture;
				// ParseExact with InvariantCulture requires a four-digit year, a 24-hour clock and
				// seconds, with no fraction or time zone. Anything else throws.
				string text = "yyyy-MM-ddTHH:mm:ss";
				string context = null;
				try
				{
					ReadPaging(args.Reply, out totalItemsCount, out pagesCount);
					context = "ParseMetadata";
					operations = new Dictionary<long, Operation>();
					if (BaseParser.HasOptionalAttribute(args.Reply, "Operations", typeof(List<object>), context))
					{
						foreach (object obj in args.Reply["Operations"] as List<object>)
						{
							context = global::i.a(32447);
							// Items stay typed as object. Each read casts with as Dictionary, and
							// CheckAttribute runs before each cast.
							BaseParser.CheckAttribute(obj, "Id", typeof(long), context);
							long id = (long)(obj as Dictionary<string, object>)["Id"];

							BaseParser.CheckAttribute(obj, "OperationType", typeof(long), context);
							Operation.OperationTypeEnum type;
							// If unboxing fails, the type falls back to Unknown. A long outside
							// the enum's named values is cast as is and does not throw.
							try
							{
								type = (Operation.OperationTypeEnum)(long)(obj as Dictionary<string, object>)["OperationType"];
							}
							catch (Exception)
							{
								type = Operation.OperationTypeEnum.Unknown;
							}

							BaseParser.CheckAttribute(obj, "Name", typeof(string), context);
							string symbol = Convert.ToString((obj as Dictionary<string, object>)["Name"]);
							// From here on the context carries the item id for error messages.
							context = string.Format(global::i.a(32419), id);

							BaseParser.CheckAttribute(obj, "Balance", typeof(double), context);
							// Balance is type-checked as double but converted to decimal, so
							// Operation holds its sum as decimal, unlike Withdrawal.
							decimal sum = Convert.ToDecimal((obj as Dictionary<string, object>)["Balance"]);

							BaseParser.CheckAttribute(obj, "Comment", typeof(string), context);
							string comment = Convert.ToString((obj as Dictionary<string, object>)["Comment"]);

							BaseParser.CheckAttribute(obj, "Status", typeof(long), context);
							long status = (long)(obj as Dictionary<string, object>)["Status"];

							BaseParser.CheckAttribute(obj, "Date", typeof(string), context);
							DateTime date;
							try
							{
								date = DateTime.ParseExact(Convert.ToString((obj as Dictionary<string, object>)["Date"]), text, invariantCulture);
							}
							catch (Exception ex)
							{
								throw new Exception(string.Format("{0} - Couldn't cast operation's date: '{1}'", context, ex.Message));
							}

							Operation operation = new Operation(id, type, sum, symbol, comment, status, date);
							try
							{
								operations.Add(id, operation);
							}
							catch (Exception ex)
							{
								throw new Exception(string.Format(global::i.a(32491), context, ex.Message));
							}
						}
					}

					if (BaseParser.HasOptionalAttribute(args.Reply, "Time", typeof(long), "ParseMetadata"))
					{
						time = (long)args.Reply["Time"];
					}
				}
				catch (Exception ex4)
				{
					Logging.Error(ex4.Message);
					operations = null;
					args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex4.Message, null, null);
				}
			});

			ManagerResults.GetOperationsCompletedEventArgs result = new ManagerResults.GetOperationsCompletedEventArgs(operations, time, args.Error);
			if (args.Error == null)
			{
				result.PagesCount = pagesCount;
				result.TotalItemsCount = totalItemsCount;
			}
			return result;
		}

		/// <summary>
		/// Turns a dictionary of raw bets into CommonBet objects keyed by their own id. There is no
		/// catch here, so any failure propagates to the calling parser, which turns it into a Parse
		/// error. Once every bet is read, the dictionary is rebuilt newest first.
		/// </summary>
		private async Task<Dictionary<long, CommonBet>> ParseBets(Dictionary<string, object> source)
		{
			Dictionary<long, CommonBet> bets = new Dictionary<long, CommonBet>();

			await Task.Factory.StartNew(() =>
			{
				CultureInfo culture = CultureInfo.InvariantCulture;
				string dateFormat = "yyyy-MM-ddTHH:mm:ss";
				// Declared outside the loops but reassigned with a fresh EventItem for each event,
				// so events already added are not changed.
				CommonBet.EventItem eventItem = null;

				// Only the values are used. The outer keys of source are ignored, and the id comes
				// from inside each bet.
				foreach (object bet in source.Values)
				{
					Dictionary<string, object> values = bet as Dictionary<string, object>;
					string context = global::i.a(32378);
					BaseParser.CheckAttribute(bet, global::i.a(32374), typeof(long), context);
					long id = (long)values[global::i.a(32374)];
					context = string.Format(global::i.a(32364), id);

					CommonBet commonBet = new CommonBet(id);
					try
					{
						// The bet is added before its fields are filled. A duplicate id throws
						// here, before any further parsing of that bet.
						bets.Add(commonBet.Id, commonBet);
					}
					catch (Exception ex)
					{
						throw new Exception(string.Format(global::i.a(32491), context, ex.Message));
					}

					if (BaseParser.HasOptionalAttribute(bet, global::i.a(32356), typeof(string), context))
					{
						commonBet.Name = Convert.ToString(values[global::i.a(32356)]);
					}
					if (BaseParser.HasOptionalAttribute(bet, global::i.a(32344), typeof(long), context))
					{
						// The flag is true only when the optional value equals 3. When the value
						// is absent, the default stays.
						commonBet.IsVipCanceled = (long)values[global::i.a(32344)] == 3L;
					}

					BaseParser.CheckAttribute(bet, "Status", typeof(long), context);
					commonBet.Status = (CommonBet.BetStatus)(long)values["Status"];
					BaseParser.CheckAttribute(bet, global::i.a(30141), typeof(long), context);
					commonBet.Order = (long)values[global::i.a(30141)];
					BaseParser.CheckAttribute(bet, global::i.a(32337), typeof(double), context);
					commonBet.Sum = Convert.ToDouble(values[global::i.a(32337)]);

					if (BaseParser.HasOptionalAttribute(bet, global::i.a(30036), typeof(double), context))
					{
						commonBet.Bonus = Convert.ToDouble(values[global::i.a(30036)]);
					}
					if (BaseParser.HasOptionalAttribute(bet, global::i.a(32335), typeof(string), context))
					{
						commonBet.Comment = Convert.ToString(values[global::i.a(32335)]);
					}
					if (BaseParser.HasOptionalAttribute(bet, global::i.a(32327), typeof(double), context))
					{
						commonBet.BonusPercent = Convert.ToDouble(values[global::i.a(32327)]);
						// A zero percent becomes null, the same rule as the withdrawal commission.
						if (commonBet.BonusPercent == 0d)
						{
							commonBet.BonusPercent = null;
						}
					}

					BaseParser.CheckAttribute(bet, global::i.a(18838), typeof(double), context);
					commonBet.Coefficient = Convert.ToDouble(values[global::i.a(18838)]);
					BaseParser.CheckAttribute(bet, global::i.a(32313), typeof(long), context);
					commonBet.Number = (long)values[global::i.a(32313)];

					BaseParser.CheckAttribute(bet, global::i.a(32308), typeof(string), context);
					try
					{
						commonBet.Date = DateTime.ParseExact(Convert.ToString(values[global::i.a(32308)]), dateFormat, culture);
					}
					catch (Exception ex)
					{
						throw new Exception(string.Format(global::i.a(32306), context, ex.Message));
					}

					BaseParser.CheckAttribute(bet, global::i.a(29949), typeof(long), context);
					try
					{
						commonBet.BetType = (CommonBet.BetTypes)(long)values[global::i.a(29949)];
					}
					catch (Exception ex)
					{
						throw new Exception(string.Format(global::i.a(32269), context, ex.Message));
					}

					BaseParser.CheckAttribute(bet, global::i.a(32175), typeof(double), context);
					commonBet.PotentialWin = Convert.ToDouble(values[global::i.a(32175)]);
					if (BaseParser.HasOptionalAttribute(bet, global::i.a(31214), typeof(double), context))
					{
						commonBet.BonusWin = Convert.ToDouble(values[global::i.a(31214)]);
					}
					if (BaseParser.HasOptionalAttribute(bet, global::i.a(31200), typeof(double), context))
					{
						commonBet.IsBonus = Convert.ToDouble(values[global::i.a(31200)]) > 0d;
					}

					BaseParser.CheckAttribute(bet, global::i.a(18994), typeof(string), context);
					// IsLive comes from comparing this required string with a fixed value, and any
					// string other than that value gives true.
					commonBet.IsLive = Convert.ToString(values[global::i.a(18994)]) != global::i.a(24431);

					BaseParser.CheckAttribute(bet, global::i.a(28959), typeof(Dictionary<string, object>), context);
					// Every bet must carry a nested dictionary of events, and only its values are
					// parsed. Each event's context is the bet context followed by the event id.
					foreach (KeyValuePair<string, object> pair in values[global::i.a(28959)] as Dictionary<string, object>)
					{
						Dictionary<string, object> eventValues = pair.Value as Dictionary<string, object>;
						string eventContext = string.Concat(context, global::i.a(31188));
						BaseParser.CheckAttribute(pair.Value, global::i.a(28935), typeof(long), eventContext);
						eventItem = new CommonBet.EventItem((long)eventValues[global::i.a(28935)]);
						eventContext = string.Concat(context, string.Format(global::i.a(31176), eventItem.Id));

						BaseParser.CheckAttribute(pair.Value, global::i.a(31181), typeof(string), eventContext);
						eventItem.Symbol = Convert.ToString(eventValues[global::i.a(31181)]);
						BaseParser.CheckAttribute(pair.Value, global::i.a(18838), typeof(double), eventContext);
						eventItem.Coefficient = Convert.ToDouble(eventValues[global::i.a(18838)]);

						BaseParser.CheckAttribute(pair.Value, "Status", typeof(long), eventContext);
						try
						{
							eventItem.Status = (CommonBet.BetStatus)(long)eventValues["Status"];
						}
						catch (Exception)
						{
							throw new Exception(global::i.a(31165));
						}

						BaseParser.CheckAttribute(pair.Value, global::i.a(29093), typeof(string), eventContext);
						eventItem.ChampionshipName = Convert.ToString(eventValues[global::i.a(29093)]);
						BaseParser.CheckAttribute(pair.Value, global::i.a(32212), typeof(string), eventContext);
						eventItem.Name = Convert.ToString(eventValues[global::i.a(32212)]);

						BaseParser.CheckAttribute(pair.Value, global::i.a(31140), typeof(string), eventContext);
						try
						{
							eventItem.Date = DateTime.ParseExact(Convert.ToString(eventValues[global::i.a(31140)]), dateFormat, culture);
						}
						catch (Exception)
						{
							throw new Exception(global::i.a(31138));
						}

						// These two results are read with ContainsKey and no type check, so a
						// value of any type is converted to a string.
						if (eventValues.ContainsKey(global::i.a(28842)))
						{
							eventItem.Result = Convert.ToString(eventValues[global::i.a(28842)]);
						}
						if (eventValues.ContainsKey(global::i.a(31110)))
						{
							eventItem.IntermediateResult = Convert.ToString(eventValues[global::i.a(31110)]);
						}
						// Two optional attributes can set the event's live flag. When both are
						// present, the long one, checked second, wins, and any nonzero value means
						// live.
						if (BaseParser.HasOptionalAttribute(pair.Value, global::i.a(18994), typeof(string), eventContext))
						{
							eventItem.IsLive = Convert.ToString(eventValues[global::i.a(18994)]) != global::i.a(24431);
						}
						if (BaseParser.HasOptionalAttribute(pair.Value, global::i.a(31096), typeof(long), eventContext))
						{
							eventItem.IsLive = Convert.ToInt32(eventValues[global::i.a(31096)]) != 0;
						}

						BaseParser.CheckAttribute(pair.Value, global::i.a(30141), typeof(long), eventContext);
						eventItem.Order = (long)eventValues[global::i.a(30141)];
						commonBet.Events.Add(eventItem);
					}

					// Events are sorted by Order, then Date, then Name, and the sorted copy
					// replaces the list.
					commonBet.Events = commonBet.Events
						.OrderBy(item => item.Order)
						.ThenBy(item => item.Date)
						.ThenBy(item => item.Name)
						.ToList();
				}

				// The dictionary is rebuilt with the same ids as keys, inserted in descending date
				// order. Repeated ids were already rejected by Add above.
				bets = bets.Values
					.OrderByDescending(item => item.Date)
					.ToDictionary(item => item.Id);
			});

			return bets;
		}

		/// <summary>
		/// Both outputs default to 0 and are set only when the reply carries them as long values.
		/// </summary>
		private void ReadPaging(Dictionary<string, object> reply, out long totalItemsCount, out long pagesCount)
		{
			totalItemsCount = 0L;
			pagesCount = 0L;
			if (BaseParser.HasOptionalAttribute(reply, "TotalItemsCount", typeof(long), "ParseMetadata"))
			{
				totalItemsCount = (long)reply["TotalItemsCount"];
			}
			if (BaseParser.HasOptionalAttribute(reply, "PagesCount", typeof(long), "ParseMetadata"))
			{
				pagesCount = (long)reply["PagesCount"];
			}
		}

		/// <summary>
		/// Reads two optional bet groups and marks bets from the first group as VIP. When the
		/// second group is present, the two groups are merged and rekeyed by position. Here the
		/// catch does not reset bets, so the result holds whatever was assigned before the
		/// exception.
		/// </summary>
		private async Task<ManagerResults.GetCurrentBetsCompletedEventArgs> ParseCurrentBets(ApiCallCompletedEventArgs args)
		{
			Dictionary<long, CommonBet> bets = new Dictionary<long, CommonBet>();
			long totalItemsCount = 0L;
			long pagesCount = 0L;
			long time = 0L;

			// StartNew with an async lambda returns Task<Task>. The first await yields the inner
			// task, and the second waits for the async body, including its ParseBets calls, to
			// finish. With a single await, the result below could be built before parsing
			// completes.
			await await Task.Factory.StartNew<Task>(async () =>
			{
				if (args.Error != null)
				{
					return;
				}

				try
				{
					if (BaseParser.HasOptionalAttribute(args.Reply, global::i.a(31095), typeof(Dictionary<string, object>), "ParseMetadata"))
					{
						bets = await ParseBets(args.Reply[global::i.a(31095)] as Dictionary<string, object>);
						foreach (KeyValuePair<long, CommonBet> pair in bets)
						{
							// Only the first group is marked VIP. This runs before the merge, so
							// the flag stays on those objects.
							pair.Value.IsVip = true;
						}
					}

					if (BaseParser.HasOptionalAttribute(args.Reply, global::i.a(29294), typeof(Dictionary<string, object>), "ParseMetadata"))
					{
						Dictionary<long, CommonBet> ordinaryBets = await ParseBets(args.Reply[global::i.a(29294)] as Dictionary<string, object>);
						List<CommonBet> allBets = bets.Values.ToList();
						allBets = allBets.Concat(ordinaryBets.Values.ToList()).ToList();
						// After the merge, keys are no longer bet ids. Each bet is keyed by the
						// index IndexOf returns in the combined list, with VIP bets first, so two
						// VIP and three ordinary bets get keys 0 to 4. Without the second group,
						// keys stay the ids from ParseBets.
						bets = allBets.ToDictionary(bet => (long)allBets.IndexOf(bet), bet => bet);
					}

					// Paging is read after both bet groups, so a failure in either group leaves
					// paging at 0.
					ReadPaging(args.Reply, out totalItemsCount, out pagesCount);
					if (BaseParser.HasOptionalAttribute(args.Reply, "Time", typeof(long), "ParseMetadata"))
					{
						time = (long)args.Reply["Time"];
					}
				}
				catch (Exception ex)
				{
					Logging.Error(ex.Message);
					args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null, null);
				}
			});

			ManagerResults.GetCurrentBetsCompletedEventArgs result = new ManagerResults.GetCurrentBetsCompletedEventArgs(bets, time, args.Error);
			if (args.Error == null)
			{
				result.PagesCount = pagesCount;
				result.TotalItemsCount = totalItemsCount;
			}
			return result;
		}

		/// <summary>
		/// Parses settled bets along with a table that maps each parsed date to a count. A
		/// duplicate date makes Add throw. That error is rewrapped with the table context and then
		/// turns the whole result into a Parse error, with both bets and dates null.
		/// </summary>
		private async Task<ManagerResults.GetCalcualtedBetsCompletedEventArgs> ParseCalculatedBets(ApiCallCompletedEventArgs args)
		{
			Dictionary<long, CommonBet> bets = new Dictionary<long, CommonBet>();
			Dictionary<DateTime, long> dates = new Dictionary<DateTime, long>();
			string dateFormat = global::i.a(24025);
			CultureInfo culture = CultureInfo.InvariantCulture;
			long totalItemsCount = 0L;
			long pagesCount = 0L;
			long time = 0L;

			await await Task.Factory.StartNew<Task>(async () =>
			{
				if (args.Error != null)
				{
					return;
				}

				try
				{
					ReadPaging(args.Reply, out totalItemsCount, out pagesCount);
					if (BaseParser.HasOptionalAttribute(args.Reply, global::i.a(29294), typeof(Dictionary<string, object>), "ParseMetadata"))
					{
						bets = await ParseBets(args.Reply[global::i.a(29294)] as Dictionary<string, object>);
					}

					if (BaseParser.HasOptionalAttribute(args.Reply, global::i.a(31086), typeof(List<object>), "ParseMetadata"))
					{
						string context = global::i.a(31073);
						try
						{
							foreach (Dictionary<string, object> item in args.Reply[global::i.a(31086)] as List<object>)
							{
								BaseParser.CheckAttribute(item, global::i.a(32618), typeof(string), context);
								BaseParser.CheckAttribute(item, global::i.a(31063), typeof(string), context);
								// The count is type-checked as a string and parsed with
								// long.Parse, so a non-numeric count throws and fails the parse.
								long count = long.Parse(item[global::i.a(31063)].ToString());
								dates.Add(DateTime.ParseExact(Convert.ToString(item[global::i.a(32618)]), dateFormat, culture), count);
							}
						}
						catch (Exception ex)
						{
							throw new Exception(string.Format(global::i.a(31052), context, ex.Message));
						}
					}

					if (BaseParser.HasOptionalAttribute(args.Reply, "Time", typeof(long), "ParseMetadata"))
					{
						time = (long)args.Reply["Time"];
					}
				}
				catch (Exception ex)
				{
					Logging.Error(ex.Message);
					bets = null;
					dates = null;
					args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null, null);
				}
			});

			ManagerResults.GetCalcualtedBetsCompletedEventArgs result = new ManagerResults.GetCalcualtedBetsCompletedEventArgs(bets, dates, time, args.Error);
			if (args.Error == null)
			{
				result.PagesCount = pagesCount;
				result.TotalItemsCount = totalItemsCount;
			}
			return result;
		}

		private ManagerResults.CancelWithdrawRequestCompletedEventArgs ParseCancelWithdrawRequest(ApiCallCompletedEventArgs args)
		{
			// This is true exactly when the call reported no error. The reply body is not read, so
			// the nullable is never null here.
			bool? success = args.Error == null;
			return new ManagerResults.CancelWithdrawRequestCompletedEventArgs(success, args.Error);
		}

		/// <summary>
		/// Reads one required string attribute as the URL. When it is missing, url stays null and a
		/// Parse error is set.
		/// </summary>
		private ManagerResults.GetUrlForCupisCompletedEventArgs ParseUrlForCupis(ApiCallCompletedEventArgs args)
		{
			string url = null;
			if (args.Error == null)
			{
				try
				{
					BaseParser.CheckAttribute(args.Reply, global::i.a(17218), typeof(string), "ParseMetadata");
					url = Convert.ToString(args.Reply[global::i.a(17218)]);
				}
				catch (Exception ex)
				{
					Logging.Error(ex.Message);
					args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, ex.Message, null, null);
				}
			}
			return new ManagerResults.GetUrlForCupisCompletedEventArgs(url, args.Error);
		}

		/// <summary>
		/// Awaits the server call and then the parser. An error the source reports in args.Error is
		/// carried into the result. The other parameters are passed through unchanged.
		/// </summary>
		public static async Task<ManagerResults.GetWithdrawalsCompletedEventArgs> GetWithdrawals(CancellationToken token, long iPage, long iPerPage, long md, string sLangIso3, string sAccessToken)
		{
			ApiCallCompletedEventArgs reply = await _me._source.GetWithdrawals(token, iPage, iPerPage, md, sLangIso3, sAccessToken);
			return await _me.ParseWithdrawals(reply);
		}

		public static async Task<ManagerResults.GetOperationsCompletedEventArgs> GetOperations(CancellationToken token, long iPage, long iPerPage, long md, string sLangIso3, string sAccessToken)
		{
			ApiCallCompletedEventArgs reply = await _me._source.GetOperations(token, iPage, iPerPage, md, sLangIso3, sAccessToken);
			return await _me.ParseOperations(reply);
		}

		public static async Task<ManagerResults.GetCurrentBetsCompletedEventArgs> GetCurrentBets(CancellationToken token, long iPage, long iPerPage, long md, string sLangIso3, string sAccessToken)
		{
			ApiCallCompletedEventArgs reply = await _me._source.GetCurrentBets(token, iPage, iPerPage, md, sLangIso3, sAccessToken);
			return await _me.ParseCurrentBets(reply);
		}

		/// <summary>
		/// Passes the optional date and TimeStamp on to the source's GetCalculatedBets where the
		/// other calls take md.
		/// </summary>
		public static async Task<ManagerResults.GetCalcualtedBetsCompletedEventArgs> GetCalcualtedBets(CancellationToken token, long iPage, long iPerPage, DateTime? date, long TimeStamp, string sLangIso3, string sAccessToken)
		{
			ApiCallCompletedEventArgs reply = await _me._source.GetCalculatedBets(token, iPage, iPerPage, date, TimeStamp, sLangIso3, sAccessToken);
			return await _me.ParseCalculatedBets(reply);
		}

		/// <summary>
		/// This method and GetUrlForCupis call their parsers synchronously, since those parsers
		/// only read args directly.
		/// </summary>
		public static async Task<ManagerResults.CancelWithdrawRequestCompletedEventArgs> CancelWithdrawRequest(CancellationToken token, long id, string sLangIso3, string sAccessToken)
		{
			ApiCallCompletedEventArgs reply = await _me._source.CancelWithdrawRequest(token, id, sLangIso3, sAccessToken);
			return _me.ParseCancelWithdrawRequest(reply);
		}

		internal static async Task<ManagerResults.GetUrlForCupisCompletedEventArgs> GetUrlForCupis(CancellationToken token, long id, string sLangIso3, string sAccessToken)
		{
			ApiCallCompletedEventArgs reply = await _me._source.GetUrlForCupis(token, id, sLangIso3, sAccessToken);
			return _me.ParseUrlForCupis(reply);
		}
	}
}
