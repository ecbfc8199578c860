/*
 * Turns a popular-sports API reply into sports keyed by id, each with its championships, and does
 * the parsing on a background task. The task fills a captured result, which is returned once the
 * await completes. A bad sport or championship entry is reported through
 * CallError.ProcessNotification and skipped. Any other failure logs the error, returns null and
 * sets a.Error to a parse error. A sport's Order comes from PopularSportsSortingOverride first,
 * then from the reply's optional Order.
 */
using System;
using Core.BL;
using System.Collections.Generic;
using Core.DL;
using static Core.Logging;
using Newtonsoft.Json;
using SQLite;
using System.Threading.Tasks;

namespace Core.DAL
{
	public partial class BetsManager
	{
		public async Task<Dictionary<long, SportType>> ParseGetPopularSportsAsync (object sender, ApiCallCompletedEventArgs a)
		{
			Dictionary<long, SportType> result = null;
			// A failed call returns null without parsing, so callers must treat null as an error
			// and an empty dictionary as no sports.
			if (a.Error != null) {
				return null;
			}
			await Task.Factory.StartNew(() => {
			try {
				// This is created before the Sports check, so a reply without Sports yields an
				// empty dictionary rather than null.
				result = new Dictionary<long, SportType>();
				if (BaseParser.HasOptionalAttribute(a.Reply, "Sports", typeof(Dictionary<string,object>), "GetPopularSports"))
				{
					foreach (var spo in a.Reply["Sports"] as Dictionary<string,object>)
					{
						try
						{
							string context = string.Format("item '{0}' in 'Sports' in 'GetPopularSports'", spo.Key);
							BaseParser.CheckAttribute(spo.Value, "Id", typeof(long), context);
							BaseParser.CheckAttribute(spo.Value, "Title", typeof(string), context);
							BaseParser.CheckAttribute(spo.Value, "EventsCount", typeof(long), context);
							BaseParser.CheckAttribute(spo.Value, "Championships", typeof(Dictionary<string, object>), context);
							var sport = new SportType((long)((Dictionary<string, object>)spo.Value)["Id"], Convert.ToString(((Dictionary<string, object>)spo.Value)["Title"]));
							sport.EventsCount = (long)((Dictionary<string, object>)spo.Value)["EventsCount"];
							
							if (PopularSportsSortingOverride.ContainsKey(sport.Id))
							{
								sport.Order = PopularSportsSortingOverride[sport.Id];
							}
							else if (BaseParser.HasOptionalAttribute(spo.Value, "Order", typeof(long), context))
							{
								sport.Order = (long)((Dictionary<string, object>)spo.Value)["Order"];
							}
							// The sport is added before its championships, so it stays even if
							// they fail. A duplicate id throws here, and the catch skips that
							// entry.
							result.Add(sport.Id, sport);
							
							foreach(var chp in ((Dictionary<string, object>)((Dictionary<string, object>)spo.Value)["Championships"]))
							{
								try
								{
									string context2 = string.Format("item '{0}' in '{1}'", context, chp.Key);
									BaseParser.CheckAttribute(chp.Value, "Id", typeof(long), context2);
									var chId = (long)((Dictionary<string, object>)chp.Value)["Id"];
									BaseParser.CheckAttribute(chp.Value, "Name", typeof(string), context2);
									BaseParser.CheckAttribute(chp.Value, "EventsCount", typeof(long), context2);
									string chName = Convert.ToString(((Dictionary<string, object>)chp.Value)["Name"]);
									// This strips the sport prefix. For example, "Football -
									// Premier League" becomes "Premier League" when sport.Name is
									// "Football".
									chName = chName.Replace(sport.Name + " - ", "");
									Championship ch = new Championship(chId, chName, sport);
									if (BaseParser.HasOptionalAttribute(chp.Value, "IsLongTerm", typeof(long), context2))
									{
										ch.IsLongTerm = (long)((Dictionary<string, object>)chp.Value)["IsLongTerm"] > 0;
									}
									if (BaseParser.HasOptionalAttribute(chp.Value, "HasLongTermOffer", typeof(long), context2))
									{
										// HasLongTermOffer is read after IsLongTerm, so it wins
										// when both are present.
										ch.IsLongTerm = (long)((Dictionary<string, object>)chp.Value)["HasLongTermOffer"] > 0;
									}
									if (BaseParser.HasOptionalAttribute(chp.Value, "Popularity", typeof(long), context2))
									{
										ch.Popularity = (long)((Dictionary<string, object>)chp.Value)["Popularity"];
									}
									ch.EventsCount = (long)((Dictionary<string, object>)chp.Value)["EventsCount"];
									
									
									if (BaseParser.HasOptionalAttribute(chp.Value, "ClosestEvent", typeof(string), context2))
									{
										// This expects 14 digits, year through seconds. Any other
										// format throws, so the rest of this championship's fields
										// are skipped.
										ch.ClosestEvent = DateTime.ParseExact(Convert.ToString(((Dictionary<string, object>)chp.Value)["ClosestEvent"]), "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
									}
									
									if (BaseParser.HasOptionalAttribute(chp.Value, "EventCountByPeriodType", typeof(Dictionary<string, object>), context2))
									{
										foreach(var evnt in ((Dictionary<string, object>)((Dictionary<string, object>)chp.Value)["EventCountByPeriodType"]))
										{
											// A repeated period key throws and ends this
											// championship's parsing.
											ch.EventsCountByPeriod.Add(evnt.Key, (long)evnt.Value);
										}
									}
									
								}
								catch (Exception e)
								{
									CallError.ProcessNotification(a.Url, e.Message);
								}
							}
							sport.SortChampionships();
						}
						catch (Exception e)
						{
							CallError.ProcessNotification(a.Url, e.Message);
						}
					}
					// The result is replaced by what SortSports returns.
					result = SportType.SortSports(result);
				}
			}
			catch(Exception ex)
			{
				Logging.Error(ex.Message);
				result = null;
				a.Error = new CallError(CallError.ErrorTypes.Parse, 2L, a.Url, ex.Message);
			}
			});
			// The await guarantees the task has finished writing result.
			return result;
		}
	}
}
