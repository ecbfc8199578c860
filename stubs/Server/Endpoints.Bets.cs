// Part of the backend stand-in: the line, live, scores, statistics and toto endpoints, computed from the
// "sports", "templates", "visualGroups", "scores", "statistics" and "toto" keys of the data file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Core.DAL;
using Core.DL;
using Newtonsoft.Json.Linq;

namespace Server
{
	public sealed partial class BackendServer
	{
		/// <summary>
		/// The block of an event's coefficient group that the templates read ("b1.p1" is outcome p1 of it).
		/// </summary>
		private const string GroupBlock = "b1";

		private const string TotoDateFormat = "dd.MM.yyyy HH:mm:ss";

		/// <summary>
		/// The modify date each detailed live request (path and parameters) was last answered with, and
		/// the requests just told to take a snapshot.
		/// </summary>
		private readonly Dictionary<string, long> _liveAnswered = new Dictionary<string, long>();
		private readonly HashSet<string> _liveSnapshotAsked = new HashSet<string>();

		partial void RegisterBetsRoutes()
		{
			Route(BaseSource.API_METHOD_OFFLINE_SPORT_TYPES, request => Ok(SportList(false)));
			Route(BaseSource.API_METHOD_LIVE_SPORT_TYPES, request => Ok(SportList(true)));
			Route(BaseSource.API_METHOD_OFFLINE_CHAMPIONSHIPS, request => Ok(Championships(Ids(request["sportIds"]))));
			Route(BaseSource.API_METHOD_OFFLINE_EVENTS_DETAILED, OfflineEvents);
			Route(BaseSource.API_METHOD_OFFLINE_EXTRAS, request => Ok(EventsTree((s, c, e) => !Live(e) && Ids(request["eventIds"]).Contains((long)e["id"]), true)));
			Route(BaseSource.API_METHOD_LIVE_EVENTS, LiveEvents);
			Route(BaseSource.API_METHOD_LIVE_EVENTS_DETAILED, LiveEventsDetailed);
			Route(BaseSource.API_METHOD_LIVE_FUTURE_EVENTS_LIST, FutureLiveEvents);
			Route(BaseSource.BASE_URL + BetsManager.HELPDESK_URI, request => Ok(Templates()));
			Route(BaseSource.API_METHOD_GET_SCORES, Scores);
			Route(BaseSource.API_METHOD_GET_EVENT_STATS, EventStatistics);
			Route(BaseSource.API_METHOD_TOTOS_CURRENT_LIST, request => Ok(Toto(Totos(true).FirstOrDefault(), null)));
			Route(BaseSource.API_METHOD_TOTOS_ARCHIVE_LIST, request => Ok(Toto(Totos(false).ElementAtOrDefault((int)Math.Max(request.Long("page") - 1, 0)), null)));
			Route(BaseSource.API_METHOD_TOTO_BETS_LIST, request => Ok(Toto(TotoOf(request), Login(request))));
			Route(BaseSource.API_METHOD_TOTO_CHECKOUT, TotoCheckout);
			Route(BaseSource.API_METHOD_TOTO_BETS, TotoBets);
			Route(BaseSource.API_METHOD_TOTO_WIN_BETS, TotoWinBets);
		}

		#region Line and live

		private static long[] Ids(string value)
		{
			return string.IsNullOrEmpty(value) ? new long[0] : value.Split(BetsSource.IDS_DELIMITER).Select(long.Parse).ToArray();
		}

		private static bool Live(JToken sportEvent)
		{
			return (bool?)sportEvent["live"] ?? false;
		}

		private IEnumerable<(JObject Sport, JObject Championship, JObject Event)> Events()
		{
			return from sport in State.Data["sports"].Cast<JObject>()
				   from championship in sport["championships"].Cast<JObject>()
				   from sportEvent in championship["events"].Cast<JObject>()
				   select (sport, championship, sportEvent);
		}

		/// <summary>
		/// The sport list: each sport with its count of line (or live) events and its closest start.
		/// </summary>
		private object SportList(bool live)
		{
			var list = Events().Where(e => Live(e.Event) == live).GroupBy(e => e.Sport).Select(g => new Dictionary<string, object>
			{
				{ Params.I, (long)g.Key["id"] },
				{ Params.N, (string)g.Key["name"] },
				{ Params.EC, (long)g.Count() },
				{ Params.CE, Start(g.Min(e => (long)e.Event["start"])).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }
			});
			return new Dictionary<string, object> { { Params.S, list.ToList() } };
		}

		/// <summary>
		/// The period keys of the championships' counts, with their hours from now.
		/// </summary>
		private static readonly Dictionary<string, int> Periods = new Dictionary<string, int>
		{
			{ "PERIOD_1H", 1 }, { "PERIOD_2H", 2 }, { "PERIOD_4H", 4 }, { "PERIOD_6H", 6 }, { "PERIOD_12H", 12 }, { "PERIOD_24H", 24 }, { "PERIOD_48H", 48 }
		};

		/// <summary>
		/// The championships of the given sports that have line events, with their counts (all, and by period).
		/// </summary>
		private object Championships(long[] sportIds)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			var sports = new Dictionary<string, object>();
			foreach (var sport in Events().Where(e => !Live(e.Event) && sportIds.Contains((long)e.Sport["id"])).GroupBy(e => e.Sport))
			{
				var championships = sport.GroupBy(e => e.Championship).ToDictionary(c => (string)c.Key["id"], c => (object)new Dictionary<string, object>
				{
					{ "Id", (long)c.Key["id"] },
					{ "Name", (string)c.Key["name"] },
					{ "EventsCount", (long)c.Count() },
					{ "ClosestEvent", Start(c.Min(e => (long)e.Event["start"])).ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) },
					{ "EventCountByPeriodType", Periods.ToDictionary(p => p.Key, p => (object)c.LongCount(e => (long)e.Event["start"] < now + p.Value * 3600L)) }
				});
				sports[(string)sport.Key["id"]] = new Dictionary<string, object>
				{
					{ "Id", (long)sport.Key["id"] }, { "Title", (string)sport.Key["name"] }, { "EventsCount", (long)sport.Count() }, { "Championships", championships }
				};
			}
			return new Dictionary<string, object> { { "Sports", sports } };
		}

		/// <summary>
		/// Line events by championship, by sport, by event (with extras, champOnly=0) or by championship
		/// (champOnly=1), or all of them.
		/// </summary>
		private object OfflineEvents(ApiRequest request)
		{
			long[] ids = Ids(request["ids"]);
			long[] championships = request["champOnly"] == "1" ? ids : Ids(request["championshipsIds"]);
			long[] sports = Ids(request["sportIds"]);
			bool byEvent = request["champOnly"] == "0";
			bool withExtras = request["withExtras"] == "1" || request["champOnly"] != null;
			return Ok(EventsTree((s, c, e) => !Live(e)
				&& (championships.Length == 0 || championships.Contains((long)c["id"]))
				&& (sports.Length == 0 || sports.Contains((long)s["id"]))
				&& (!byEvent || ids.Contains((long)e["id"])), withExtras));
		}

		/// <summary>
		/// Live events: of the given sports, of the given events, or all.
		/// </summary>
		private object LiveEvents(ApiRequest request)
		{
			long[] sports = Ids(request["sportIds"]);
			long[] ids = Ids(request["eventIds"]);
			return Ok(EventsTree((s, c, e) => Live(e)
				&& (sports.Length == 0 || sports.Contains((long)s["id"]))
				&& (ids.Length == 0 || ids.Contains((long)e["id"])), false));
		}

		/// <summary>
		/// Live events with their extras. The modify date the client sends back for a delta is a hidden
		/// fragment of the URL, which this server can't read, and it keeps no log of changes: so when the
		/// data changed since it last answered the same request it asks for a snapshot (API error 17),
		/// and answers the request that follows with the whole data.
		/// </summary>
		private object LiveEventsDetailed(ApiRequest request)
		{
			string key = string.Join("&", request.Parameters.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));
			lock (State.Lock)
			{
				if (_liveAnswered.TryGetValue(key, out long answered) && answered != State.ModifyDate && _liveSnapshotAsked.Add(key))
				{
					throw new ApiException(17, "a snapshot is needed");
				}
				_liveSnapshotAsked.Remove(key);
				_liveAnswered[key] = State.ModifyDate;
			}
			long[] ids = Ids(request["ids"]);
			return Ok(EventsTree((s, c, e) => Live(e) && (ids.Length == 0 || ids.Contains((long)e["id"])), true));
		}

		/// <summary>
		/// The live calendar: line events that are to be shown live, from the date on (mode=1) or on it.
		/// </summary>
		private object FutureLiveEvents(ApiRequest request)
		{
			DateTime date = DateTime.ParseExact(request["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
			bool after = request["mode"] == "1";
			var tree = EventsTree((s, c, e) => !Live(e) && ((bool?)e["liveLater"] ?? false)
				&& (after ? Start((long)e["start"]).Date >= date : Start((long)e["start"]).Date == date), false);
			// Each event of the calendar is still a line event (not live yet), so it is marked as one.
			foreach (Dictionary<string, object> sport in ((Dictionary<string, object>)tree["Sports"]).Values)
			{
				foreach (Dictionary<string, object> championship in ((Dictionary<string, object>)sport["Championships"]).Values)
				{
					foreach (Dictionary<string, object> sportEvent in ((Dictionary<string, object>)championship["Events"]).Values)
					{
						sportEvent["IsExistsInOfflineEvents"] = 1L;
					}
				}
			}
			return Ok(tree);
		}

		private static DateTime Start(long unixTime)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;
		}

		/// <summary>
		/// The events tree: sports, championships and the events the filter takes, with their main
		/// coefficient groups (and extras), the modify date and the template time.
		/// </summary>
		private Dictionary<string, object> EventsTree(Func<JObject, JObject, JObject, bool> filter, bool withExtras)
		{
			var sports = new Dictionary<string, object>();
			lock (State.Lock)
			{
				foreach (var sport in Events().Where(e => filter(e.Sport, e.Championship, e.Event)).GroupBy(e => e.Sport))
				{
					var championships = sport.GroupBy(e => e.Championship).ToDictionary(c => (string)c.Key["id"], c => (object)new Dictionary<string, object>
					{
						{ "champId", (long)c.Key["id"] },
						{ "champName", (string)c.Key["name"] },
						{ "Events", c.ToDictionary(e => (string)e.Event["id"], e => (object)EventOf(e.Event, withExtras)) }
					});
					sports[(string)sport.Key["id"]] = new Dictionary<string, object>
					{
						{ "SportId", (long)sport.Key["id"] }, { "SportName", (string)sport.Key["name"] }, { "Championships", championships }
					};
				}
				return new Dictionary<string, object> { { "Sports", sports }, { "md", State.ModifyDate }, { "ntime", TemplatesTime } };
			}
		}

		private static Dictionary<string, object> EventOf(JObject sportEvent, bool withExtras)
		{
			long id = (long)sportEvent["id"];
			long start = (long)sportEvent["start"];
			var result = new Dictionary<string, object>
			{
				{ "EventId", id },
				{ "Name1", (string)sportEvent["team1"] },
				{ "Name2", (string)sportEvent["team2"] },
				{ "ConfirmCode", (long)sportEvent["number"] },
				{ "GmtDatetime", start },
				{ "StartTime", Start(start).ToString("yyyyMMdd HH:mm", CultureInfo.InvariantCulture) },
				{ "ExtrasCount", (long)sportEvent["extras"].Count() },
				{ "Groups", Groups(id, sportEvent["groups"]) }
			};
			if (sportEvent["statLink"] != null)
			{
				result["LineEvent"] = (string)sportEvent["statLink"];
			}
			if (sportEvent["status"] != null)
			{
				result["Status"] = (long)sportEvent["status"];
			}
			if (withExtras)
			{
				result["Extras"] = Groups(id, sportEvent["extras"]);
			}
			return result;
		}

		/// <summary>
		/// Coefficient groups by id: name, order and, under the group's template, the block of its
		/// outcomes ({"v": value, "id": id}).
		/// </summary>
		private static Dictionary<string, object> Groups(long eventId, JToken groups)
		{
			return groups.ToDictionary(g => (string)g["id"], g =>
			{
				var block = new Dictionary<string, object> { { "gidt", (long)g["id"] }, { "idt", eventId } };
				foreach (JProperty outcome in g["outcomes"])
				{
					block[outcome.Name] = new Dictionary<string, object> { { "v", (double)outcome.Value["value"] }, { "id", (long)outcome.Value["id"] } };
				}
				return (object)new Dictionary<string, object>
				{
					{ global::i.a(19387), (string)g["name"] },
					{ global::i.a(30141), (long)g["order"] },
					{ global::i.a(18789), new Dictionary<string, object> { { (string)g["template"], new Dictionary<string, object> { { GroupBlock, block } } } } }
				};
			});
		}

		/// <summary>
		/// The time of the templates: the start of the server, so a new run makes clients reload them.
		/// </summary>
		private long TemplatesTime
		{
			get { return _templatesTime ?? (long)(_templatesTime = State.ModifyDate); }
		}

		private long? _templatesTime;

		private object Templates()
		{
			var templates = State.Data["templates"].ToDictionary(t => (string)t["id"], t => (object)new Dictionary<string, object>
			{
				{ "items", t["items"] }, { "groups", t["groups"] }, { "sports", t["sports"] ?? new JObject() }
			});
			// The visual groups: the bet types the coefficients filter offers; each template names, by
			// sport (0 for any), those its coefficient groups fall under.
			var visualGroups = (State.Data["visualGroups"] as JObject ?? new JObject()).Properties().ToDictionary(g => g.Name, g => (object)new Dictionary<string, object>
			{
				{ "VisualGroupName", (string)g.Value["name"] }, { "NumberOfRow", (long)g.Value["row"] }
			});
			return new Dictionary<string, object> { { "ntime", TemplatesTime }, { "templates", templates }, { "VisualGroups", visualGroups } };
		}

		#endregion

		#region Scores and statistics

		/// <summary>
		/// The finished and running events of a date, in the keys of the scores parser. A date with no entry of its
		/// own is looked up by its distance in days from today ("0", "1"), whose begin times count from its midnight.
		/// </summary>
		private object Scores(ApiRequest request)
		{
			var sports = new Dictionary<string, object>();
			JToken day = State.Data["scores"][request["date"] ?? ""];
			long midnight = 0;
			if (day == null && DateTime.TryParseExact(request["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
			{
				day = State.Data["scores"][(date - DateTime.Today).Days.ToString(CultureInfo.InvariantCulture)];
				midnight = new DateTimeOffset(date).ToUnixTimeSeconds();
			}
			foreach (var sport in day ?? new JArray())
			{
				var championships = sport["championships"].ToDictionary(c => (string)c["id"], c => (object)new Dictionary<string, object>
				{
					{ OldScoresParseHelper.BackendChampionshipIdAttribute, (long)c["id"] },
					{ OldScoresParseHelper.BackendChampionshipNameAttribute, (string)c["name"] },
					{ OldScoresParseHelper.BackendSportEvents, c["events"].ToDictionary(e => (string)e["id"], e => (object)new Dictionary<string, object>
						{
							{ OldScoresParseHelper.BackendSportEventIdAttribute, (long)e["id"] },
							{ OldScoresParseHelper.BackendSportEventT1Attribute, (string)e["team1"] },
							{ OldScoresParseHelper.BackendSportEventT2Attribute, (string)e["team2"] },
							{ OldScoresParseHelper.BackendSportEventScoreAttribute, (string)e["score"] },
							{ OldScoresParseHelper.BackendSportEventBeginTimeAttribute, DateTimeOffset.FromUnixTimeSeconds(midnight + (long)e["begin"]).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture) }
						}) }
				});
				sports[(string)sport["id"]] = new Dictionary<string, object>
				{
					{ OldScoresParseHelper.BackendSportIdAttribute, (long)sport["id"] },
					{ OldScoresParseHelper.BackendSportNameAttribute, (string)sport["name"] },
					{ OldScoresParseHelper.BackendChampionshipsArray, championships }
				};
			}
			return Ok(new Dictionary<string, object> { { OldScoresParseHelper.BackendSportsArray, sports }, { OldScoresParseHelper.BackendModifyDateAttribute, State.ModifyDate } });
		}

		/// <summary>
		/// The statistics page of an event's statistics link: its HTML (with the body mark the client
		/// puts its header at), title, subtitle, event name and revision.
		/// </summary>
		private object EventStatistics(ApiRequest request)
		{
			JToken page = State.Data["statistics"][request["id"] ?? ""];
			if (page == null)
			{
				throw new ApiException(404, "no statistics for " + request["id"]);
			}
			string html = (string)page["html"];
			int body = html.IndexOf("<body>", StringComparison.Ordinal) + "<body>".Length;
			return Ok(new Dictionary<string, object>
			{
				{ global::i.a(25937), html.Insert(body, global::i.a(32663)) },
				{ global::i.a(32622), (string)page["title"] },
				{ global::i.a(25940), (string)page["subtitle"] },
				{ global::i.a(32212), (string)page["event"] },
				{ global::i.a(19694), State.ModifyDate }
			});
		}

		#endregion

		#region Toto

		private IEnumerable<JObject> Totos(bool open)
		{
			return State.Data["toto"].Cast<JObject>().Where(t => (bool)t["open"] == open);
		}

		private JObject TotoOf(ApiRequest request)
		{
			return State.Data["toto"].Cast<JObject>().FirstOrDefault(t => (long)t["id"] == request.Long("id")) ?? throw new ApiException(404, "no toto " + request["id"]);
		}

		/// <summary>
		/// The login of the request's session; API error 4 (the client logs out) without one.
		/// </summary>
		private string Login(ApiRequest request)
		{
			lock (State.Lock)
			{
				if (request.Token == null || !State.Sessions.TryGetValue(request.Token, out string login))
				{
					throw new ApiException(4, "not signed in");
				}
				return login;
			}
		}

		private JObject Account(string login)
		{
			return State.Data["accounts"].Cast<JObject>().First(a => (string)a["login"] == login);
		}

		/// <summary>
		/// The hash of a toto's state, which its checkout sends back: a toto changed since the client
		/// loaded it is refused.
		/// </summary>
		private static string TotoHash(JObject toto)
		{
			var bytes = SHA1.HashData(Encoding.UTF8.GetBytes(toto["id"] + "|" + toto["open"] + "|" + toto["events"].ToString(Newtonsoft.Json.Formatting.None)));
			return Convert.ToHexString(bytes);
		}

		private static string TotoDate(JToken date)
		{
			return DateTime.ParseExact((string)date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString(TotoDateFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A toto draw: its events (with the result as the choice once played), its pool and, when a
		/// login is given, the count of its bets.
		/// </summary>
		private object Toto(JObject toto, string login)
		{
			if (toto == null)
			{
				throw new ApiException(404, "no toto");
			}
			lock (State.Lock)
			{
				var events = toto["events"].Select(e => (object)new Dictionary<string, object>
				{
					{ "id", (long)e["id"] }, { "date", TotoDate(e["date"]) }, { "game", (string)e["game"] }, { "champ", (string)e["champ"] },
					{ "champ-id", (long)e["champId"] }, { "sport", (long)e["sport"] }, { "team1", (long)e["team1"] }, { "team2", (long)e["team2"] },
					{ "betline", (long)e["betline"] }, { "pWin1", (double)e["pWin1"] }, { "pDraw", (double)e["pDraw"] }, { "p2", (double)e["p2"] },
					{ "choice", (long?)e["result"] ?? 0L }, { "score", (string)e["score"] ?? "" }
				}).ToList();
				var bets = toto["bets"].Where(b => login == null || (string)b["login"] == login);
				var item = new Dictionary<string, object>
				{
					{ "id", (long)toto["id"] }, { "name", (string)toto["name"] }, { "date", TotoDate(toto["date"]) }, { "pool", (double)toto["pool"] },
					{ "jackpot", (double)toto["jackpot"] }, { "jackpotType", (long)toto["jackpotType"] }, { "bets", (long)bets.Count() },
					{ "vcount", bets.Sum(b => Variants(b["choices"])) }, { "events", events }
				};
				if (!(bool)toto["open"])
				{
					item["tirages"] = TotoTirages(toto);
				}
				return new Dictionary<string, object> { { "items", item }, { "message", TotoHash(toto) }, { "baseMinBet", (double)toto["baseMinBet"] } };
			}
		}

		/// <summary>
		/// The prize distribution of a played draw: one tier per number of events guessed right, from all of them
		/// down to five missed, with its bets, their stakes and what the tier wins (the pool goes to the bets that
		/// guessed every event, as in the winnings by bet mark).
		/// </summary>
		private static List<object> TotoTirages(JObject toto)
		{
			long events = toto["events"].Count();
			var tiers = new List<object>();
			for (long right = events; right >= Math.Max(events - 5, 1); right--)
			{
				var bets = toto["bets"].Where(b => RightCount(toto, b) == right).ToList();
				double stakes = bets.Sum(b => (double)b["sum"]);
				double winning = right == events && bets.Count > 0 ? (double)toto["pool"] : 0.0;
				tiers.Add(new Dictionary<string, object>
				{
					{ "winners", right }, { "winning", winning }, { "bets", (long)bets.Count }, { "bet", stakes }, { "rate", stakes == 0 ? 0.0 : winning / stakes }
				});
			}
			return tiers;
		}

		private static long Variants(JToken choices)
		{
			return choices.Aggregate(1L, (product, c) => product * c.Count());
		}

		/// <summary>
		/// A toto bet: each event of the draw takes one or more of its outcomes (1, X = 2, 2 = 3); the
		/// stake, at least the base bet times the variants, is taken from the balance and the bet listed.
		/// </summary>
		private object TotoCheckout(ApiRequest request)
		{
			string login = Login(request);
			JObject toto = TotoOf(request);
			lock (State.Lock)
			{
				var status = TotoCheckoutStatus(request, toto, login, out JArray choices, out decimal sum);
				if (status == 0)
				{
					JObject account = Account(login);
					account["balance"] = (double)((decimal)(double)account["balance"] - sum);
					((JArray)toto["bets"]).Add(new JObject
					{
						{ "login", login }, { "sum", (double)sum }, { "date", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }, { "choices", choices }
					});
					toto["pool"] = (double)toto["pool"] + (double)sum;
					State.Changed();
				}
				return Ok(new Dictionary<string, object> { { "status", status }, { "message", TotoHash(toto) } });
			}
		}

		private long TotoCheckoutStatus(ApiRequest request, JObject toto, string login, out JArray choices, out decimal sum)
		{
			choices = new JArray();
			sum = decimal.TryParse(request["sum"], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value) ? value : 0;
			if (!(bool)toto["open"] || request["hash"] != TotoHash(toto))
			{
				return (long)Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.BettingStoped;
			}
			string[] names = { "win_first", "draw", "win_second" };
			foreach (var totoEvent in toto["events"])
			{
				var picked = Enumerable.Range(0, 3).Where(n => request.Parameters.ContainsKey(names[n] + "[" + totoEvent["id"] + "]")).Select(n => n + 1);
				choices.Add(new JArray(picked));
			}
			if (choices.Any(c => !c.Any()))
			{
				return (long)Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.BetsCountLessThan14;
			}
			if (sum < (decimal)(double)toto["baseMinBet"] * Variants(choices))
			{
				return (long)Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.SumUnderflow;
			}
			if (sum > (decimal)(double)Account(login)["balance"])
			{
				return (long)Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.BalanceExeeded;
			}
			return (long)Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs.Status.OK;
		}

		/// <summary>
		/// The number of events a bet guessed right in a played draw.
		/// </summary>
		private static long RightCount(JObject toto, JToken bet)
		{
			return toto["events"].Zip(bet["choices"], (e, c) => e["result"] != null && c.Any(x => (long)x == (long)e["result"]) ? 1L : 0L).Sum();
		}

		/// <summary>
		/// The bets of a played draw that guessed win_count events right, a page of them, with the
		/// results (index of the event -> outcome) the client marks the right guesses by.
		/// </summary>
		private object TotoBets(ApiRequest request)
		{
			JObject toto = TotoOf(request);
			string[] symbols = { "", "1", "X", "2" };
			lock (State.Lock)
			{
				var won = toto["bets"].Where(b => RightCount(toto, b) == request.Long("win_count")).ToList();
				long perPage = Math.Max(request.Long("per_page", 10), 1);
				var bets = won.Skip((int)(Math.Max(request.Long("page") - 1, 0) * perPage)).Take((int)perPage)
					.Select(b => (object)new Dictionary<string, object>
					{
						{ "IdCurrency", (long)toto["currency"] },
						{ "Date", DateTime.ParseExact((string)b["date"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) },
						{ "Sum", (double)b["sum"] },
						{ "Mark", Variants(b["choices"]) + "x" },
						{ "BetItems", b["choices"].Select(c => c.Select(x => symbols[(long)x]).ToList()).ToList() }
					}).ToList();
				var results = toto["events"].Select((e, n) => (object)new Dictionary<string, object> { { "Id", (long)n }, { "Symbol", symbols[(long?)e["result"] ?? 0] } }).ToList();
				// The client reads the count of bets from "IdCustomer" and the count of pages from "IdCurrency".
				return Ok(new Dictionary<string, object>
				{
					{ "IdCustomer", (long)won.Count },
					{ "IdCurrency", (won.Count + perPage - 1) / perPage },
					{ "AvailableCurrencies", new Dictionary<string, object> { { "CurrencyList", results } } },
					{ "BetsList", bets }
				});
			}
		}

		/// <summary>
		/// The winnings of a played draw by the number of events guessed right: one rule per bet mark,
		/// with the count of bets of each number of right guesses, their share and the sum to pay.
		/// </summary>
		private object TotoWinBets(ApiRequest request)
		{
			JObject toto = TotoOf(request);
			lock (State.Lock)
			{
				var rules = new Dictionary<string, object>();
				foreach (var mark in toto["bets"].GroupBy(b => Variants(b["choices"]) + "x"))
				{
					var rule = new Dictionary<string, object>
					{
						{ "Mark", mark.Key }, { "BetsCount", (long)mark.Count() }, { "Sum", mark.Sum(b => (double)b["sum"]) }, { "WinJ", 0L }, { "PercentJ", 0.0 }
					};
					// Win14 counts the bets that guessed every event, Win13 those that missed one, and so on.
					long events = toto["events"].Count();
					for (long right = 9; right <= 14; right++)
					{
						long count = mark.Count(b => RightCount(toto, b) == events - (14 - right));
						rule["Win" + right] = count;
						rule["Percent" + right] = 100.0 * count / mark.Count();
					}
					double winners = toto["bets"].Where(b => RightCount(toto, b) == events).Sum(b => (double)b["sum"]);
					rule["ToPay"] = winners == 0 ? 0.0 : mark.Where(b => RightCount(toto, b) == events).Sum(b => (double)b["sum"]) / winners * (double)toto["pool"];
					rules[mark.Key] = rule;
				}
				// The client reads the count of rules from "IdCurrency".
				return Ok(new Dictionary<string, object> { { "IdCurrency", (long)rules.Count }, { "Rules", rules } });
			}
		}

		#endregion
	}
}
