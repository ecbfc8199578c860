/*
 * Turns raw WebSocket messages and sports API replies into dictionaries of sports keyed by id. The
 * WebSocket handler picks a parser by message type and raises WebSocketMessageReceivedEvent with
 * either the parsed result or the error. GetSports parses each sport on a worker task, skips
 * entries that fail, applies popular-sport order overrides and sorts the result. GetLineSports and
 * GetLiveSports wrap that result together with the call's error.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Core.DAL;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json;

namespace Core.DAL
{
	public partial class BetsManager
	{
		private static async void WebSocket_WebSocketMessageReceived(object sender, Core.DL.WebSocketMessageRawDataReceivedEventArgs e)
		{
			// On error, the event carries only the error, with null sports and null raw data.
			if (e.Error != null)
				WebSocketMessageReceivedEvent(new Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs((Dictionary<long, SportType>)null, (Core.DL.WebSocketMessageRawDataReceivedEventArgs)null, e.Error));
			else
			{
				Core.BL.Managers.BetsManager.WebSocketMessageReceivedEventArgs args = null;
				switch (e.MessageType)
				{
					case Core.DL.WebSocketMessageRawDataReceivedEventArgs.WebSocketMessageType.Events:
						{
							args = await _me.ParseWS_GetSports(e);
							break;
						}
					case Core.DL.WebSocketMessageRawDataReceivedEventArgs.WebSocketMessageType.Coeffs:
						{
							args = await _me.ParseEventsNew(e);
							break;
						}
				}
				// If the message type matches neither case, args is still null and the event is
				// raised with null.
				WebSocketMessageReceivedEvent(args);
			}
		}

		public async Task<Dictionary<long, SportType>> GetSports(ApiCallCompletedEventArgs e)
		{
			Dictionary<long, SportType> res = null;
			// A call that already failed returns null without parsing.
			if (e.Error != null)
				return res;
			// The parsing runs on a separate task. res is assigned inside the lambda and read only
			// after the await.
			await Task.Factory.StartNew(() =>
			{
				try
				{
					string currentActionName = "Processing sports response";
					res = new Dictionary<long, SportType>();
					if (BaseParser.HasOptionalAttribute(e.Reply, Params.S, typeof(List<object>), currentActionName))
					{
						foreach (var i in e.Reply[Params.S] as List<object>)
						{
							// The per-item try means a malformed sport is reported through
							// ProcessNotification and skipped, so the other entries still load.
							try
							{
								BaseParser.CheckAttribute(i, Params.I, typeof(long), currentActionName);
								long id = (long)((Dictionary<string, object>)i)[Params.I];
								// The error text includes the sport id, so later attribute
								// failures name the sport.
								string currentActionErrorText = String.Format(WEB_SOCKET_ERROR_TEXT, id);
								BaseParser.CheckAttribute(i, Params.N, typeof(string), currentActionErrorText);
								var t = new SportType((long)((Dictionary<string, object>)i)[Params.I], Convert.ToString(((Dictionary<string, object>)i)[Params.N]));
								BaseParser.CheckAttribute(i, Params.EC, typeof(long), currentActionErrorText);
								t.EventsCount = (long)((Dictionary<string, object>)i)[Params.EC];
								if (BaseParser.HasOptionalAttribute(i, Params.CE, typeof(string), currentActionErrorText))
								{
									t.ClosestEvent = DateTime.ParseExact((string)((Dictionary<string, object>)i)[Params.CE], ProcessCoefficientsGroupEventDateTime, CultureInfo.InvariantCulture);
								}
								if (BaseParser.HasOptionalAttribute(i, Params.ECP, typeof(Dictionary<string, object>), currentActionErrorText))
								{
									foreach (var ecp in ((Dictionary<string, object>)i)[Params.ECP] as Dictionary<string, object>)
									{
										// Add throws on a duplicate period key. The per-item catch
										// then skips the whole sport.
										t.EventsCountByPeriod.Add(ecp.Key, (long)ecp.Value);
									}
								}
								// The override wins over the reply's A value. If neither is
								// present, Order keeps its default.
								if (PopularSportsSortingOverride.ContainsKey(t.Id))
								{
									t.Order = PopularSportsSortingOverride[t.Id];
								}
								else if (BaseParser.HasOptionalAttribute(i, Params.A, typeof(long), currentActionErrorText))
								{
									t.Order = (long)((Dictionary<string, object>)i)[Params.A];
								}
								// A repeated id throws here, so only the first sport with that id
								// is kept.
								res.Add(t.Id, t);
							}
							catch (Exception ex)
							{
								CallError.ProcessNotification(e.Url, ex.Message);
							}
						}
					}
					res = SportType.SortSports(res);
				}
				catch (Exception x)
				{
					Logging.Error(x.Message);
					// A failure outside the per-item catch sets e.Error to a parse error, which
					// the callers read after awaiting.
					e.Error = new CallError(CallError.ErrorTypes.Parse, 2, e.Url, x.Message);
					res = null;
				}
			});
			return res;
		}

		public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLineSports(ApiCallCompletedEventArgs e)
		{
			Dictionary<long, SportType> res = await GetSports(e);
			// e.Error is read after GetSports, so parse errors set there are included.
			return new Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs(res, e.Error);
		}

		public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetLiveSports(ApiCallCompletedEventArgs e)
		{
			Dictionary<long, SportType> res = await GetSports(e);
			return new Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs(res, e.Error);
		}
	}
}
