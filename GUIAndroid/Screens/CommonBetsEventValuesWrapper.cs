/*
 * Turns a dictionary of GroupsContainer values into parent items for an expandable recycler view.
 * Each container is wrapped so that its row values become that parent's children.
 */
using System.Collections.Generic;
using static Core.BL.SportEvent;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
    public class CommonBetsEventValuesWrapper
    {
        public CommonBetsEventValuesWrapper() { }

        public static void GenerateList(List<IParentObject> target, Dictionary<long, GroupsContainer> items,
            bool clear = false)
        {
            // Without clear, wrappers are added after any existing entries, so calling twice with
            // the same items lists each group twice.
            if (clear) target.Clear();

            foreach (var item in items)
            {
                // Dictionary keys are dropped, and the order follows the dictionary's enumeration.
                target.Add(new GroupsContainerWrapper(item.Value));
            }
        }

        public class GroupsContainerWrapper : IParentObject
        {
            private List<object> _groupsRowList;

            List<object> IParentObject.ChildObjectList
            {
                get { return _groupsRowList; }
                set { this._groupsRowList = value; }
            }

            public GroupsContainer obj;

            public GroupsContainerWrapper(GroupsContainer container)
            {
                obj = container;
                // Holds the row values present at construction; the row keys are dropped.
                _groupsRowList = new List<object>();
                foreach (var item in container.Rows)
                {
                    _groupsRowList.Add(item.Value);
                }
            }
        }
    }
}
