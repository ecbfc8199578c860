/*
 * Turns a parsed sports-tree reply into a dictionary of sports, each holding championships that
 * hold events. Parsing goes sport, then championship, then event. Each level has its own try
 * block, so a malformed entry is reported through CallError.ProcessNotification and skipped while
 * its siblings are still parsed. Event coefficient groups are handed to ParseCommonExtrasLine,
 * which fills the event's coefficient dictionaries. The finished tree is stored in _sportTypes and
 * wrapped in GetSportsCompletedEventArgs, whose Success and Error reflect any call or parse error.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using System.Net.Http;
using Core.DL;

using Core.BL;
namespace Core.DAL
{
	public partial class BetsManager
	{
		#region Fi async api calls handling
		/// <summary>
		/// StartNew with an async delegate yields a Task&lt;Task&gt;. The double await waits for
		/// the inner parse to finish and rethrows anything that escapes it into the outer catch.
		/// </summary>
		public async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> ParseSportsTree(ApiCallCompletedEventArgs e)
		{
			// Stays null when the call already failed or the whole parse fails. Becomes an empty
			// dictionary when the reply has no Sports entry.
			Dictionary<long, SportType> SportTypes = null;
			try
			{
				await await Task.Factory.StartNew(async delegate ()
				{
					// Parsing is skipped entirely when the call itself reported an error, and that
					// error is passed on below.
					if ((e.Error == null))
					{
						try
						{
							var Ci = CultureInfo.InvariantCulture;
							var Format = "yyyyMMdd HH:mm";
							SportTypes = new Dictionary<long, SportType>();
							if (BaseParser.HasOptionalAttribute(e.Reply, "Sports", typeof(Dictionary<string, object>)))
							{
								foreach (var SItem in e.Reply["Sports"] as Dictionary<string, object>)
								{
									try
									{
										BaseParser.CheckAttribute(SItem.Value, "SportId", typeof(long));
										long SportId = (long)(SItem.Value as Dictionary<string, object>)["SportId"];
										var SportPlace = $"[у спорта с id {SportId}]";

										BaseParser.CheckAttribute(SItem.Value, "SportName", typeof(string), SportPlace);
										SportType SportType = new SportType(SportId, Convert.ToString((SItem.Value as Dictionary<string, object>)["SportName"]));
										// A popular-sports override takes precedence over the
										// reply's SortValue. If neither is present, Order keeps
										// whatever default SportType gives it.
										if (PopularSportsSortingOverride.ContainsKey(SportType.Id))
										{
											SportType.Order = PopularSportsSortingOverride[SportType.Id];
										}
										else
										{
											if (BaseParser.HasOptionalAttribute(SItem.Value, "SortValue", typeof(long), SportPlace))
											{
												SportType.Order = (long)(SItem.Value as Dictionary<string, object>)["SortValue"];
											}
										}
										// The sport is added before its championships are read. If
										// a check below fails, the sport stays in the result, but
										// SortChampionships and its EventsCount are skipped.
										SportTypes.Add(SportType.Id, SportType);

										BaseParser.CheckAttribute(SItem.Value, "Championships", typeof(Dictionary<string, object>), SportPlace);
										foreach (var CItem in (SItem.Value as Dictionary<string, object>)["Championships"] as Dictionary<string, object>)
										{
											try
											{
												// Each place string extends its parent's, so a
												// notification names the sport, championship and
												// event where parsing failed.
												var ChampionshipPlace = SportPlace + $"[у чемпионата с id {CItem.Key}]";
												BaseParser.CheckAttribute(CItem.Value, "champId", typeof(long), ChampionshipPlace);
												long ChampId = (long)(CItem.Value as Dictionary<string, object>)["champId"];
												BaseParser.CheckAttribute(CItem.Value, "champName", typeof(string), ChampionshipPlace);
												var Championship = new Championship(ChampId, Convert.ToString((CItem.Value as Dictionary<string, object>)["champName"]), SportType);

												if (BaseParser.HasOptionalAttribute(CItem.Value, "SortingRules", typeof(List<object>), ChampionshipPlace))
												{
													Championship.SetOrderingRules((CItem.Value as Dictionary<string, object>)["SortingRules"] as List<object>);
												}

												if (BaseParser.HasOptionalAttribute(CItem.Value, "IsLongTerm", typeof(long), ChampionshipPlace))
												{
													// Any positive value counts as long-term, unlike
													// OnlyOrdinar below, which needs exactly 1.
													Championship.IsLongTerm = (((long)(CItem.Value as Dictionary<string, object>)["IsLongTerm"]) > 0);
												}

												BaseParser.CheckAttribute(CItem.Value, "Events", typeof(Dictionary<string, object>), ChampionshipPlace);
												foreach (var EItem in (CItem.Value as Dictionary<string, object>)["Events"] as Dictionary<string, object>)
												{
													try
													{
														var EventPlace = ChampionshipPlace + $"[у события с id {EItem.Key}]";
														BaseParser.CheckAttribute(EItem.Value, "EventId", typeof(long), EventPlace);
														long EventId = (long)(EItem.Value as Dictionary<string, object>)["EventId"];
														// A missing Name1 becomes an empty string, while a
														// missing Name2 is passed as null.
														string Name1 = "";
														if (BaseParser.HasOptionalAttribute(EItem.Value, "Name1", typeof(string), EventPlace))
														{
															Name1 = Convert.ToString((EItem.Value as Dictionary<string, object>)["Name1"]);
														}
														SportEvent Event;
														if (BaseParser.HasOptionalAttribute(EItem.Value, "Name2", typeof(string), EventPlace))
														{
															Event = new SportEvent(EventId, Name1, Convert.ToString((EItem.Value as Dictionary<string, object>)["Name2"]), Championship);
														}
														else
														{
															Event = new SportEvent(EventId, Name1, null, Championship);
														}
														if (BaseParser.HasOptionalAttribute(EItem.Value, "ConfirmCode", typeof(long), EventPlace))
														{
															Event.Number = (long)(EItem.Value as Dictionary<string, object>)["ConfirmCode"];
														}

														if (BaseParser.HasOptionalAttribute(EItem.Value, "LineEvent", typeof(string), EventPlace))
														{
															Event.StatLink = Convert.ToString((EItem.Value as Dictionary<string, object>)["LineEvent"]);
														}

														if (BaseParser.HasOptionalAttribute(EItem.Value, "ExtrasCount", typeof(long), EventPlace))
														{
															long ExtrasCount = (long)(EItem.Value as Dictionary<string, object>)["ExtrasCount"];
															Event.ExtrasCount = ExtrasCount;
														}

														if (BaseParser.HasOptionalAttribute(EItem.Value, "GmtDatetime", typeof(long), EventPlace))
														{
															Event.BeginTimeUnixtimestamp = (long)(EItem.Value as Dictionary<string, object>)["GmtDatetime"];
														}

														// StartTime must match Format exactly under the
														// invariant culture. A mismatch is rethrown with the
														// event's place, and the whole event is dropped by
														// the catch at the event level.
														if (BaseParser.HasOptionalAttribute(EItem.Value, "StartTime", typeof(string), EventPlace))
														{
															try
															{
																Event.BeginTime = DateTime.ParseExact(Convert.ToString((EItem.Value as Dictionary<string, object>)["StartTime"]), Format, Ci);
															}
															catch (Exception Ex)
															{
																throw new Exception(String.Format("поле на {0} спрашивает дату в неправильном формате[{1}]", EventPlace, Ex.Message));
															}
														}

														if (BaseParser.HasOptionalAttribute(EItem.Value, "SortValue", typeof(long), EventPlace))
														{
															Event.Order = (long)(EItem.Value as Dictionary<string, object>)["SortValue"];
														}

														if (BaseParser.HasOptionalAttribute(EItem.Value, "Num", typeof(long), EventPlace))
														{
															Event.NumSort = (long)(EItem.Value as Dictionary<string, object>)["Num"];
														}

														// Blank or whitespace comments and TV channels are
														// ignored, leaving the event's existing value.
														if (BaseParser.HasOptionalAttribute(EItem.Value, "comment", typeof(string), EventPlace))
														{
															string Comment = Convert.ToString((EItem.Value as Dictionary<string, object>)["comment"]);
															if ((!String.IsNullOrWhiteSpace(Comment)))
															{
																Event.Comment = Comment;
															}
														}

														if (BaseParser.HasOptionalAttribute(EItem.Value, "tv_ch", typeof(string), EventPlace))
														{
															string TvChannel = Convert.ToString((EItem.Value as Dictionary<string, object>)["tv_ch"]);
															if ((!String.IsNullOrWhiteSpace(TvChannel)))
															{
																Event.TvChannel = TvChannel;
															}
														}

														if (BaseParser.HasOptionalAttribute(EItem.Value, "Status", typeof(long), EventPlace))
														{
															try
															{
																Event.Status = (SportEvent.EventStatus)(long)(EItem.Value as Dictionary<string, object>)["Status"];
															}
															catch (Exception)
															{
																throw new Exception(String.Format("поле на {0} спрашивает такой код статуса, которого еще не существует", EventPlace));
															}
														}

														if (BaseParser.HasOptionalAttribute(EItem.Value, "OnlyOrdinar", typeof(long), EventPlace))
														{
															// Only the value 1 sets the flag. Any other number,
															// such as 2, leaves it false.
															Event.IsOdinarsOnly = ((long)(EItem.Value as Dictionary<string, object>)["OnlyOrdinar"] == 1);
														}

														// The live calendar marks the events that are on the line
														// too (1): only those open the line's event screen.
														if (BaseParser.HasOptionalAttribute(EItem.Value, "IsExistsInOfflineEvents", typeof(long), EventPlace))
														{
															Event.IsExistsInOfflineEvents = ((long)(EItem.Value as Dictionary<string, object>)["IsExistsInOfflineEvents"] == 1);
														}

														Event.Parent = Championship;

														// A Groups value that is a list, rather than a keyed
														// object, is skipped without error. Otherwise it
														// must be a dictionary before ParseCommonExtrasLine
														// fills MainCoefficients.
														if ((EItem.Value as Dictionary<string, object>).ContainsKey("Groups")
															&& !((EItem.Value as Dictionary<string, object>)["Groups"] is List<object>))
														{
															if (BaseParser.HasOptionalAttribute(EItem.Value, "Groups", typeof(Dictionary<string, object>), EventPlace))
															{
																await ParseCommonExtrasLine(Event.MainCoefficients, (EItem.Value as Dictionary<string, object>)["Groups"] as Dictionary<string, object>, EventPlace, Event, e);
															}
														}
														// Runs even when no groups were parsed. It rebuilds
														// the coefficients by inserting them in ascending
														// Order, and a duplicate Id makes ToDictionary
														// throw, which drops the event.
														Event.MainCoefficients = Event.MainCoefficients.Values.OrderBy(i => i.Order).ToDictionary(i => i.Id);
														// Same handling as Groups, but for extra
														// coefficients.
														if ((EItem.Value as Dictionary<string, object>).ContainsKey("Extras")
															&& !((EItem.Value as Dictionary<string, object>)["Extras"] is List<object>))
														{
															if (BaseParser.HasOptionalAttribute(EItem.Value, "Extras", typeof(Dictionary<string, object>), EventPlace))
															{
																await ParseCommonExtrasLine(Event.ExtraCoefficients, (EItem.Value as Dictionary<string, object>)["Extras"] as Dictionary<string, object>, EventPlace, Event, e);
															}
														}
														Event.ExtraCoefficients = Event.ExtraCoefficients.Values.OrderBy(i => i.Order).ToDictionary(i => i.Id);
													}
													catch (Exception Ex)
													{
														// Only this event is lost. The remaining events of
														// the championship are still parsed.
														CallError.ProcessNotification(e.Url, Ex.Message);
													}
												}

												// Events are sorted once all are read, and the count
												// is taken after that.
												Championship.SortEvents();
												Championship.EventsCount = Championship.Events.Count;
											}
											catch (Exception Ex)
											{
												// A failed championship is reported, and the sport's
												// other championships continue.
												CallError.ProcessNotification(e.Url, Ex.Message);
											}
										}

										SportType.SortChampionships();
										// The sport's total is the sum of its championships'
										// counts. For example, championships with 3 and 5 events
										// give 8.
										SportType.EventsCount = SportType.Championships.Sum(i => i.Value.EventsCount);
									}
									catch (Exception Ex)
									{
										CallError.ProcessNotification(e.Url, Ex.Message);
									}
								}

								// SortSports returns a new ordered dictionary that replaces the
								// one built above.
								SportTypes = SportType.SortSports(SportTypes);
							}
						}
						catch (Exception Ex)
						{
							// Catches failures outside the per-item blocks, such as reading Sports
							// or sorting sports. The tree is discarded and recorded as a parse
							// error on e.
							Logging.Error(Ex.Message);
							SportTypes = null;
							e.Error = new CallError(CallError.ErrorTypes.Parse, 2, e.Url, Ex.Message);
						}
					}
				});
			}
			catch (Exception ex)
			{
				// Reached only if something escapes the delegate itself. Here _sportTypes is left
				// unchanged and no tree is returned.
				var Failed = new Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs(null, null);
				Failed.Success = false;
				Failed.Error = new CallError(CallError.ErrorTypes.ProgramLogic, CallError.ErrorCategories.ApplicationLogic, e.Url, ex.Message);
				return Failed;
			}
			// The cached tree is overwritten even when parsing failed, in which case it becomes
			// null.
			_sportTypes = SportTypes;
			var Result = new Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs(SportTypes, null);
			// e.Error covers both an error the call arrived with and a parse error set at 235.
			if (e.Error != null)
			{
				Result.Success = false;
				Result.Error = e.Error;
				return Result;
			}
			// A cancelled call gets the same successful result as a normal one.
			if (e.IsCanceled)
			{
				Result.Success = true;
				return Result;
			}
			Result.Success = true;
			return Result;
		}
		#endregion
	}
}
