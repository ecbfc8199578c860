/*
 * Merges a batch of sports, keyed by id, into the NewOrModifiedItems tree of sports, championships
 * and events. Entries not yet known are added, and known ones are updated field by field. Under a
 * lock on UnknownEventsIds, the code queues the ids of events that arrive without a name, plus one
 * event id for each sport or championship added without a name. If
 * NeedsUnknownEventNamesProcessing holds, it then starts a background task running
 * ProcessUnknownEvents. Afterwards it prunes and sorts the tree, then applies coefficients
 * buffered in UnknownCoeffsBufferDictionary to events now present; any exception abandons the
 * merge and triggers a socket reset and a changes request.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.BL
{
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        /// <summary>
        /// keepCoefficients applies only to events that already exist: true keeps their current
        /// main and extra coefficients and ExtrasCount, while false takes the incoming ones.
        /// </summary>
        private void MergeSportsIntoItems(Dictionary<long, SportType> sports, bool keepCoefficients)
        {
            try
            {
                var items = NewOrModifiedItems;
                // The loop enumerates a copy, so adding to the target dictionaries inside it
                // cannot break the enumeration, even when a source collection is also the target.
                foreach (var sportPair in sports.ToDictionary(k => k.Key, k => k.Value))
                {
                    if (!items.ContainsKey(sportPair.Key))
                    {
                        items.Add(sportPair.Key, sportPair.Value);
                        lock (UnknownEventsIds)
                        {
                            // AddRange queues every unnamed event of the new sport without a
                            // duplicate check, unlike the single adds below, which test Contains
                            // first.
                            UnknownEventsIds.AddRange(sportPair.Value.Championships.Values.SelectMany(k => k.Events.Values).Where(k => string.IsNullOrEmpty(k.Name)).Select(k => k.Id));
                            if (string.IsNullOrEmpty(sportPair.Value.Name))
                            {
                                // An unnamed sport queues the id of the first event of its first
                                // championship, named or not, provided both exist; for example, a
                                // sport with championship A holding events 7 and 9 queues 7.
                                if (sportPair.Value.Championships != null && sportPair.Value.Championships.Count > 0 && sportPair.Value.Championships.First().Value.Events != null && sportPair.Value.Championships.First().Value.Events.Count > 0)
                                {
                                    var firstEvent = sportPair.Value.Championships.First().Value.Events.First();

                                    if (!UnknownEventsIds.Contains(firstEvent.Value.Id))
                                    {
                                        UnknownEventsIds.Add(firstEvent.Value.Id);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        var sport = items[sportPair.Key];
                        if (!string.IsNullOrEmpty(sportPair.Value.Name))
                        {
                            sport.Name = sportPair.Value.Name;
                        }
                        // Same copy-then-enumerate pattern as the sport loop, applied one level
                        // down.
                        foreach (var championshipPair in sportPair.Value.Championships.ToDictionary(k => k.Key, k => k.Value))
                        {
                            if (!sport.Championships.ContainsKey(championshipPair.Key))
                            {
                                // Parent is set here so the added championship points at the
                                // stored sport rather than whichever object it arrived under.
                                championshipPair.Value.Parent = sport;
                                sport.Championships.Add(championshipPair.Key, championshipPair.Value);

                                lock (UnknownEventsIds)
                                {
                                    UnknownEventsIds.AddRange(championshipPair.Value.Events.Values.Where(k => string.IsNullOrEmpty(k.Name))
                                        .Select(k => k.Id));

                                    // An unnamed championship likewise queues its first event's
                                    // id, even if that event has a name.
                                    if (string.IsNullOrEmpty(championshipPair.Value.Name))
                                    {
                                        if (championshipPair.Value.Events != null && championshipPair.Value.Events.Count > 0)
                                        {
                                            var firstEventId = championshipPair.Value.Events.Values.First().Id;

                                            if (!UnknownEventsIds.Contains(firstEventId))
                                            {
                                                UnknownEventsIds.Add(firstEventId);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                var championship = sport.Championships[championshipPair.Key];
                                if (!string.IsNullOrEmpty(championshipPair.Value.Name))
                                {
                                    championship.Name = championshipPair.Value.Name;
                                }

                                foreach (var eventPair in championshipPair.Value.Events.ToDictionary(k => k.Key, k => k.Value))
                                {
                                    if (!championship.Events.ContainsKey(eventPair.Key))
                                    {
                                        // A new event is reparented to the stored championship
                                        // before being added.
                                        eventPair.Value.Parent = championship;
                                        championship.Events.Add(eventPair.Key, eventPair.Value);
                                        if (string.IsNullOrEmpty(eventPair.Value.Name))
                                        {
                                            lock (UnknownEventsIds)
                                            {
                                                if (!UnknownEventsIds.Contains(eventPair.Key))
                                                {
                                                    UnknownEventsIds.Add(eventPair.Key);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var existing = championship.Events[eventPair.Key];
                                        var remote = eventPair.Value;
                                        // Home and Away keep the stored value unless it is empty;
                                        // for example, stored "" and incoming "A" gives "A", while
                                        // stored "B" and incoming "C" gives "B".
                                        var home = String.IsNullOrEmpty(existing.Home) ? remote.Home : existing.Home;
                                        var away = String.IsNullOrEmpty(existing.Away) ? remote.Away : existing.Away;

                                        existing.AdditionalTime = remote.AdditionalTime;
                                        existing.IsOdinarsOnly = remote.IsOdinarsOnly;
                                        existing.StartTimeStamp = remote.StartTimeStamp;
                                        // These are captured now because, after existing is
                                        // reassigned to remote below, the stored values are no
                                        // longer reachable through it.
                                        var mainCoefficients = existing.MainCoefficients;
                                        var extraCoefficients = existing.ExtraCoefficients;
                                        var extrasCount = existing.ExtrasCount;
                                        var statLink = existing.StatLink;
                                        // The modify dates are written onto remote because remote
                                        // becomes the stored event: if the value changed, the date
                                        // is the current time; otherwise the previous date is
                                        // carried over.
                                        if (existing.Score != remote.Score)
                                        {
                                            remote.ScoreModifyDate = System.DateTime.Now;
                                        }
                                        else
                                        {
                                            remote.ScoreModifyDate = existing.ScoreModifyDate;
                                        }
                                        if (existing.AdditionalScore != remote.AdditionalScore)
                                        {
                                            remote.AdditionalScoreModifyDate = System.DateTime.Now;
                                        }
                                        else
                                        {
                                            remote.AdditionalScoreModifyDate = existing.AdditionalScoreModifyDate;
                                        }
                                        if (existing.IntermediateScores != remote.IntermediateScores)
                                        {
                                            remote.IntermediateScoresModifyDate = System.DateTime.Now;
                                        }
                                        else
                                        {
                                            remote.IntermediateScoresModifyDate = existing.IntermediateScoresModifyDate;
                                        }

                                        existing.AdditionalScore = remote.AdditionalScore;
                                        existing.Score = remote.Score;
                                        existing.IntermediateScores = remote.IntermediateScores;

                                        existing.TvChannel = remote.TvChannel;
                                        // remote needs the stored championship as Parent, since it
                                        // replaces the stored event below.
                                        remote.Parent = championship;
                                        existing.ShowVideo = remote.ShowVideo;

                                        existing.BeginTime = remote.BeginTime;
                                        existing.Duration = remote.Duration;
                                        existing.TimeType = remote.TimeType;
                                        existing.CurrentMinute = remote.CurrentMinute;
                                        existing.Order = remote.Order;
                                        existing.BeginTimeUnixtimestamp = remote.BeginTimeUnixtimestamp;
                                        existing.Comment = remote.Comment;
                                        existing.Number = remote.Number;
                                        existing.BettingStatus = remote.BettingStatus;
                                        existing.IsOnline = remote.IsOnline;
                                        existing.Status = remote.Status;

                                        existing = remote;
                                        // An empty incoming StatLink falls back to the one saved
                                        // earlier.
                                        if (string.IsNullOrEmpty(remote.StatLink))
                                        {
                                            existing.StatLink = statLink;
                                        }
                                        if (keepCoefficients)
                                        {
                                            existing.MainCoefficients = mainCoefficients;
                                            existing.ExtraCoefficients = extraCoefficients;
                                            existing.ExtrasCount = extrasCount;
                                        }
                                        // The Home and Away values resolved above are applied
                                        // last, so they win over whatever remote carried.
                                        existing.Home = home;
                                        existing.Away = away;
                                        // The dictionary slot now holds the incoming instance with
                                        // the preserved values applied.
                                        championship.Events[eventPair.Key] = existing;
                                    }
                                }
                            }
                        }
                    }
                }
                if (NeedsUnknownEventNamesProcessing)
                {
                    // The condition is checked again under the lock, so callers that passed the
                    // first check concurrently re-evaluate it before creating and starting a task.
                    lock (UnknownEventsIds)
                    {
                        if (NeedsUnknownEventNamesProcessing)
                        {
                            UnknownEventNamesProccessTask = new Task(new Action(ProcessUnknownEvents));
                            UnknownEventNamesProccessTask.Start();
                        }
                    }
                }

                foreach (var sportType in items.Values.ToList())
                {
                    foreach (var champ in sportType.Championships.Values.ToList())
                    {
                        if (champ.Events.Count > 0)
                        {
                            // Ids are materialised with ToList so removing from champ.Events
                            // inside the loop does not modify the collection being enumerated.
                            foreach (var eventId in champ.Events.Values.Where(l => l.StartTimeStamp < DateTime.MinValue).Select(l => l.Id).ToList())
                            {
                                champ.Events.Remove(eventId);

                                // Buffered coefficients for a removed event are discarded with it,
                                // so the buffer pass below cannot apply them.
                                UnknownCoeffsBufferDictionary.Remove(eventId);
                            }
                            champ.SortEvents();
                        }
                    }
                    if (sportType.Championships.Count > 0)
                    {
                        // Championships left without events, including ones emptied by the pass
                        // above, are removed before sorting.
                        foreach (var championshipId in sportType.Championships.Values.Where(k => k.Events.Count == 0).Select(k => k.Id).ToList())
                        {
                            sportType.Championships.Remove(championshipId);
                        }
                        sportType.SortChampionships();
                    }
                }

                // Sports are pruned last, so a sport whose championships were all removed just now
                // is dropped too.
                foreach (var sportId in items.Values.Where(j => j.Championships.Count == 0).Select(j => j.Id).ToList())
                {
                    items.Remove(sportId);
                }

                SportType.SortSports(items);
                // Sports are ordered by Order, then Name; for example, Order 1 "Tennis" comes
                // before Order 1 "Volleyball", and both come before Order 2. Duplicate Ids would
                // make ToDictionary throw into the catch.
                items = items.Values.OrderBy(l => l.Order).ThenBy(l => l.Name).ToDictionary(l => l.Id);

                if (UnknownCoeffsBufferDictionary.Count > 0)
                {
                    // Only events present after pruning are matched, and the list is materialised
                    // before buffer entries are removed inside the loop.
                    foreach (var sportEvent in items.Values.SelectMany(j => j.Championships.Values).SelectMany(j => j.Events.Values).Where(l => UnknownCoeffsBufferDictionary.ContainsKey(l.Id)).ToList())
                    {
                        if (UnknownCoeffsBufferDictionary.ContainsKey(sportEvent.Id))
                        {
                            // ??= gives an event with null coefficient dictionaries an empty one
                            // to merge into.
                            MargeGroupContainer(sportEvent.MainCoefficients ??= new Dictionary<long, SportEvent.GroupsContainer>(), UnknownCoeffsBufferDictionary[sportEvent.Id].Mains);
                            MargeGroupContainer(sportEvent.ExtraCoefficients ??= new Dictionary<long, SportEvent.GroupsContainer>(), UnknownCoeffsBufferDictionary[sportEvent.Id].Extras);
                            // ExtrasCount is overwritten from the buffered extras regardless of
                            // keepCoefficients; for example, 3 buffered extra groups give 3, and
                            // null gives 0.
                            sportEvent.ExtrasCount = UnknownCoeffsBufferDictionary[sportEvent.Id].Extras == null ? 0 : UnknownCoeffsBufferDictionary[sportEvent.Id].Extras.Count;
                            // Each buffered entry is applied once and then dropped.
                            UnknownCoeffsBufferDictionary.Remove(sportEvent.Id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the merge, such as a duplicate key, ends here. Changes
                // already made to the tree are not undone before the reset calls and the changes
                // request.
                System.Console.WriteLine(ex.StackTrace);
                ResetSocketState();
                HttpModifyDate = 0;
                OnGetChangesNeeded();
            }
        }
    }
}
