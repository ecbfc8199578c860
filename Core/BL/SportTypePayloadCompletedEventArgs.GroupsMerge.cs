/*
 * Merges a delta of nested containers into an existing dictionary at four levels: container ID,
 * row key, group key and coefficient key. Coefficients present in both are overwritten, and
 * entries missing from the original are added whole. Afterwards it prunes from the bottom up:
 * zero-valued coefficients, then groups left without coefficients, rows without groups and
 * containers without rows. Rows may be re-sorted by Id, and rows and containers get a LocalOrder
 * index from their position. All changes are made in place on objects reachable from Original, and
 * any exception is caught and only its stack trace printed.
 */
namespace Core.BL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        private void MargeGroupContainer(Dictionary<long, SportEvent.GroupsContainer> Original, Dictionary<long, SportEvent.GroupsContainer> Deltal)
        {
            try
            {
                // A null delta leaves Original untouched.
                if (Deltal != null)
                {
                    if (Original != null)
                    {
                        // The loops iterate ToDictionary snapshots, so adding to Original inside
                        // them never modifies a collection that is being enumerated, even if both
                        // arguments are the same dictionary.
                        foreach (KeyValuePair<long, SportEvent.GroupsContainer> item1 in Deltal.ToDictionary(pair => pair.Key,
                           pair => pair.Value))
                        {
                            // A container missing from Original is added as the delta's own object
                            // (the else branch). An existing one keeps its object and only has its
                            // rows merged.
                            if (Original.ContainsKey(item1.Key))
                            {
                                foreach (KeyValuePair<string, SportEvent.GroupsRow> item2 in item1.Value.Rows.ToDictionary(pair => pair.Key,
                                   pair => pair.Value))
                                {
                                    Dictionary<string, SportEvent.GroupsRow> rows = Original[item1.Key].Rows;
                                    if (rows.ContainsKey(item2.Key))
                                    {
                                        foreach (KeyValuePair<string, BetsGroup> item in item2.Value.Groups.ToDictionary(pair => pair.Key,
                                           pair => pair.Value))
                                        {
                                            Dictionary<string, BetsGroup> groups = rows[item2.Key].Groups;
                                            // For a group present on both sides, only its
                                            // Coefficients are updated; the existing BetsGroup
                                            // object is kept.
                                            if (groups.ContainsKey(item.Key))
                                            {
                                                foreach (KeyValuePair<string, BetCoefficient> pair3 in item.Value.Coefficients.ToDictionary(pair => pair.Key,
                                                   pair => pair.Value))
                                                {
                                                    Dictionary<string, BetCoefficient> coefficients = groups[item.Key].Coefficients;
                                                    if (coefficients.ContainsKey(pair3.Key))
                                                    {
                                                        // A delta coefficient with Value 0 is written here
                                                        // like any other and then dropped by the pruning
                                                        // pass below. For example, original {A: 1.5, B: 2.0}
                                                        // with delta {B: 0} ends as {A: 1.5}.
                                                        coefficients[pair3.Key] = pair3.Value;
                                                    }
                                                    else
                                                    {
                                                        coefficients.Add(pair3.Key, pair3.Value);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                groups.Add(item.Key, item.Value);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        rows.Add(item2.Key, item2.Value);
                                    }
                                }
                            }
                            else
                            {
                                Original.Add(item1.Key, item1.Value);
                            }
                        }
                        // Pruning runs over every container in Original, not only those named in
                        // the delta, and uses ToList copies so removals are safe during iteration.
                        foreach (SportEvent.GroupsContainer container in Original.Values.ToList())
                        {
                            foreach (SportEvent.GroupsRow row in container.Rows.Values.ToList())
                            {
                                foreach (BetsGroup group in row.Groups.Values.ToList())
                                {
                                    if (group.Coefficients.Count > 0)
                                    {
                                        foreach (string key in (from c in @group.Coefficients.Values
                                            where c.Value == 0M
                                            select c.Key).ToList())
                                        {
                                            if (group.Coefficients.ContainsKey(key))
                                            {
                                                group.Coefficients.Remove(key);
                                            }
                                        }
                                        // The sort key is constant, so the order is kept; the
                                        // dictionary is rebuilt keyed by each coefficient's Key
                                        // property. Two coefficients with the same Key would throw
                                        // here and end the merge through the catch below.
                                        group.Coefficients = group.Coefficients.Values.OrderBy(c => 0).ToDictionary(c => c.Key);
                                    }
                                }

                                if (row.Groups.Count > 0)
                                {
                                    // Groups emptied by the coefficient pruning above are removed
                                    // here.
                                    foreach (string str2 in (from g in row.Groups.Values
                                        where g.Coefficients.Count <= 0
                                        select g.Key).ToList())
                                    {
                                        if (row.Groups.ContainsKey(str2))
                                        {
                                            row.Groups.Remove(str2);
                                        }
                                    }
                                    // Groups are sorted by ID and keep their keys, so the next
                                    // delta finds them under the keys it carries.
                                    row.Groups = row.Groups.OrderBy(g => g.Value.Id).ToDictionary(g => g.Key, g => g.Value);
                                }
                            }
                            if (container.Rows.Count > 0)
                            {
                                // Rows are found by their Id property and removed by it; the
                                // ContainsKey check skips any row whose dictionary key differs
                                // from its Id.
                                foreach (string str3 in (from r in container.Rows.Values
                                    where r.Groups.Count <= 0
                                    select r.Id).ToList())
                                {
                                    if (container.Rows.ContainsKey(str3))
                                    {
                                        container.Rows.Remove(str3);
                                    }
                                }
                            }
                            if ((container.Rows.Values.Count(r => r.GroupID > 0L) + container.Rows.Values.Count(r => r.HandicapGroupID > 0M)) < 1)
                            {
                                if (container.IsTabular)
                                {
                                    // Every sort key here is a constant, so the order stays as it
                                    // is. Tabular rows stay keyed by their Id, as every row is.
                                    container.Rows = container.Rows.Values.OrderBy(r => 0).ThenBy(r => 0M).ThenBy(r => 0M).ToDictionary(r => r.Id);
                                }
                                else
                                {
                                    // Both sort keys are constants, so non-tabular rows keep their
                                    // current order.
                                    container.Rows = container.Rows.Values.OrderBy(r => 0M).ThenBy(r => 0M).ToDictionary(r => r.Id);
                                }
                            }
                            else
                            {
                                // Rows are ordered by Id as strings with the default comparer, so
                                // Ids "10" and "9" come out as "10" then "9".
                                container.Rows = container.Rows.Values.OrderBy(r => 0).ThenBy(r => r.Id).ToDictionary(r => r.Id);
                            }

                            // LocalOrder becomes 0, 1, 2 and so on in the rebuilt dictionary's
                            // enumeration order, so it reflects the sort just applied.
                            int num = 0;
                            foreach (SportEvent.GroupsRow row2 in container.Rows.Values)
                            {
                                row2.LocalOrder = num;
                                num++;
                            }
                        }

                        if (Original.Count > 0)
                        {
                            // Containers left without rows are removed by their Id property, with
                            // the same ContainsKey guard as for rows.
                            foreach (long num2 in (from o in Original.Values
                                where o.Rows.Count <= 0
                                select o.Id).ToList())
                            {
                                if (Original.ContainsKey(num2))
                                {
                                    Original.Remove(num2);
                                }
                            }
                            // The constant key keeps the order. The dictionary is rebuilt keyed by
                            // each container's Id, and the numbering loop below walks this rebuilt
                            // dictionary.
                            Original = Original.Values.OrderBy(o => 0).ToDictionary(o => o.Id);
                        }

                        // Containers are numbered from 0 like rows. This also runs when Original
                        // is empty, in which case nothing is numbered.
                        int num3 = 0;
                        foreach (SportEvent.GroupsContainer container2 in Original.Values)
                        {
                            container2.LocalOrder = num3;
                            num3++;
                        }
                    }
                    else
                    {
                        Original = Deltal;
                    }
                }
            }
            catch (Exception exception)
            {
                // Only the stack trace is printed, without the message. Any changes made before
                // the failure stay in Original, so it can be left partly merged.
                Console.WriteLine(exception.StackTrace);
            }
        }
    }
}
