/*
 * Parses two kinds of server response off the calling thread: a toto checkout reply, reduced to a
 * status and ticket code, and a teaser dictionary, turned into group rows on a container.
 * FillTeasersInternal walks each entry and builds a GroupsRow for it. It fills the row with
 * BetsGroup objects from _me.BetsGroupDictionaries and sets the container's visual group ids. Only
 * rows that received at least one group are added. Afterwards it re-sorts container.Rows and
 * numbers LocalOrder from zero. A failure in any entry is rethrown with that entry's path prefixed
 * to the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using fastJSON;
using Core.BL;
using Core.BL.App;
using Core.BL.App.ApplicationSettings;
using Core.BL.App.AttentionFocus.Implementation;
using Core.BL.Comparers;
using Core.BL.Extentions;
using Core.BL.Interfaces;
using Core.BL.Managers;
using Core.BL.Storage.StorageBase;
using Core.BL.Storage.StorageBase.BetsStore;
using Core.BL.Storage.StorageBase.ProposalsStore;
using Core.DL;
using TotoCheckoutCompletedEventArgs = Core.BL.Managers.BetsManager.TotoCheckoutCompletedEventArgs;

namespace Core.DAL
{
    public partial class BetsManager
    {
        public async Task<TotoCheckoutCompletedEventArgs> TotoCheckout(ApiCallCompletedEventArgs e)
        {
            // Starts as GeneralError, so a reply carrying e.Error keeps this status and an empty
            // ticket code.
            TotoCheckoutCompletedEventArgs.Status status = TotoCheckoutCompletedEventArgs.Status.GeneralError;
            string ticketCode = "";

            // The delegate assigns the captured locals status and ticketCode on a worker thread,
            // and they are read only after the await completes.
            await Task.Factory.StartNew(delegate
            {
                try
                {
                    if (e.Error == null)
                    {
                        Dictionary<string, object> dictionary = null;
                        if (e.ResponseData is Dictionary<string, object>)
                            dictionary = (e.ResponseData as Dictionary<string, object>);

                        if (dictionary != null)
                        {
                            BaseParser.CheckAttribute(dictionary, "ticketCode", typeof(string), "BetsParser.TotoCheckout");
                            // The ticket code is taken with ToString, so a non-string value would
                            // still produce text if it got past the attribute check.
                            ticketCode = dictionary["ticketCode"].ToString();
                            status = TotoCheckoutCompletedEventArgs.Status.Ok;
                        }
                        else
                        {
                            status = TotoCheckoutCompletedEventArgs.Status.GeneralError;
                        }
                    }
                }
                catch (Exception)
                {
                    // Rethrowing lets the exception escape the task, so it surfaces at the await
                    // and from TotoCheckout itself.
                    throw;
                }

            });
            // e.Error is passed through unchanged, so callers can tell a transport error from an
            // unparsable reply even though both report GeneralError.
            return new TotoCheckoutCompletedEventArgs(status, ticketCode, e.Error);
        }

        /// <summary>
        /// Runs the parsing on a Task.Factory task and awaits it, so exceptions from
        /// FillTeasersInternal surface to the caller here.
        /// </summary>
        public async Task FillTeasers(Dictionary<string, object> dictionary, string strDateTime, string name,
            long? customDateTime, string dateTimeKey, long eGroupType, SportEvent.GroupsContainer container)
        {
            await Task.Factory.StartNew(() => FillTeasersInternal(dictionary, strDateTime, name, customDateTime,
                dateTimeKey, eGroupType, container));
        }

        /// <summary>
        /// Mutates container directly: adds rows, may set Name and VisualGroupIdsList, and replaces
        /// Rows with a sorted copy.
        /// </summary>
        private void FillTeasersInternal(Dictionary<string, object> dictionary, string strDateTime, string name,
            long? customDateTime, string dateTimeKey, long eGroupType, SportEvent.GroupsContainer container)
        {
            foreach (KeyValuePair<string, object> keyValuePair in dictionary)
            {
                // The path is used as context for attribute checks and error messages; for
                // example, strDateTime "a" and entry "17" give "a->17".
                string key = string.Format("{0}->{1}", strDateTime, keyValuePair.Key);
                try
                {
                    BaseParser.CheckAttribute(keyValuePair.Value, "f", typeof (Dictionary<string, object>), key);

                    long flags = 0;
                    // flags stays 0 when the optional "fl" attribute is absent.
                    if (BaseParser.HasOptionalAttribute(keyValuePair.Value, "fl", typeof (long), key))
                    {
                        flags = (long) (keyValuePair.Value as Dictionary<string, object>)["fl"];
                    }

                    if (BaseParser.HasOptionalAttribute(keyValuePair.Value, "n", typeof (string), key))
                    {
                        // This overwrites the name parameter itself, so a name read from one entry
                        // carries over to later entries that lack "n"; customDateTime below
                        // behaves the same way.
                        name = Convert.ToString((keyValuePair.Value as Dictionary<string, object>)["n"]);
                    }

                    if (BaseParser.HasOptionalAttribute(keyValuePair.Value, "v", typeof (string), key))
                    {
                        customDateTime = new long?(Convert.ToInt64((keyValuePair.Value as Dictionary<string, object>)["v"]));
                    }

                    long id;
                    // Each entry key must be a numeric event group id.
                    if (!long.TryParse(keyValuePair.Key, out id))
                        throw new Exception("Wrong Eventgroup Id attribute - cannot parse it to Long");
                    long pId = 0;
                    // Picks the parent id. With an empty dateTimeKey and eGroupType 5, pId is 5.
                    // With dateTimeKey "12", pId is 12. With both unset (eGroupType -1), it is the
                    // entry's own id.
                    if (string.IsNullOrEmpty(dateTimeKey) && eGroupType != -1)
                    {
                        pId = eGroupType;
                    }
                    else if (!string.IsNullOrEmpty(dateTimeKey))
                    {
                        // A non-numeric dateTimeKey throws here and is rewrapped with the entry
                        // path below.
                        pId = long.Parse(dateTimeKey);
                    }
                    else
                    {
                        pId = id;
                    }

                    SportEvent.GroupsRow row =
                        new SportEvent.GroupsRow(
                            string.IsNullOrEmpty(dateTimeKey) ? id.ToString() : dateTimeKey + "-" + id.ToString(),
                            name, flags, pId,
                            customDateTime, null);

                    // With no dictionary for this group type, the row gets no groups and is
                    // dropped at the Count check below.
                    if (_me.BetsGroupDictionaries.ContainsKey(eGroupType))
                    {
                        List<BetsGroup> betsGroups =
                            _me.BetsGroupDictionaries[eGroupType].FillByData(id,
                                (keyValuePair.Value as Dictionary<string, object>)["f"] as Dictionary<string, object>
                            );

                        try
                        {
                            // The lookup uses container.Id rather than eGroupType and is keyed by
                            // the great-grandparent's id; if that has no non-empty list, key 0 is
                            // used instead.
                            if (_me.BetsGroupDictionaries[container.Id].VisualGroupsDictionary.ContainsKey(
                                container.Parent.Parent.Parent.Id) &&
                                _me.BetsGroupDictionaries[container.Id].VisualGroupsDictionary[
                                    container.Parent.Parent.Parent.Id].Count > 0)
                            {
                                //visual groups
                                container.VisualGroupIdsList =
                                    _me.BetsGroupDictionaries[container.Id].VisualGroupsDictionary[
                                        container.Parent.Parent.Parent.Id];
                            }
                            else
                            {
                                container.VisualGroupIdsList =
                                    _me.BetsGroupDictionaries[container.Id].VisualGroupsDictionary[0];
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure in the lookup, such as a missing key or a null parent,
                            // falls back to a one-element list.
                            container.VisualGroupIdsList = new List<long>() { 8 };
                        }


                        foreach (BetsGroup betsGroup in betsGroups)
                        {
                            // For this group type, the group name goes to the container rather
                            // than to the row.
                            if (eGroupType == 69)
                            {
                                if (!string.IsNullOrEmpty(betsGroup.Name))
                                {
                                    container.Name = betsGroup.Name;
                                }
                            }
                            else
                            {
                                // A group's name fills in the row only when no name is set, so the
                                // last non-empty group name wins.
                                if (string.IsNullOrWhiteSpace(name))
                                {
                                    if (!string.IsNullOrEmpty(betsGroup.Name)) // name taken from group
                                    {
                                        row.Name = betsGroup.Name;
                                    }
                                }
                            }

                            betsGroup.Parent = row;
                            // A duplicate group key makes Add throw, which aborts the whole fill
                            // through the catch below.
                            row.Groups.Add(betsGroup.Key, betsGroup);
                        }
                    }

                    if (row.Groups.Count > 0)
                    {
                        row.Parent = container;
                        // A repeated row id within one fill also throws on Add.
                        container.Rows.Add(row.Id, row);
                    }
                }
                catch (Exception ex)
                {
                    // Only the message survives the rewrap; the original exception type and stack
                    // are not kept.
                    throw new Exception(string.Format("{0}: {1}", key, ex.Message));
                }
            }

            // If no row has Type 1 or 2, rows are sorted by GameNumber, then kickoff time, then
            // handicap; otherwise they are sorted by GameNumber, then Name.
            if (container.Rows.Values.Count(o => o.Type == 1) + container.Rows.Values.Count(o => o.Type == 2) < 1)
            {
                //ordering if needed
                container.Rows = container.Rows.Values.OrderBy(x => x.GameNumber)
                    .ThenBy(e => e.KickoffDateTime)
                    .ThenBy(t => t.Handicap)
                    .ToDictionary(col => col.Id);
            }
            else
            {
                //ordering if needed
                container.Rows = container.Rows.Values.OrderBy(x => x.GameNumber)
                    .ThenBy(t => t.Name)
                    .ToDictionary(col => col.Id);
            }

            //number rows by order
            int i = 0;
            // LocalOrder follows the enumeration order of the rebuilt dictionary, 0, 1, 2 and so
            // on.
            foreach (SportEvent.GroupsRow groupsRow in container.Rows.Values)
            {
                groupsRow.LocalOrder = i;
                i++;
            }
        }
    }
}
