/*
 * Turns the groups part of a parsed event reply into GroupsContainer objects, then gives the
 * containers a running LocalOrder, and also wraps two other reply sources into their
 * completed-event args. ParseGroupsAsync handles one group at a time: a group whose dictionary has
 * the i.a(31998) entry is tabular and fills its rows once per subgroup, and any other group fills
 * its rows once from its own i.a(18789) dictionary. A group that fails to parse is reported
 * through CallError and skipped, and the loop goes on with the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json;

namespace Core.DAL
{
    public partial class BetsManager
    {
        #region Private
        async Task ParseGroupsAsync(Dictionary<string, object> data, string parentErrorData, SportEvent sportEvent, Dictionary<long, SportEvent.GroupsContainer> groups, BaseApiCallCompletedEventArgs args)
        {
            // The outer await gets the Task that the async lambda returns, and the inner await
            // waits until the work on the thread pool is done, so the caller resumes only after
            // all groups are parsed and ordered.
            await await Task.Factory.StartNew<Task>(async () =>
            {
                foreach (var group in data)
                {
                    try
                    {
                        // Each group gets its own error context, made from the parent context and
                        // the group key, and later messages use it to point at the failing group.
                        string errorData = string.Format(global::i.a(32025), parentErrorData, group.Key);
                        BaseParser.CheckAttribute(group.Value, global::i.a(19387), typeof(string), errorData);
                        long order = 0;
                        if (BaseParser.HasOptionalAttribute(group.Value, global::i.a(30141), typeof(long), errorData))
                        {
                            order = (long)(group.Value as Dictionary<string, object>)[global::i.a(30141)];
                        }

                        // The group key must parse as a long; if it doesn't, the exception is
                        // caught below and that group is skipped.
                        var groupsContainer = new SportEvent.GroupsContainer(long.Parse(group.Key), Convert.ToString((group.Value as Dictionary<string, object>)[global::i.a(19387)]), order, sportEvent);
                        if (BaseParser.HasOptionalAttribute(group.Value, global::i.a(32001), typeof(long), errorData))
                        {
                            groupsContainer.SubEvId = (long)(group.Value as Dictionary<string, object>)[global::i.a(32001)];
                        }
                        // Dictionary.Add throws on an Id that is already present, so a duplicate
                        // group is reported and left out.
                        groups.Add(groupsContainer.Id, groupsContainer);

                        if (BaseParser.HasOptionalAttribute(group.Value, global::i.a(31998), typeof(Dictionary<string, object>), errorData))
                        {
                            // A tabular group must carry a long under i.a(31989); that value, not
                            // the group Id, becomes the event id for every subgroup's rows.
                            BaseParser.CheckAttribute(group.Value, global::i.a(31989), typeof(long), errorData);
                            long subEventId = (long)(group.Value as Dictionary<string, object>)[global::i.a(31989)];
                            groupsContainer.IsTabular = true;

                            foreach (var subGroup in (group.Value as Dictionary<string, object>)[global::i.a(31998)] as Dictionary<string, object>)
                            {
                                string subErrorData = string.Format(global::i.a(32064), errorData, subGroup.Key);
                                BaseParser.CheckAttribute(subGroup.Value, global::i.a(18789), typeof(Dictionary<string, object>), subErrorData);
                                string name = null;
                                long? subOrder = null;
                                if (BaseParser.HasOptionalAttribute(subGroup.Value, global::i.a(19387), typeof(string), errorData))
                                {
                                    name = Convert.ToString((subGroup.Value as Dictionary<string, object>)[global::i.a(19387)]);
                                }
                                if (BaseParser.HasOptionalAttribute(subGroup.Value, global::i.a(32045), typeof(string), errorData))
                                {
                                    subOrder = (long)(subGroup.Value as Dictionary<string, object>)[global::i.a(32045)];
                                }
                                await FillGroupRowsAsync(groupsContainer, subEventId, subGroup.Key, name, subOrder, (subGroup.Value as Dictionary<string, object>)[global::i.a(18789)] as Dictionary<string, object>, errorData);
                            }
                        }
                        else
                        {
                            BaseParser.CheckAttribute(group.Value, global::i.a(18789), typeof(Dictionary<string, object>), errorData);
                            // A non-tabular group passes its own Id as the event id and null for
                            // the subgroup key, name and order.
                            await FillGroupRowsAsync(groupsContainer, groupsContainer.Id, null, null, null, (group.Value as Dictionary<string, object>)[global::i.a(18789)] as Dictionary<string, object>, errorData);
                        }
                    }
                    catch (Exception exc)
                    {
                        // The error message is reported with the request URL so the failing reply
                        // can be found.
                        CallError.ProcessNotification(args.Url, exc.Message);
                    }
                }

                // Containers are sorted by Order and then by Name; for example, (Order 1, "B"),
                // (Order 0, "Z") and (Order 1, "A") come out as Z, A, B.
                groups = groups.Values.OrderBy(container => container.Order).ThenBy(container => container.Name).ToDictionary(container => container.Id);
                int localOrder = 0;
                foreach (var container in groups.Values)
                {
                    // LocalOrder is the position in that sorted sequence, so in the example above
                    // Z gets 0, A gets 1 and B gets 2.
                    container.LocalOrder = localOrder;
                    localOrder++;
                }
            });
        }

        async Task<Core.BL.Managers.BetsManager.GetFutureLiveEventsCompletedEventArgs> CreateFutureLiveEventsResultAsync(ApiCallCompletedEventArgs args)
        {
            // Only the Reply of the parsed sports tree is kept, and it is paired with the error
            // from the original call.
            return new Core.BL.Managers.BetsManager.GetFutureLiveEventsCompletedEventArgs((await ParseSportsTree(args)).Reply, args.Error);
        }

        public static async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> GetOfflineSportsTaskAsync(CancellationToken token, string language)
        {
            // Works through the shared _me instance, so that instance must be set before this
            // method is called.
            var manager = _me;
            var result = await _me.src.GetOfflineSportsTask(token, language);
            return await manager.GetLineSports(result);
        }

        #endregion
    }
}
