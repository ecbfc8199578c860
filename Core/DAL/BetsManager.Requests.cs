using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.DL;
using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;
using GetExtrasCompletedEventArgs = Core.BL.Managers.BetsManager.GetExtrasCompletedEventArgs;
using ManagerEvents = Core.BL.Managers.BetsManager;

namespace Core.DAL
{
	/// <summary>
	/// The requests of the line, live and toto: each one calls its BetsSource request, then the
	/// parser that fills the result type.
	/// </summary>
	public partial class BetsManager
	{
		/// <summary>
		/// Error context of one sport in the sport list; {0} is the sport id.
		/// </summary>
		const string WEB_SOCKET_ERROR_TEXT = "sport {0}";

		/// <summary>
		/// Format of the closest event date of a sport in the sport list.
		/// </summary>
		const string ProcessCoefficientsGroupEventDateTime = "yyyy-MM-dd HH:mm:ss";

		/// <summary>
		/// The last events tree parsed.
		/// </summary>
		Dictionary<long, SportType> _sportTypes;

		BetsManager()
		{
			src = new BetsSource();
			_templates = new Dictionary<long, Template>();
			BaseSource.WebSocketMessageReceivedEvent += WebSocket_WebSocketMessageReceived;
		}

		#region Sports and championships

		public static async Task<GetSportsCompletedEventArgs> GetLiveSportsTaskAsync(CancellationToken token, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetLiveSportsTask(token, LangIso3);
			return await _me.GetLiveSports(e);
		}

		public static async Task<GetSportsCompletedEventArgs> GetOfflineChampionshipsTaskAsync(CancellationToken token, long[] sportIds, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetOfflineChampionshipsTask(token, sportIds, LangIso3);
			Dictionary<long, SportType> sports = await _me.ParseGetPopularSportsAsync(_me, e);
			return new GetSportsCompletedEventArgs(sports, e.Error);
		}

		#endregion

		#region Offline extras and future live events

		static async Task<GetExtrasCompletedEventArgs> GetOfflineExtrasTask(CancellationToken token, long[] eventIds, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetOfflineExtrasTask(token, eventIds, LangIso3);
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseOfflineExtras(e);
		}

		static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasTask(CancellationToken token, long[] eventIds, long timeStamp, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetOfflineEventsWithExtrasTask(token, eventIds, timeStamp, LangIso3);
			// The server asks for a snapshot: the delta is dropped and the whole is fetched again.
			if (BaseParser.IsSnapshotRequestNedded(e))
			{
				e = await _me.src.GetOfflineEventsWithExtrasTask(token, eventIds, 0, LangIso3);
				await _me.UpdateTemplatesAsync(token, LangIso3, e);
				return await _me.ParseOfflineEventsWithExtras(e, true, eventIds);
			}
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseOfflineEventsWithExtras(e, timeStamp == 0, eventIds);
		}

		static async Task<BasePayloadCompletedEventArgs<SportType>> GetOfflineEventsWithExtrasByEventTask(CancellationToken token, long[] eventIds, long timeStamp, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetOfflineEventsWithExtrasByEventTask(token, eventIds, timeStamp, LangIso3);
			if (BaseParser.IsSnapshotRequestNedded(e))
			{
				e = await _me.src.GetOfflineEventsWithExtrasByEventTask(token, eventIds, 0, LangIso3);
				await _me.UpdateTemplatesAsync(token, LangIso3, e);
				return await _me.ParseOfflineEventsWithExtras(e, true);
			}
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseOfflineEventsWithExtras(e, timeStamp == 0);
		}

		static async Task<ManagerEvents.GetFutureLiveEventsCompletedEventArgs> GetFutureLiveEventsTask(CancellationToken token, bool ShowEventsAfterDate, DateTime date, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetFutureLiveEventsTask(token, ShowEventsAfterDate, date, LangIso3);
			// The calendar's events carry their coefficient groups too, which need the templates.
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.CreateFutureLiveEventsResultAsync(e);
		}

		#endregion

		#region Toto

		static async Task<ManagerEvents.GetTotoListCompletedEventArgs> GetTotoListTask(CancellationToken token, bool archive, long page, long perPage, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetTotoListTask(token, archive, page, perPage, LangIso3);
			return await _me.GetTotoListAsync(e);
		}

		/// <summary>
		/// The toto of the given id with the bets it takes, and the hash its checkout sends back.
		/// </summary>
		static async Task<ManagerEvents.GetTotoListCompletedEventArgs> GetTotoListDependenciesTask(CancellationToken token, long Id, string authToken, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetTotoBetsListTask(token, Id, authToken, LangIso3);
			return await _me.GetTotoListAsync(e);
		}

		static async Task<ManagerEvents.TotoCheckoutCompletedEventArgs> TotoCheckoutTask(CancellationToken token, long Id, decimal sum, long[] evts, long[] win_first, long[] draw, long[] win_second, string authToken, string hash, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.TotoCheckoutTask(token, Id, sum, evts, win_first, draw, win_second, authToken, hash, LangIso3);
			return await _me.GetTotoCheckoutAsync(e);
		}

		static async Task<ManagerEvents.GetTotoBetsCompletedEventArgs> GetTotoBetsTask(CancellationToken token, long id, long WinCount, long page, long perPage, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetTotoBets(token, id, WinCount, page, perPage, LangIso3);
			return await GetTotoBetsCompletedAsync(e);
		}

		#endregion

		#region Templates

		/// <summary>
		/// Loads the coefficient templates of the language when the reply names a newer template
		/// time (ntime) or the cache holds another language. The templates reply:
		/// {"ntime": n, "templates": {"id": {"items": [...], "groups": {...}, "sports": {...}}}}.
		/// </summary>
		async Task UpdateTemplatesAsync(CancellationToken token, string LangIso3, BaseApiCallCompletedEventArgs e)
		{
			if (e.Error != null || !(e is ApiCallCompletedEventArgs) || !TemplatesNeedReload(LangIso3, e as ApiCallCompletedEventArgs))
				return;

			await _semaphore.WaitAsync(token);
			try
			{
				ApiCallCompletedEventArgs t = await src.GetApiRequestTask(BaseSource.BASE_URL + HELPDESK_URI + src.GetLangUrlParam(LangIso3, true), token);
				if (t.Error != null)
					return;
				// The visual groups (bet types of the coefficients filter) come first: a template
				// keeps only the visual group ids VisualGroupsData holds when it is built.
				if (BaseParser.HasOptionalAttribute(t.Reply, "VisualGroups", typeof(Dictionary<string, object>), "templates"))
				{
					Template.VisualGroupsData.Clear();
					foreach (var item in t.Reply["VisualGroups"] as Dictionary<string, object>)
					{
						try
						{
							string key = string.Format("VisualGroups {0}", item.Key);
							BaseParser.CheckAttribute(item.Value, "VisualGroupName", typeof(string), key);
							BaseParser.CheckAttribute(item.Value, "NumberOfRow", typeof(long), key);
							long vgId = long.Parse(item.Key);
							Template.VisualGroupsData.Add(vgId, new VisualGroup(vgId, Convert.ToString((item.Value as Dictionary<string, object>)["VisualGroupName"]), (long)(item.Value as Dictionary<string, object>)["NumberOfRow"]));
						}
						catch (Exception ex)
						{
							CallError.ProcessNotification(t.Url, ex.Message);
						}
					}
				}
				var templates = new Dictionary<long, Template>();
				if (BaseParser.HasOptionalAttribute(t.Reply, "templates", typeof(Dictionary<string, object>), "templates"))
				{
					foreach (var item in t.Reply["templates"] as Dictionary<string, object>)
					{
						try
						{
							var template = item.Value as Dictionary<string, object>;
							string place = string.Format("template {0}", item.Key);
							long id = long.Parse(item.Key);
							templates[id] = new Template(id,
								BaseParser.HasOptionalAttribute(template, "items", typeof(List<object>), place) ? template["items"] as List<object> : null,
								BaseParser.HasOptionalAttribute(template, "groups", typeof(Dictionary<string, object>), place) ? template["groups"] as Dictionary<string, object> : null,
								BaseParser.HasOptionalAttribute(template, "sports", typeof(Dictionary<string, object>), place) ? template["sports"] as Dictionary<string, object> : null);
						}
						catch (Exception ex)
						{
							CallError.ProcessNotification(t.Url, ex.Message);
						}
					}
				}
				_templates = templates;
				_templatesLangIso = LangIso3;
				if (BaseParser.HasOptionalAttribute(t.Reply, "ntime", typeof(long), "templates"))
					Template.ntime = (long)t.Reply["ntime"];
			}
			finally
			{
				_semaphore.Release();
			}
		}

		#endregion

		#region Parsers

		/// <summary>
		/// Coefficient groups of an event: the groups parser takes the same values in another order.
		/// </summary>
		Task ParseCommonExtrasLine(Dictionary<long, SportEvent.GroupsContainer> groups, Dictionary<string, object> data, string parentErrorData, SportEvent sportEvent, BaseApiCallCompletedEventArgs args)
		{
			return ParseGroupsAsync(data, parentErrorData, sportEvent, groups, args);
		}

		/// <summary>
		/// Fills the rows of one group: data holds, by template id, the blocks the template reads
		/// ({"tid": {"b1": {...}, "b2": {...}}}). Each template gives one row (the row of key
		/// rowKey when one is given) whose bet groups are those the template fills.
		/// </summary>
		async Task FillGroupRowsAsync(SportEvent.GroupsContainer container, long subEventId, string rowKey, string name, long? order, Dictionary<string, object> data, string errorData)
		{
			foreach (var item in data)
			{
				long idTemplate = long.Parse(item.Key);
				string rowId = rowKey ?? item.Key;
				Template template;
				if (!_templates.TryGetValue(idTemplate, out template))
					throw new Exception(string.Format("{0}: no template {1}", errorData, item.Key));

				// The container's visual groups are the template's for the sport of the event (or
				// those under 0), as the odds parser sets them.
				try
				{
					var visualGroups = template.VisualGroupsDictionary;
					long sportId = container.Parent.Parent.Parent.Id;
					container.VisualGroupIdsList = visualGroups.ContainsKey(sportId) && visualGroups[sportId].Count > 0 ? visualGroups[sportId] : visualGroups[0];
				}
				catch (Exception)
				{
					container.VisualGroupIdsList = new List<long>() { 8 };
				}

				SportEvent.GroupsRow row = container.Rows.ContainsKey(rowId)
					? container.Rows[rowId]
					: new SportEvent.GroupsRow(rowId, name ?? "", order ?? 0, idTemplate, null, container);
				foreach (BetsGroup group in template.FillByData(subEventId, item.Value as Dictionary<string, object>))
				{
					string key = group.Key ?? "";
					if (row.Groups.ContainsKey(key))
						key = key + "_" + group.Order;
					group.Parent = row;
					row.Groups[key] = group;
				}
			}
			await Task.CompletedTask;
		}

		/// <summary>
		/// The sports tree of a socket message.
		/// </summary>
		async Task<GetSportsCompletedEventArgs> GetAllSports(BaseApiCallCompletedEventArgs raw, bool isSnapshot)
		{
			var e = new ApiCallCompletedEventArgs(raw.Reply, raw.Error) { Url = raw.Url };
			return await ParseSportsTree(e);
		}

		/// <summary>
		/// The events tree as a payload, with the ids of the events gone ("deleted": [ids]) and
		/// the modify date of the data ("md") that the next request sends back.
		/// </summary>
		async Task<SportTypePayloadCompletedEventArgs> ParsePayloadLiveEventsDetailed(ApiCallCompletedEventArgs e, bool isSnapshot)
		{
			GetSportsCompletedEventArgs tree = await ParseSportsTree(e);
			List<long> deleted = new List<long>();
			long modifyDate = 0;
			if (tree.Error == null)
			{
				try
				{
					if (BaseParser.HasOptionalAttribute(e.Reply, "deleted", typeof(List<object>), "deleted"))
						deleted.AddRange((e.Reply["deleted"] as List<object>).Select(Convert.ToInt64));
					if (BaseParser.HasOptionalAttribute(e.Reply, "md", typeof(long), "md"))
						modifyDate = (long)e.Reply["md"];
				}
				catch (Exception ex)
				{
					CallError.ProcessNotification(e.Url, ex.Message);
				}
			}
			var result = new SportTypePayloadCompletedEventArgs(tree.Reply, deleted, modifyDate, tree.Error).SetIsSnapshot(isSnapshot);
			result.IsLive = true;
			return result;
		}

		/// <summary>
		/// Line events with their extras, as a payload like the live one.
		/// </summary>
		async Task<BasePayloadCompletedEventArgs<SportType>> ParseOfflineEventsWithExtras(ApiCallCompletedEventArgs e, bool isSnapshot, long[] extras = null)
		{
			if (extras != null)
				e.ExtrasToParse = extras.ToList();
			SportTypePayloadCompletedEventArgs result = await ParsePayloadLiveEventsDetailed(e, isSnapshot);
			result.IsLive = false;
			return result;
		}

		/// <summary>
		/// The extra coefficient groups of each event of the tree, by event id.
		/// </summary>
		async Task<GetExtrasCompletedEventArgs> ParseOfflineExtras(ApiCallCompletedEventArgs e)
		{
			GetSportsCompletedEventArgs tree = await ParseSportsTree(e);
			Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> extras = null;
			if (tree.Reply != null)
				extras = tree.Reply.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Values)
					.ToDictionary(ev => ev.Id, ev => ev.ExtraCoefficients);
			return new GetExtrasCompletedEventArgs(extras, tree.Error);
		}

		#endregion
	}
}
