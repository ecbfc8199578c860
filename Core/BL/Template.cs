/*
 * Builds a reusable layout from parsed JSON (nested lists and string-keyed dictionaries holding
 * long, double or string values) and applies it to data blocks to produce grouped bet
 * coefficients. The constructor turns item records into TemplateItem entries with label parts,
 * value paths, group keys, head flags and visual group ids, and also reads a sport-to-visual-group
 * map and group display names. Template.FillByData walks the items in order and asks each
 * TemplateItem.FillByData for a BetCoefficient. Each coefficient's label comes from
 * ItemLabelPart.FillByData resolving dotted tags against the same data, and a new BetsGroup starts
 * whenever an item's GroupKey differs from the previous group's key. The static VisualGroupsData
 * is shared by all templates and is read during construction to validate item visual group ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL
{
    public class Template
    {

        public class TemplateItem
        {
            /// <summary>
            /// One piece of an item's label: optional literal prefix and postfix around a tag that
            /// is either literal text or an "object.key" reference into the data; isFora asks for a
            /// plus sign on positive numbers.
            /// </summary>
            public class ItemLabelPart
            {

                public string Tag;
                public string Prefix;
                public string Postfix;
                public bool isFora;

                /// <summary>
                /// Renders the template form with the tag in braces, for example Prefix "H(", Tag
                /// "b.f", Postfix ")" gives "H({b.f})"; null or empty pieces are skipped.
                /// </summary>
                public override string ToString()
                {
                    string result = "";
                    if (!string.IsNullOrEmpty(Prefix))
                        result += Prefix;
                    if (!string.IsNullOrEmpty(Tag))
                        result += "{" + Tag + "}";
                    if (!string.IsNullOrEmpty(Postfix))
                        result += Postfix;
                    return result;
                }

                /// <summary>
                /// Returns the filled text, or null when a dotted tag cannot be resolved: missing
                /// object, object not a dictionary, missing key, or a value that is neither number
                /// nor string. Only the first two dot segments are used, so "a.b.c" reads a then b.
                /// A resolved number is also handed back through labelNumericValue, which stays
                /// null for strings and literal tags.
                /// </summary>
                public string FillByData(Dictionary<string, object> jsonObject, out decimal? labelNumericValue)
                {
                    string result = "";
                    labelNumericValue = null;
                    if (!string.IsNullOrEmpty(Prefix))
                        result += Prefix;
                    if (!string.IsNullOrEmpty(Tag))
                    {
                        string[] tagParts = Tag.Split('.');
                        string texValue = "";
                        // A tag without a dot is copied into the text as it stands rather than
                        // looked up.
                        if (tagParts.Length > 1)
                        {
                            string objectKey = tagParts[0];
                            string valueKey = tagParts[1];
                            if (jsonObject.ContainsKey(objectKey) && jsonObject[objectKey] is Dictionary<string, object>)
                            {
                                Dictionary<string, object> block = jsonObject[objectKey] as Dictionary<string, object>;
                                if (block.ContainsKey(valueKey))
                                {
                                    // Accepts long, double or decimal values. Example: value 1.5
                                    // with isFora gives "+1.5"; 0 or -1.5 gets no added sign, and
                                    // a negative keeps its own minus.
                                    if (block[valueKey] is double || block[valueKey] is long || block[valueKey] is decimal)
                                    {
                                        decimal value = Convert.ToDecimal(block[valueKey]);
                                        labelNumericValue = value;
                                        if (isFora && value > 0)
                                            texValue = "+" + Convert.ToDecimal(block[valueKey]).ToString();
                                        else
                                            texValue = Convert.ToDecimal(block[valueKey]).ToString();
                                    }
                                    else if (block[valueKey] is string)
                                        texValue = Convert.ToString(block[valueKey]);
                                    else
                                        return null;
                                }
                                else
                                    return null;
                            }
                            else
                                return null;
                        }
                        else
                            texValue = Tag;
                        result += texValue;
                    }
                    if (string.IsNullOrEmpty(Postfix) == false)
                        result += Postfix;
                    return result;
                }
            }

            /// <summary>
            /// Width taken from the record's "w" value when it is a long or double; otherwise left
            /// at 0.
            /// </summary>
            public float Width;

            /// <summary>
            /// One-based position of the item in Template.Items, set by the Template constructor;
            /// also used as the coefficient key when there is no value path.
            /// </summary>
            public int Order;

            public List<ItemLabelPart> Label = new List<ItemLabelPart>();

            /// <summary>
            /// Dotted "object.key" path to the coefficient data in the block dictionary; its first
            /// segment becomes GroupKey.
            /// </summary>
            public string ValuePath;

            /// <summary>
            /// If template have not head item (coefficient name item), then set group name for other items
            /// </summary>
            public string GroupKey;

            /// <summary>
            /// Head items only supply the group's name in Template.FillByData and are never added
            /// as coefficients.
            /// </summary>
            public bool IsHead;

            /// <summary>
            /// Visual group Id (betting category)
            /// </summary>
            public long VisualGroupId;

            public override string ToString()
            {
                // Label parts are joined with ", " using each part's template form from
                // ItemLabelPart.ToString.
                return string.Format("гРГ}- ('{0}','{1}')", string.Join(", ", Label), ValuePath);
            }


            /// <summary>
            /// Builds one coefficient from the data, or returns null when the label comes out empty
            /// or the value path cannot be resolved. Without a value path the result is a Team or
            /// Fora entry keyed by Order, with coefficient 0 and id -1. With a path, the block's
            /// "gidt" and "idt" become IdBet and IdEvent, and the key is either a nested parameter
            /// dictionary or a plain number.
            /// </summary>
            public BetCoefficient FillByData(Dictionary<string, object> jsonObject)
            {
                string key = "";
                string labelText = "";
                decimal coefficent = 0;
                decimal? linkedValue = null;
                decimal? linkedValue1 = null;
                decimal? linkedValue2 = null;
                decimal? labelValue = null;
                long coefficientId = -1;
                long dateTime = 0;
                long? blockGID = null;
                long? blockId = null;
                bool isDeleted = false;
                bool isFora = false;
                BetCoefficient.ValueType cType = BetCoefficient.ValueType.Common;

                // A single part flagged isFora marks the whole item, which selects the Fora type
                // below.
                foreach (ItemLabelPart labelPart in Label)
                {
                    if (labelPart.isFora)
                        isFora = true;

                    decimal? labelPartValue;
                    string partOfText = labelPart.FillByData(jsonObject, out labelPartValue);
                    // A part that cannot be resolved sets the accumulated text to null; a later
                    // part's text is still appended, since string concatenation treats null as
                    // empty.
                    if (partOfText == null)
                        labelText = null;
                    else                     
                    {
                        // When several parts are numeric, the last one's value becomes LabelValue.
                        if (labelPartValue.HasValue)
                            labelValue = labelPartValue;
                        labelText += partOfText;
                    }
                }

                // Empty or null labels give no coefficient, and Template.FillByData then skips the
                // item entirely.
                if (string.IsNullOrEmpty(labelText))
                    return null;

                if (string.IsNullOrEmpty(this.ValuePath))
                {
                    key = Order.ToString();
                    cType = isFora ? BetCoefficient.ValueType.Fora : BetCoefficient.ValueType.Team;
                }
                else
                {
                    // Paths without a dot, a missing object or a non-dictionary object all yield
                    // null instead of a coefficient.
                    string[] pathParts = ValuePath.Split('.');

                    if (pathParts.Length > 1)
                    {
                        string valueKey = pathParts[1];
                        string objectKey = pathParts[0];
                        if (jsonObject.ContainsKey(objectKey))
                        {
                            if (jsonObject[objectKey] != null && jsonObject[objectKey] is Dictionary<string, object>)
                            {
                                Dictionary<string, object> valueObject = jsonObject[objectKey] as Dictionary<string, object>;
                                // Block-level ids are read before the value key is checked, and
                                // only long values are taken.
                                if (valueObject.ContainsKey("gidt"))
                                {
                                    if (valueObject["gidt"] is long)
                                        blockGID = (long)valueObject["gidt"];
                                }
                                if (valueObject.ContainsKey("idt"))
                                {
                                    if (valueObject["idt"] is long)
                                        blockId = (long)valueObject["idt"];
                                }
                                if (valueObject.ContainsKey(valueKey))
                                {
                                    // Nested parameter case: "v" is the coefficient, "id" its id,
                                    // "ld2", "ld" and "vd" fill LinkedValue, LinkedValue1 and
                                    // LinkedValue2, "d" the time and "is_deleted" the flag. The
                                    // type stays Common, and each field keeps its default when
                                    // absent or of another type.
                                    if (valueObject[valueKey] is Dictionary<string, object>)
                                    {
                                        Dictionary<string, object> paramObject = valueObject[valueKey] as Dictionary<string, object>;
                                        if (paramObject.ContainsKey("v") && paramObject["v"] != null)
                                        {
                                            if (paramObject["v"] is double || paramObject["v"] is long)
                                                coefficent = Convert.ToDecimal(paramObject["v"]);
                                        }
                                        if (paramObject.ContainsKey("id"))
                                        {
                                            if (paramObject["id"] is long)
                                                coefficientId = (long)paramObject["id"];
                                        }
                                        if (paramObject.ContainsKey("ld2"))
                                        {
                                            if (paramObject["ld2"] is double || paramObject["ld2"] is long)
                                                linkedValue = Convert.ToDecimal(paramObject["ld2"]);
                                        }
                                        if (paramObject.ContainsKey("ld"))
                                        {
                                            if (paramObject["ld"] is double || paramObject["ld"] is long)
                                                linkedValue1 = Convert.ToDecimal(paramObject["ld"]);
                                        }
                                        if (paramObject.ContainsKey("vd"))
                                        {
                                            if (paramObject["vd"] is double || paramObject["vd"] is long)
                                                linkedValue2 = Convert.ToDecimal(paramObject["vd"]);
                                        }
                                        if (paramObject.ContainsKey("d"))
                                        {
                                            // Only long values are used; the stored time is the
                                            // value minus 10800, so "d" = 20000 gives 9200.
                                            if ((paramObject["d"] is long))
                                                dateTime = (long)paramObject["d"] - 10800;
                                        }
                                        if (paramObject.ContainsKey("is_deleted"))
                                        {
                                            // Any nonzero long counts as deleted.
                                            if (paramObject["is_deleted"] is long)
                                                isDeleted = (long)paramObject["is_deleted"] != 0;
                                        }
                                    }
                                    else
                                    {
                                        // A plain number directly under the key gives a Total
                                        // coefficient, or Fora if a label part is flagged. Any
                                        // other value still yields a coefficient, with value 0 and
                                        // type Common.
                                        if (valueObject[valueKey] is double || valueObject[valueKey] is long || valueObject[valueKey] is decimal)
                                        {
                                            coefficent = Convert.ToDecimal(valueObject[valueKey]);
                                            cType = isFora ? BetCoefficient.ValueType.Fora : BetCoefficient.ValueType.Total;
                                        }
                                    }
                                }
                                else
                                    return null;
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                    else
                        return null;
                    // The full path is the key; Template.FillByData uses it as the dictionary key
                    // inside the group.
                    key = ValuePath;
                }

                // Fields not found in the data keep the defaults set above: id -1, coefficient 0,
                // time 0, nullable values null, not deleted.
                return new BetCoefficient(key, labelText, coefficientId, coefficent, dateTime)
                {
                    LinkedValue1 = linkedValue1,
                    LinkedValue2 = linkedValue2,
                    LinkedValue = linkedValue,
                    IsDeleted = isDeleted,
                    IdBet = blockGID,
                    IdEvent = blockId,
                    CoefficientType = cType,
                    LabelValue = labelValue,
                    Order = this.Order

                };
            }

        }

        public static long ntime { get; set; }
        public long Id;
        /// <summary>
        /// Kept in record order; each item's Order equals its index plus one.
        /// </summary>
        public List<TemplateItem> Items = new List<TemplateItem>();
        /// <summary>
        /// Maps a group key (first segment of a value path or label tag) to the display name used
        /// for the group.
        /// </summary>
        public Dictionary<string, string> GroupNames = new Dictionary<string, string>();
        /// <summary>
        /// Maps a sport id to its list of visual group ids; filled only by the constructor, with a
        /// fallback entry for key 0 if nothing valid was read.
        /// </summary>
        private Dictionary<long, List<long>> visualGroupsDictionary;
        public static bool IsUpdating { get; set; }
        public Dictionary<long, List<long>> VisualGroupsDictionary
        {
            get
            {
                return visualGroupsDictionary;
            }

            protected set
            {
                visualGroupsDictionary = value;
            }
        }

        /// <summary>
        /// Shared by all templates; the constructor checks item "id" values against its keys.
        /// </summary>
        private static Dictionary<long, VisualGroup> visualGroupsData;

        public static Dictionary<long, VisualGroup> VisualGroupsData
        {
            get
            {
                return visualGroupsData;
            }

            protected set
            {
                visualGroupsData = value;
            }
        }

        /// <summary>
        /// Starts with an empty dictionary so the constructor's lookups work before any data is
        /// assigned.
        /// </summary>
        static Template()
        {
            visualGroupsData = new Dictionary<long, VisualGroup>();
        }

        /// <summary>
        /// jsonItems holds item records with "v" (value path), "w" (width), "h" (head flag), "id"
        /// (visual group) and "l" (label parts with "p", "s", "v", "f"); jsonGroups maps group keys
        /// to names; jsonSports maps sport ids to lists of visual group ids. Null arguments are
        /// skipped.
        /// </summary>
        public Template(long id, List<object> jsonItems, 
            Dictionary<string, object> jsonGroups,
            Dictionary<string, object> jsonSports)
        {
            this.Id = id;

            VisualGroupsDictionary = new Dictionary<long, List<long>>();
            if (jsonSports != null)
                foreach (var row in jsonSports)
                    try
                    {
                        List<long> toAdd = new List<long>();
                        // An empty key maps to 0. A non-numeric key, a non-list value or an
                        // element that is not boxed as long throws, and the catch logs it and
                        // drops only that row.
                        var id_subs = row.Key == "" ? 0 : long.Parse(row.Key);
                        foreach (object newval in (row.Value as List<object>))
                            toAdd.Add((long)newval);

                        // On repeated ids, such as "" and "0" both mapping to 0, the first row
                        // read is kept.
                        if (VisualGroupsDictionary.ContainsKey(id_subs) == false)
                            VisualGroupsDictionary.Add(id_subs, toAdd);
                    }
                    catch(Exception e)
                    {
                        Logging.Error("Template visual groups error ({0}): {1}", id, e.Message);
                    }
            // With no usable rows, sport 0 gets the single visual group 8, so the dictionary is
            // never empty.
            if (VisualGroupsDictionary.Count < 1)
                VisualGroupsDictionary.Add(0, new List<long>() { 8 });

            if (jsonItems != null)
                foreach (object recordObj in jsonItems)
                {
                    TemplateItem newItem = new TemplateItem();
                    Items.Add(newItem);

                    // Items.Count after adding gives a one-based Order: first item 1, second 2.
                    newItem.Order = Items.Count;

                    if ((recordObj as Dictionary<string, object>).ContainsKey("v"))
                    {
                        if ((recordObj as Dictionary<string, object>)["v"] is string)
                        {
                            newItem.ValuePath = System.Convert.ToString((recordObj as Dictionary<string, object>)["v"]);
                            string[] valuePathParts = newItem.ValuePath.Split('.');
                            // The loop body runs at most once, setting GroupKey to the first
                            // segment only when the path contains a dot, e.g. "b3.c1" gives "b3".
                            while (valuePathParts.Length > 1)
                            {
                                newItem.GroupKey = valuePathParts[0];
                                break;
                            }
                        }
                    }

                    if ((recordObj as Dictionary<string, object>).ContainsKey("w"))
                    {
                        if ((((recordObj as Dictionary<string, object>)["w"] is double) || ((recordObj as Dictionary<string, object>)["w"] is long)))
                            newItem.Width = System.Convert.ToSingle((recordObj as Dictionary<string, object>)["w"]);
                    }

                    if ((recordObj as Dictionary<string, object>).ContainsKey("h"))
                    {
                        // Only a long equal to 1 marks a head item; other values leave it false.
                        if ((recordObj as Dictionary<string, object>)["h"] is long)
                            newItem.IsHead = ((long)(recordObj as Dictionary<string, object>)["h"]) == 1L;
                    }

                    if ((recordObj as Dictionary<string, object>).ContainsKey("id") && (recordObj as Dictionary<string, object>)["id"] is long)
                    {
                        long visualGroupId = (long)(recordObj as Dictionary<string, object>)["id"];
                        // Ids missing from VisualGroupsData, and records without a long "id", get
                        // long.MaxValue.
                        newItem.VisualGroupId = VisualGroupsData.ContainsKey(visualGroupId) ? visualGroupId : long.MaxValue;
                    }
                    else
                        newItem.VisualGroupId = long.MaxValue;

                    if ((recordObj as Dictionary<string, object>).ContainsKey("l"))
                    {
                        if ((recordObj as Dictionary<string, object>)["l"] is List<object>)
                            foreach (object labelObj in (recordObj as Dictionary<string, object>)["l"] as List<object>)
                            {
                                var part = new TemplateItem.ItemLabelPart();
                                newItem.Label.Add(part);
                                if ((labelObj as Dictionary<string, object>).ContainsKey("p"))
                                {
                                    if ((labelObj as Dictionary<string, object>)["p"] is string)
                                        part.Prefix = System.Convert.ToString((labelObj as Dictionary<string, object>)["p"]);
                                }
                                if ((labelObj as Dictionary<string, object>).ContainsKey("s"))
                                {
                                    if ((labelObj as Dictionary<string, object>)["s"] is string)
                                        part.Postfix = System.Convert.ToString((labelObj as Dictionary<string, object>)["s"]);
                                }
                                if ((labelObj as Dictionary<string, object>).ContainsKey("v"))
                                {
                                    if ((labelObj as Dictionary<string, object>)["v"] is string)
                                    {
                                        part.Tag = System.Convert.ToString((labelObj as Dictionary<string, object>)["v"]);
                                        // A label tag supplies GroupKey only when the value path
                                        // did not, and the first dotted tag wins.
                                        if (newItem.GroupKey == null)
                                        {
                                            string[] tagParts = part.Tag.Split('.');
                                            if (tagParts.Length > 1)
                                                newItem.GroupKey = tagParts[0];
                                        }
                                    }
                                }
                                if ((labelObj as Dictionary<string, object>).ContainsKey("f"))
                                {
                                    // Only a long equal to 1 sets the plus-sign behaviour for this
                                    // part.
                                    if ((labelObj as Dictionary<string, object>)["f"] is long)
                                        part.isFora = ((long)(labelObj as Dictionary<string, object>)["f"]) == 1L;
                                }
                            }
                    }
                }

            if (jsonGroups != null)
                foreach (var prmGroupNameRecord in jsonGroups)
                {
                    // Values are turned into text with Convert.ToString, whatever their JSON type.
                    GroupNames.Add(prmGroupNameRecord.Key, System.Convert.ToString(prmGroupNameRecord.Value));
                }

        }

        /// <summary>
        /// Returns the groups built from this template's items; groupsId is stored on every group
        /// and used as IdBet when an item's block has no "gidt".
        /// </summary>
        public List<BetsGroup> FillByData(long groupsId, Dictionary<string, object> jsonObjectBlocks)
        {
            List<BetsGroup> results = new List<BetsGroup>();
            BetsGroup currentGroup = null;
            // Counts every item, including skipped ones, so a group's Order is the zero-based
            // index of the item that opened it.
            int groupsOrder = -1;
            foreach (TemplateItem item in Items)
            {
                groupsOrder++;
                BetCoefficient coefficient = item.FillByData(jsonObjectBlocks);
                if (coefficient == null)
                    continue;
                if (coefficient.IdBet == null)
                    coefficient.IdBet = groupsId;


                // Grouping only merges neighbouring items: GroupKeys A, A, B, A give three groups,
                // the last A separate from the first.
                if (currentGroup == null || currentGroup.Key != item.GroupKey)
                {
                    // A null GroupKey is not looked up in GroupNames, since
                    // Dictionary.ContainsKey rejects null keys; items without a dotted value path
                    // or label tag leave GroupKey null.
                    currentGroup = new BetsGroup(groupsId, 
                        item.GroupKey != null && GroupNames.ContainsKey(item.GroupKey) ? GroupNames[item.GroupKey] : (item.IsHead ? coefficient.Name : ""),
                        item.GroupKey, null) { VisualGroupId = item.VisualGroupId, Order = groupsOrder };
                    results.Add(currentGroup);
                }
                // Head items name the group above and are not stored as coefficients.
                if (item.IsHead == false)
                {
                    coefficient.Parent = currentGroup;
                    // Dictionary.Add throws if two items in one group produce the same key, for
                    // example the same value path twice or the same Order.
                    currentGroup.Coefficients.Add(coefficient.Key, coefficient);
                }

            }
            // Groups are already created in rising Order, and OrderBy is stable, so the sort keeps
            // that sequence.
            return results.OrderBy(p=> p.Order).ToList();
        }

        public override string ToString()
        {
            // Items are listed one per line using TemplateItem.ToString.
            return string.Format("CustomBetsTemplate (Id = {0}, Format=\n{1}',)", Id, string.Join("\n", Items));
        }


    }

}
