/*
 * Fetches score data through a ScoresSource, turns the loosely typed reply dictionaries into a
 * sorted tree of sports, championships and events, and returns it as GetScoresCompletedEventArgs.
 * Calendar replies for a date go through OldParse; live replies go through NewParse, which also
 * collects removed item ids and marks whether the result is a snapshot. One static instance, built
 * by the static constructor, holds the source, and the public fetching methods are static and
 * reach it through mInstance. When the time-zone day shift is non-zero, a second calendar request
 * for the shifted date runs in parallel, and MergeScores keeps only the events that begin on the
 * requested date. Inside both parsers a faulty sport, championship or event is reported through
 * CallError.ProcessNotification and parsing moves on to the next item, while an error outside
 * those loops turns the whole reply into a parse error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Core.BL;
using Core.DL;

using System.Net.Http;

using Core.BL.Managers;
using System.Threading;
using System.Threading.Tasks;

namespace Core.DAL
{
    /// <summary>
    /// Works as a process-wide singleton: the static members create and use the one instance, and
    /// the protected constructor keeps other code from making more outside derived types.
    /// </summary>
    public class ScoresManager
    {
        #region Private members
        /// <summary>
        /// Created once by the static constructor before any static member runs, so the static
        /// methods can use it without a null check.
        /// </summary>
        static ScoresManager mInstance;
        /// <summary>
        /// Performs the actual network calls; this class only picks the request parameters and
        /// parses the replies.
        /// </summary>
        private Core.DL.ScoresSource ScoresSource;
        #endregion

        #region Static ctor
        /// <summary>
        /// Runs once per AppDomain, before the first use of any static member, so mInstance is
        /// ready for the first request.
        /// </summary>
        static ScoresManager()
        {
           mInstance = new ScoresManager();
        }

        /// <summary>
        /// Gives each instance its own data source; in practice only the singleton is built here.
        /// </summary>
        protected ScoresManager()
        {
            ScoresSource = new Core.DL.ScoresSource();
        }
        #endregion

        #region ParseOldType

        /// <summary>
        /// Parses a calendar reply into sports keyed by id, each holding championships and events,
        /// plus the reply's modify date. If the call already failed, it returns null sports, modify
        /// date 0 and the same error without touching the reply. If the sports array is absent,
        /// sports stays null, not empty.
        /// </summary>
        private Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs OldParse(ApiCallCompletedEventArgs args)
        {
            // Parsing is attempted only when the transport reported no error; otherwise the error
            // is passed through unchanged.
            if (args.Error == null)
            {
                try
                {
                    #region Проверяем составные части на наличие ошибок

                    Dictionary<long, SportType> sports =null;

                    // The sports block is optional; when it is missing or has the wrong type the
                    // result carries null sports, which callers must allow for.
                    if (BaseParser.HasOptionalAttribute(args.Reply, OldScoresParseHelper.BackendSportsArray, typeof(Dictionary<string, object>), OldScoresParseHelper.DictionaryItemType))
                    {
                        System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
                        // Requires an explicit UTC offset with a colon in the time text;
                        // ParseExact with that offset returns the value converted to local time.
                        const string dateFormat = "yyyy-MM-dd'T'HH:mm:sszzz";

                        // Sports are keyed by their backend id; a second sport with the same id
                        // throws in Add, and that sport's catch reports it and skips it.
                        sports = new Dictionary<long, SportType>();
                        var sportArray = args.Reply[OldScoresParseHelper.BackendSportsArray] as Dictionary<string, object>;

                        foreach (KeyValuePair<string, object> sport in sportArray)
                        {
                            // Each sport, championship and event has its own try, so one malformed
                            // entry is reported and the rest of the reply still parses.
                            try
                            {
                                string sportBlockDescription = string.Format(OldScoresParseHelper.BackendOneSportDescription, sport.Key);
                                BaseParser.CheckAttribute(sport.Value, OldScoresParseHelper.BackendSportIdAttribute, typeof(long), sportBlockDescription);
                                // CheckAttribute on the line above checks presence and type, so
                                // this unboxing cast is expected to succeed; if the check fails it
                                // throws and the sport is skipped.
                                long _sportId = (long)(sport.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportIdAttribute];
                                BaseParser.CheckAttribute(sport.Value, OldScoresParseHelper.BackendSportNameAttribute, typeof(string), sportBlockDescription);

                                SportType sportType = new SportType(
                                    sportIdd: _sportId,
                                    sportName: Convert.ToString((sport.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportNameAttribute])
                                );

                                // The sport goes into the result before its championships are
                                // read, so a later failure in this block still leaves the sport in
                                // the result.
                                sports.Add(_sportId, sportType);

                                // A locally configured order for popular sports takes precedence
                                // over the order the backend sends; without either, Order keeps
                                // its default value.
                                if (BetsManager.PopularSportsSortingOverride.ContainsKey(sportType.Id))
                                    sportType.Order = BetsManager.PopularSportsSortingOverride[sportType.Id];
                                else 
                                if (BaseParser.HasOptionalAttribute(sport.Value, OldScoresParseHelper.BackendSportOrderAttribute, typeof(long), sportBlockDescription))
                                    sportType.Order = (long)(sport.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportOrderAttribute];

                                #region Обрабатываем список чемпионатов в рамках вида спорта
                                // Unlike the live parser, a calendar sport must carry a
                                // championships block; without one the sport's catch reports the
                                // error.
                                BaseParser.CheckAttribute(sport.Value, OldScoresParseHelper.BackendChampionshipsArray, typeof(Dictionary<string, object>), sportBlockDescription);

                                Dictionary<string, object> championshipsArray = (sport.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendChampionshipsArray] as Dictionary<string,object>;
                                // The dictionary keys are used only to build error descriptions;
                                // the ids that matter come from each entry's id attribute.
                                foreach (KeyValuePair<string, object> champ in championshipsArray)
                                {
                                    try
                                    {
                                        // The description nests the sport description, so an error
                                        // message shows the whole path from sport to championship.
                                        string championshipBlockDescription = string.Format(OldScoresParseHelper.BackendOneChampionshipDescription, sportBlockDescription, champ.Key);

                                        BaseParser.CheckAttribute(champ.Value, OldScoresParseHelper.BackendChampionshipIdAttribute, typeof(long), championshipBlockDescription);
                                        long championshipId = (long)(champ.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendChampionshipIdAttribute];
                                        BaseParser.CheckAttribute(champ.Value, OldScoresParseHelper.BackendChampionshipNameAttribute, typeof(string), championshipBlockDescription);
                                        string championshipName = Convert.ToString((champ.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendChampionshipNameAttribute]);


                                        // The championship is given the sport as its parent; only
                                        // sortChampionships on that sport is called later, with no
                                        // explicit add in this method.
                                        Championship championship = new Championship(championshipId, championshipName, sportType);
                                        

                                        if (BaseParser.HasOptionalAttribute(champ.Value, OldScoresParseHelper.BackendChampionshipPopularityAttribute, typeof(long), championshipBlockDescription))
                                            championship.Popularity = (long)(champ.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendChampionshipPopularityAttribute];

                                        #region Обрабатываем список событий в рамках чемпионата

                                        // In the calendar format the events block is required; a
                                        // missing one throws here and skips the whole
                                        // championship.
                                        BaseParser.CheckAttribute(champ.Value, OldScoresParseHelper.BackendSportEvents, typeof(Dictionary<string, object>), championshipBlockDescription);
                                        {
                                            Dictionary<string, object> eventsArray = (champ.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEvents] as Dictionary<string, object>;

                                            // Events are read one by one, and each failure is
                                            // reported with its own sport/championship/event
                                            // description.
                                            foreach (KeyValuePair<string, object> sportEvent in eventsArray)
                                            {
                                                try
                                                {
                                                    string eventsBlockDescription = string.Format(OldScoresParseHelper.BackendSportEventDescription, championshipBlockDescription, sportEvent.Key);

                                                    BaseParser.CheckAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventIdAttribute, typeof(long), eventsBlockDescription);
                                                    long eventId = (long)(sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventIdAttribute];
                                                    BaseParser.CheckAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventT1Attribute, typeof(string), eventsBlockDescription);
                                                    string teamName1 = Convert.ToString((sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventT1Attribute]);
                                                    // The second team is optional, for example in events
                                                    // that list only one participant, and is passed as
                                                    // null when absent.
                                                    string teamName2 = (BaseParser.HasOptionalAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventT2Attribute, typeof(string), eventsBlockDescription) ?
                                                        Convert.ToString((sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventT2Attribute]) : null);

                                                    // The event receives its championship as parent; the
                                                    // optional fields below are filled in afterwards.
                                                    SportEvent evt = new SportEvent(eventId, teamName1, teamName2, championship);

                                                    if (BaseParser.HasOptionalAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventScoreAttribute, typeof(string), eventsBlockDescription))
                                                        evt.Score = Convert.ToString((sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventScoreAttribute]);
                                                    if (BaseParser.HasOptionalAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventAdditionalScoreAttribute, typeof(string), eventsBlockDescription))
                                                        evt.AdditionalScore = Convert.ToString((sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventAdditionalScoreAttribute]);
                                                    if (BaseParser.HasOptionalAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventCommentAttribute, typeof(string), eventsBlockDescription))
                                                        evt.Comment = Convert.ToString((sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventCommentAttribute]);
                                                    if (BaseParser.HasOptionalAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventIntermediateScoresAttribute, typeof(string), eventsBlockDescription))
                                                        evt.IntermediateScores = Convert.ToString((sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventIntermediateScoresAttribute]);

                                                    // The start time is required in the calendar format,
                                                    // unlike the live format where it is optional.
                                                    BaseParser.CheckAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventBeginTimeAttribute, typeof(string), eventsBlockDescription);

                                                    // Если сервер прислал дату в неправильном формате - кидаем исключение
                                                    try
                                                    {
                                                        // For example a value with an offset such as +03:00
                                                        // parses; one without the offset or with seconds
                                                        // missing throws FormatException.
                                                        evt.BeginTime = DateTime.ParseExact(Convert.ToString((sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventBeginTimeAttribute]), dateFormat, invariantCulture);
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // Rethrows with the event's description so the
                                                        // per-event catch reports which event had the bad
                                                        // date; the event's remaining fields are not read.
                                                        throw new Exception(string.Format(OldScoresParseHelper.BackendSportEventBeginTimeError, eventsBlockDescription, e.Message));
                                                    }

                                                    if (BaseParser.HasOptionalAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventNumSortAttribute, typeof(long), eventsBlockDescription))
                                                        evt.NumSort = (long)(sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventNumSortAttribute];

                                                    // Extra scores come as an ordered list, not a
                                                    // dictionary, because their order decides how they
                                                    // are grouped.
                                                    if (BaseParser.HasOptionalAttribute(sportEvent.Value, OldScoresParseHelper.BackendSportEventExtraScoresArray, typeof(List<object>), eventsBlockDescription))
                                                    {
                                                        // Tracks the group of the previous grouped entry so
                                                        // that consecutive entries with the same group name
                                                        // share one ExtraScoreGroup.
                                                        string lastGroupName = null;
                                                        string extrasBlockDescription = string.Format(OldScoresParseHelper.BackendExtraScoresDescription, eventsBlockDescription);
                                                        ExtraScoreGroup group = null;
                                                        string groupName = null;

                                                        // Each entry must have an id and a name; group and
                                                        // value are optional, with a missing value becoming
                                                        // an empty string.
                                                        foreach (object extra in (sportEvent.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventExtraScoresArray] as List<object>)
                                                        {
                                                            groupName = BaseParser.HasOptionalAttribute(extra, OldScoresParseHelper.BackendExtraScoreGroupAttribute, typeof(string), extrasBlockDescription) ?
                                                                Convert.ToString((extra as Dictionary<string, object>)[OldScoresParseHelper.BackendExtraScoreGroupAttribute]) : null;
                                                            // An empty string, not null, is used for a missing
                                                            // value, so consumers can display it directly.
                                                            string extraValue = BaseParser.HasOptionalAttribute(extra, OldScoresParseHelper.BackendExtraScoreValueAttribute, typeof(string), extrasBlockDescription) ?
                                                                Convert.ToString((extra as Dictionary<string, object>)[OldScoresParseHelper.BackendExtraScoreValueAttribute]) : "";

                                                            // These checks come after the optional reads, so a
                                                            // malformed entry throws here and ends the whole
                                                            // event through the per-event catch.
                                                            BaseParser.CheckAttribute(extra, OldScoresParseHelper.BackendExtraScoreIdAttribute, typeof(long), extrasBlockDescription);
                                                            BaseParser.CheckAttribute(extra, OldScoresParseHelper.BackendExtraScoreNameAttribute, typeof(string), extrasBlockDescription);

                                                            long extraId = (long)(extra as Dictionary<string, object>)[OldScoresParseHelper.BackendExtraScoreIdAttribute];
                                                            string extraName = Convert.ToString((extra as Dictionary<string, object>)[OldScoresParseHelper.BackendExtraScoreNameAttribute]);

                                                            // The new instance is not kept here; it reaches the
                                                            // event or group only through what its constructor
                                                            // does with the parent argument.
                                                            if (groupName == null)
                                                                new ExtraScoreSingle(extraId, extraName, extraValue, evt);
                                                            else
                                                            {
                                                                // Only a change of name opens a new group: A, A, B,
                                                                // A gives three groups, while A, null, A reuses the
                                                                // first A group because the ungrouped entry leaves
                                                                // lastGroupName unchanged.
                                                                if (lastGroupName != groupName)
                                                                {
                                                                    group = new ExtraScoreGroup(groupName, evt);
                                                                    lastGroupName = groupName;
                                                                }
                                                                new ExtraScoreSingle(extraId, extraName, extraValue, group);
                                                            }
                                                        }

                                                        // Stores the count after all entries are attached,
                                                        // so it reflects the event's top-level extras
                                                        // (singles plus groups), not the total number of
                                                        // entries.
                                                        evt.ExtrasCount = evt.ExtraScores.Count;
                                                    }
                                                    
                                                }
                                                catch (Exception e) { DL.CallError.ProcessNotification(args.Url, e.Message); }
                                            }
                                        }
                                        // Sorting runs after every event has been handled,
                                        // including when some of them failed.
                                        championship.SortEvents();
                                        #endregion
                                    }
                                    catch (Exception e) { DL.CallError.ProcessNotification(args.Url, e.Message); }
                                }
                                // Championship order is fixed only once all championships of this
                                // sport have been processed.
                                sportType.SortChampionships();
                                #endregion
                            }
                            catch (Exception e) { DL.CallError.ProcessNotification(args.Url, e.Message); }

                        }
                        // SortSports returns a dictionary rebuilt in the new order, so the
                        // variable is reassigned instead of sorted in place.
                        sports = Core.BL.SportType.SortSports(sports);
                    }
                    #endregion

                    // Stays 0 when the reply has no modify date; callers can pass that value back
                    // as md to request full data.
                    long modifyDate1 = 0;
                    if (BaseParser.HasOptionalAttribute(args.Reply, OldScoresParseHelper.BackendModifyDateAttribute, typeof(long), OldScoresParseHelper.DictionaryItemType))
                        modifyDate1 = (long)args.Reply[OldScoresParseHelper.BackendModifyDateAttribute];

                    // Reaching this point means no error outside the per-item handlers, so
                    // args.Error is still null.
                    return new Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs(sports, modifyDate1, args.Error);
                }
                catch (Exception e)
                {
                    // Errors here come from outside the per-item loops, for example a null sports
                    // array element; the whole reply is then treated as unparsable.
                    Logging.Error(e.Message);
                    args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, e.Message, null, null);
                    return new Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs(null, 0, args.Error);
                }
            }
            else
            {
                // Transport or API errors are returned unchanged with no sports and a zero modify
                // date.
                return new Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs(null, 0, args.Error);
            }
        }
        #endregion

        #region ParseNewType

        /// <summary>
        /// Parses a live reply, which may be either full or an incremental update. Besides the
        /// sports tree it reads the ids of removed items and the live modify date, and it marks the
        /// result as a snapshot when isSnapshot is true. Unlike OldParse it always returns through
        /// the single constructor call at the end, with sports left null only after a failed call
        /// or a parse error.
        /// </summary>
        private Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs NewParse(ApiCallCompletedEventArgs args, bool isSnapshot)
        {
            Dictionary<long, SportType> sports = null;
            List<long> removedItems = null;
            long modifyDate1 = 0;

            // With an error already set, sports, removedItems and modifyDate1 keep their null/0
            // start values and only the error goes out.
            if (args.Error == null)
            {
                try
                {
                    #region Проверяем составные части на наличие ошибок

                    System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
                    const string dateFormat = "yyyy-MM-dd'T'HH:mm:sszzz";

                    // Created before the sports check, so a successful reply without a sports
                    // block yields an empty dictionary, not null.
                    sports = new Dictionary<long, SportType>();

                    // An incremental update may contain no sports at all, for example when it only
                    // lists removed items.
                    if (BaseParser.HasOptionalAttribute(args.Reply, OldScoresParseHelper.BackendSportsArray, typeof(Dictionary<string, object>),OldScoresParseHelper.DictionaryItemType))
                    {
                        foreach (KeyValuePair<string, object> sport in (args.Reply[OldScoresParseHelper.BackendSportsArray] as Dictionary<string, object>))
                        {
                            try
                            {
                                string sportBlockDescription = string.Format(OldScoresParseHelper.BackendOneSportDescription, sport.Key);
                                BaseParser.CheckAttribute(sport.Value, OldScoresParseHelper.BackendSportIdAttribute, typeof(long), sportBlockDescription);
                                long _sportId = (long)(sport.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportIdAttribute];
                                BaseParser.CheckAttribute(sport.Value, OldScoresParseHelper.BackendSportNameAttribute, typeof(string), sportBlockDescription);

                                SportType sportType = new SportType(
                                    sportIdd: _sportId,
                                    sportName: Convert.ToString((sport.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportNameAttribute])
                                );

                                sports.Add(_sportId, sportType);

                                if (BetsManager.PopularSportsSortingOverride.ContainsKey(sportType.Id))
                                    sportType.Order = BetsManager.PopularSportsSortingOverride[sportType.Id];
                                else
                                    if (BaseParser.HasOptionalAttribute(sport.Value, OldScoresParseHelper.BackendSportOrderAttribute, typeof(long), sportBlockDescription))
                                        sportType.Order = (long)(sport.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportOrderAttribute];

                                #region Обрабатываем список чемпионатов в рамках вида спорта
                                BaseParser.CheckAttribute(sport.Value, OldScoresParseHelper.BackendChampionshipsArray, typeof(Dictionary<string, object>), sportBlockDescription);

                                foreach (KeyValuePair<string, object> champ in (sport.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendChampionshipsArray] as Dictionary<string,object>)
                                {
                                    try
                                    {
                                        // Live championships use their own description format,
                                        // which does not include the sport description.
                                        string championshipBlockDescription = string.Format(OldScoresParseHelper.BackendLiveChampionshipDescription, champ.Key);
                                        BaseParser.CheckAttribute(champ.Value, OldScoresParseHelper.BackendChampionshipIdAttribute, typeof(long), championshipBlockDescription);
                                        long championshipId= (long)(champ.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendChampionshipIdAttribute];
                                        BaseParser.CheckAttribute(champ.Value, OldScoresParseHelper.BackendChampionshipNameAttribute, typeof(string), championshipBlockDescription);
                                        string championshipName= Convert.ToString((champ.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendChampionshipNameAttribute]);
                                        
                                        Championship championship = new Championship(
                                            id: championshipId,
                                            name: championshipName,
                                            parent: sportType
                                        );

                                        if (BaseParser.HasOptionalAttribute(champ.Value, OldScoresParseHelper.BackendChampionshipPopularityAttribute, typeof(long), championshipBlockDescription))
                                            championship.Popularity = (long)(champ.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendChampionshipPopularityAttribute];

                                        #region Обрабатываем список событий в рамках чемпионата

                                        // Unlike the calendar parser, a live championship may
                                        // arrive without events and is still kept.
                                        if (BaseParser.HasOptionalAttribute(champ.Value, OldScoresParseHelper.BackendSportEvents, typeof(Dictionary<string, object>), championshipBlockDescription))
                                        {

                                            foreach (KeyValuePair<string, object> evt in (champ.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEvents] as Dictionary<string, object>)
                                            {
                                                try
                                                {
                                                    string eventBlockDescription = string.Format(OldScoresParseHelper.BackendSportEventDescription, championshipBlockDescription, evt.Key);

                                                    BaseParser.CheckAttribute(evt.Value, OldScoresParseHelper.BackendSportEventIdAttribute, typeof(long), eventBlockDescription);
                                                    long _eventId = (long)(evt.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventIdAttribute];
                                                    BaseParser.CheckAttribute(evt.Value, OldScoresParseHelper.BackendSportEventT1Attribute, typeof(string), eventBlockDescription);
                                                    string eventName1= Convert.ToString((evt.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventT1Attribute]);
                                                    string eventName2= BaseParser.HasOptionalAttribute(evt.Value, OldScoresParseHelper.BackendSportEventT2Attribute, typeof(string), eventBlockDescription) ?
                                                        Convert.ToString((evt.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventT2Attribute]) : null;

                                                    SportEvent sportEvent = new SportEvent(_eventId, eventName1, eventName2, championship);

                                                    // Status is required; values 0, 1 and 2 map to
                                                    // paused, running and finished.
                                                    BaseParser.CheckAttribute(evt.Value, OldScoresParseHelper.BackendSportEventStatusAttribute, typeof(long), eventBlockDescription);

                                                    // Any other status value leaves Status at its
                                                    // default instead of throwing.
                                                    switch ((long)(evt.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventStatusAttribute])
                                                    {
                                                        case 0: sportEvent.Status = SportEvent.EventStatus.Paused; break;
                                                        case 1: sportEvent.Status = SportEvent.EventStatus.Running; break;
                                                        case 2: sportEvent.Status = SportEvent.EventStatus.Finished; break;
                                                    }

                                                    if (BaseParser.HasOptionalAttribute(evt.Value, OldScoresParseHelper.BackendSportEventScoreAttribute, typeof(string), eventBlockDescription))
                                                        sportEvent.Score = Convert.ToString((evt.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventScoreAttribute]);
                                                    if (BaseParser.HasOptionalAttribute(evt.Value, OldScoresParseHelper.BackendLiveSportEventCommentAttribute, typeof(string), eventBlockDescription))
                                                        sportEvent.Comment = Convert.ToString((evt.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendLiveSportEventCommentAttribute]);
                                                    if (BaseParser.HasOptionalAttribute(evt.Value, OldScoresParseHelper.BackendLiveSportEventIntermediateScoresAttribute, typeof(string), eventBlockDescription))
                                                        sportEvent.IntermediateScores = Convert.ToString((evt.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendLiveSportEventIntermediateScoresAttribute]);
                                                    if (BaseParser.HasOptionalAttribute(evt.Value, OldScoresParseHelper.BackendSportEventStatLinkAttribute, typeof(string), eventBlockDescription))
                                                        sportEvent.StatLink = Convert.ToString((evt.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendSportEventStatLinkAttribute]);
                                                    // The live start time is optional; when present it
                                                    // must match the same format, and a bad value skips
                                                    // the event through the per-event catch.
                                                    if (BaseParser.HasOptionalAttribute(evt.Value, OldScoresParseHelper.BackendLiveSportEventBeginTimeAttribute, typeof(string), eventBlockDescription))
                                                    {
                                                        try
                                                        {
                                                            sportEvent.BeginTime = DateTime.ParseExact(Convert.ToString((evt.Value as Dictionary<string, object>)[OldScoresParseHelper.BackendLiveSportEventBeginTimeAttribute]), dateFormat, invariantCulture);
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            throw new Exception(string.Format(OldScoresParseHelper.BackendLiveSportEventBeginTimeError, eventBlockDescription, e.Message));
                                                        }
                                                    }
                                                }
                                                catch (Exception e) { DL.CallError.ProcessNotification(args.Url, e.Message); }
                                            }
                                        }
                                        championship.SortEvents();
                                        #endregion
                                    }
                                    catch (Exception e) { DL.CallError.ProcessNotification(args.Url, e.Message); }
                                }
                                sportType.SortChampionships();
                                #endregion
                            }
                            catch (Exception e) { DL.CallError.ProcessNotification(args.Url, e.Message); }
                        }
                        sports = Core.BL.SportType.SortSports(sports);
                    }
                    
                    // Removed items are ids of entries that the client should drop from earlier
                    // data; only incremental replies are expected to send them.
                    if (BaseParser.HasOptionalAttribute(args.Reply, OldScoresParseHelper.BackendRemovedItemsArray, typeof(List<object>),OldScoresParseHelper.DictionaryItemType))
                    {
                        removedItems = new List<long>();

                        // Each element is unboxed straight to long, so anything other than a boxed
                        // long throws InvalidCastException and the outer catch turns the whole
                        // reply into a parse error.
                        foreach (long removed in (args.Reply[OldScoresParseHelper.BackendRemovedItemsArray] as List<object>))
                            removedItems.Add(removed);

                    }

                    // The live modify date uses its own attribute, not the calendar one.
                    if (BaseParser.HasOptionalAttribute(args.Reply, OldScoresParseHelper.BackendLiveModifyDateAttribute, typeof(long), OldScoresParseHelper.DictionaryItemType))
                        modifyDate1 = (long)args.Reply[OldScoresParseHelper.BackendLiveModifyDateAttribute];
                      
                    #endregion
                }
                catch (Exception e)
                {
                    // Clears the partial results so a failed parse never returns half-built data
                    // next to the error.
                    Logging.Error(e.Message);
                    sports = null;
                    removedItems = null;
                    args.Error = new CallError(CallError.ErrorTypes.Parse, 2L, args.Url, e.Message, null, null);
                }
            }

            // Always builds the result, whether the call succeeded, failed at transport level or
            // failed in parsing.
            Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs res = new Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs(sports, removedItems, modifyDate1, args.Error);
            // Tells the consumer whether to replace its data or apply the result as changes to
            // what it already has.
            res.SetIsSnapshot(isSnapshot);

            return res;
        }

        #endregion

        #region Получение живых счетов


        /// <summary>
        /// Requests live scores changed since md. A request with md 0 returns a full snapshot; a
        /// non-zero md returns changes unless the reply signals that a full snapshot is required,
        /// in which case a second request with md 0 is made.
        /// </summary>
        public static async System.Threading.Tasks.Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs> GetLiveScoresTaskAsync(System.Threading.CancellationToken token, long md, string LangIso3)
        {

            ApiCallCompletedEventArgs apiReply = await mInstance.ScoresSource.GetLiveScoresTask(token, md, LangIso3);
            // When no snapshot is demanded, the result counts as a snapshot only if md was 0,
            // because only then was full data requested.
            if (!BaseParser.IsSnapshotRequestNedded(apiReply)) return mInstance.NewParse(apiReply, md == 0);
            else
            {
                // The retry passes md 0, so the second reply is always full and marked as a
                // snapshot.
                apiReply = await mInstance.ScoresSource.GetLiveScoresTask(token, 0, LangIso3);
                return mInstance.NewParse(apiReply, true);
            }
        }

     

        #endregion

        #region Получение календаря на дату 

        /// <summary>
        /// Fetches the calendar for one date without any day-shift handling or caching and parses
        /// it with the calendar parser.
        /// </summary>
        public static async System.Threading.Tasks.Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs> GetScoresTaskAsync(System.Threading.CancellationToken token, DateTime dtDate, long md, string LangIso3)
        {

            ApiCallCompletedEventArgs apiReply = await mInstance.ScoresSource.GetScoresTask(token, dtDate, md, LangIso3);
            return mInstance.OldParse(apiReply);
        }

        #endregion

        #region Получение календаря на две даты (день и ночь)
        /// <summary>
        /// Fetches the calendar for a date and, when the current day shift is non-zero and the date
        /// is before today, also the shifted date, then optionally caches each result and merges
        /// them. md1 goes with the requested date and md2 with the shifted date.
        /// </summary>
        public static async System.Threading.Tasks.Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs> GetScoresTaskAsync(System.Threading.CancellationToken token, DateTime date, long md1, long md2, string LangIso3, bool CacheResult = true)
        {

            // The helper holds the parameters and the task list shared by both background tasks
            // and by the wait step.
            var helper = new ParallelRequestHelper()
            {
                token = token,
                date = date,
                md1 = md1,
                LangIso3 = LangIso3,
                md2 = md2,
                taskList = new List<System.Threading.Tasks.Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs>>(),
            };

            // Created and then started explicitly so it is in taskList, at index 0, before the
            // second task can be added.
            Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs> t1 = new Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs>(helper.DoRequest1);
            helper.taskList.Add(t1);
            t1.Start();

            // With no day shift the requested day matches the backend day, so one request is
            // enough.
            if (Core.BL.Managers.TimeZoneManager.CurrentDayShift != 0)
            {
                DateTime dtDate2 = helper.date.Date;
                // Only past dates get the second request; for today or a future date only the
                // first task runs.
                if (dtDate2 < DateTime.Now.Date)
                {
                    Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs> t2 = new Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs>(() =>
                    {
                        // For example with a shift of -1 the second request covers the previous
                        // backend day, whose events may begin on the requested local date.
                        DateTime date2 = helper.date.AddDays(Core.BL.Managers.TimeZoneManager.CurrentDayShift);
                        Task<ApiCallCompletedEventArgs> task = mInstance.ScoresSource.GetScoresTask(helper.token, date2, helper.md2, helper.LangIso3);

                        // Blocks this pool thread until the network call ends; the outer method
                        // stays asynchronous because it awaits the wait step.
                        task.Wait();

                        return mInstance.OldParse(task.Result);
                    });

                    helper.taskList.Add(t2);
                    t2.Start();
                }
            }

            // WaitAll runs on another thread so the caller is not blocked; if a task faulted, the
            // AggregateException surfaces here.
            await System.Threading.Tasks.Task.Factory.StartNew(helper.Parallel);

         
            // Callers pass false to skip the database write, for example when the data should not
            // replace cached data.
            if (CacheResult == true)
            {
                // Index 0 always holds the requested date's result; it is cached under that date
                // for the current language.
                if (helper.taskList.Count > 0 && helper.taskList[0].Result.NewOrModifiedItems.Count > 0)
                    Core.BL.Managers.CachingManager.CacheScoresToDataBase(helper.taskList[0].Result, helper.date, Core.DL.LanguageMapper.CurrentLanguage);
                // Index 1 exists only when the second request ran, and is cached under the shifted
                // date it was requested for.
                if (helper.taskList.Count > 1 && helper.taskList[1].Result.NewOrModifiedItems.Count > 0)
                    Core.BL.Managers.CachingManager.CacheScoresToDataBase(helper.taskList[1].Result, helper.date.AddDays(Core.BL.Managers.TimeZoneManager.CurrentDayShift), Core.DL.LanguageMapper.CurrentLanguage);
            }

            // With a day shift the result is always merged, even when only one task ran; the merge
            // then filters the single result to events on the requested date.
            if (Core.BL.Managers.TimeZoneManager.CurrentDayShift != 0)
                return await ScoresManager.MergeScores(helper.taskList[0].Result, helper.taskList.Count > 1 ? helper.taskList[1].Result : null, helper.date);
            else
                return helper.taskList[0].Result;

        }


        #region вспомогательные классы к параллельному сбору календаря с последующим сливом данных при переходе через полночь


        /// <summary>
        /// Holds the request parameters for the background tasks and the list that the caching and
        /// merging steps read by index.
        /// </summary>
        class ParallelRequestHelper
        {
            public System.Threading.CancellationToken token;
            public DateTime date;
            public long md1;
            public string LangIso3;
            public long md2;
            public List<System.Threading.Tasks.Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs>> taskList;

            /// <summary>
            /// Runs synchronously on a pool thread: starts the request for the requested date with
            /// md1, waits for it and parses the reply.
            /// </summary>
            public Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs DoRequest1()
            {
                var task = mInstance.ScoresSource.GetScoresTask(token, date, md1, LangIso3);
                task.Wait();
                return mInstance.OldParse(task.Result);
            }

            /// <summary>
            /// Waits for every task added so far; tasks added after the array snapshot would not be
            /// waited for.
            /// </summary>
            public void Parallel()
            {
                var tArray = this.taskList.ToArray();
                System.Threading.Tasks.Task.WaitAll(tArray);
            }
        }

        #endregion
        #endregion

        #region Склеивание данных для нового календара при переходе через полночь

        /// <summary>
        /// Copies events from q into aDic when their begin date matches r, building missing sports
        /// and championships. It does nothing when q is null, q has an error or aDic is null. When
        /// s is true it also reorders the events and championships inside q.
        /// </summary>
        private static void FillDict(Dictionary<long, SportType> aDic, Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs q, DateTime r, bool s = false)
        {
            // A failed result contributes no events; its error is handled separately by
            // MergeScores.
            if (q != null && q.Error == null)
            {
                if (aDic != null)
                {
                    // Reads NewOrModifiedItems directly, so a successful result is expected to
                    // carry a non-null sports dictionary.
                    foreach (SportType sport in q.NewOrModifiedItems.Values)
                    {
                        foreach (Championship championship in sport.Championships.Values)
                        {
                            foreach (SportEvent evt in championship.Events.Values)
                            {
                                // Only the date part is compared: an event at 23:30 on the
                                // requested day is kept, one at 00:10 on the next day is dropped.
                                if (evt.BeginTime.Date == r.Date)
                                {
                                    // The nested checks add each missing level before the event is
                                    // inserted, so lookups below never miss.
                                    if (aDic.ContainsKey(sport.Id))
                                    {
                                        if (aDic[sport.Id].Championships.ContainsKey(championship.Id))
                                        {
                                            // An event already present with the same id is
                                            // replaced, so the second call to this method wins
                                            // over the first for duplicate events.
                                            if (aDic[sport.Id].Championships[championship.Id].Events.ContainsKey(evt.Id))
                                                aDic[sport.Id].Championships[championship.Id].Events[evt.Id] = evt;
                                            else
                                                aDic[sport.Id].Championships[championship.Id].Events.Add(evt.Id, evt);
                                        }
                                        else
                                        {
                                            // The new championship copies only id and name, so
                                            // values such as popularity are not carried over.
                                            aDic[sport.Id].Championships.Add(championship.Id,
                                                new Championship(
                                                    id: championship.Id,
                                                    name: championship.Name,
                                                    parent: sport
                                                )
                                            );
                                            aDic[sport.Id].Championships[championship.Id].Events.Add(evt.Id, evt);
                                        }
                                    }
                                    else
                                    {
                                        // A new sport copies only id and name, so an order set on
                                        // the source sport is not carried over.
                                        aDic.Add(sport.Id, new SportType(sport.Id,sport.Name));
                                        aDic[sport.Id].Championships.Add(championship.Id,
                                            new Championship(championship.Id, championship.Name, sport)
                                        );
                                        aDic[sport.Id].Championships[championship.Id].Events.Add(evt.Id, evt);
                                    }
                                }
                            }
                            // Sorts the source championship's events by start time; this runs once
                            // per championship, whether or not any of its events matched.
                            if (s)
                                championship.Events = championship.Events.Values.OrderBy(a => a.BeginTime).ToDictionary(a => a.Id);

                        }
                        if (s)
                        sport.Championships = sport.Championships.Values.OrderBy(a => a.Name).ToDictionary(a => a.Id);
                    }
                    if (s)
                    aDic = aDic.Values.OrderBy(a => a.Name).ToDictionary(a => a.Id);
                }
            }
        }
        /// <summary>
        /// Combines two calendar results into one dictionary of events that begin on date. The
        /// first error found, checking scores1 before scores2, is passed on, and the modify date is
        /// the larger of the two.
        /// </summary>
        public static async System.Threading.Tasks.Task<Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs> MergeScores(Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs scores1, Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs scores2, DateTime date)
        {
            var result = await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Dictionary<long, SportType> aDic = new Dictionary<long, SportType>();

                CallError _error= null;

                // Reporting an error does not stop the merge; FillDict still adds events from the
                // result that has no error.
                if (scores1 != null &&  scores1.Error!=null)
                    _error = scores1.Error;
                else if (scores2 != null &&  scores2.Error!=null)
                    _error =  scores2.Error;
                            

                // scores1 is filled first, so for an event id present in both results the object
                // from scores2 is the one kept.
                FillDict(aDic, scores1 != null ? scores1 : null, date);
                FillDict(aDic, scores2 != null ? scores2 : null, date, true);



                // Takes the larger modify date, treating a missing second result as 0, so the next
                // request asks for changes after the newest data seen.
                return new Core.BL.Managers.ScoresManager.GetScoresCompletedEventArgs(aDic, Math.Max(scores1.ScoresModifyDate1, scores2 != null ? scores2.ScoresModifyDate1 : 0), _error);
            });

            return result;

        }
        #endregion
    }
    
}
