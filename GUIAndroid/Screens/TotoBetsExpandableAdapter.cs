/*
 * Binds championship groups and their bet events into an expandable recycler list. Group rows show
 * a name, a sport icon and a sport colour. Event rows show the title, order, date, outcome
 * percentages and which outcomes are selected. The group list is held by reference and refilled in
 * place by SetData.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.Utils;
using Java.Lang;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
    public class TotoBetsExpandableAdapter : ExpandableRecyclerAdapter<ChampionshipViewHolder, EventViewHolder>
    {
        /// <summary>
        /// Clears and refills the list object received in the constructor instead of replacing it,
        /// so any other holder of that same reference sees the new items.
        /// </summary>
        public void SetData(List<IParentObject> items)
        {
            ParentItemList.Clear();
            ParentItemList.AddRange(items);
        }

        private LayoutInflater mInflater;
        private List<IParentObject> ParentItemList;

        public TotoBetsExpandableAdapter(Context context, List<IParentObject> itemList) : base(context, itemList)
        {
            mInflater = LayoutInflater.From(context);
            this.ParentItemList = itemList;
        }

        public override ChampionshipViewHolder OnCreateParentViewHolder(ViewGroup parentViewGroup)
        {
            // Inflated with attachToRoot false; the recycler attaches the row itself.
            var view = mInflater.Inflate(Resource.Layout.toto_parent, parentViewGroup, false);
            return new ChampionshipViewHolder(view);
        }

        public override EventViewHolder OnCreateChildViewHolder(ViewGroup childViewGroup)
        {
            var view = mInflater.Inflate(Resource.Layout.toto_bet_item, childViewGroup, false);
            var holder = new EventViewHolder(view);
            holder.FirstClicked += (s, d) =>
            {
                
            };
            holder.DrawClicked += (s, d) =>
            {
                
            };
            holder.SecondClicked += (s, d) =>
            {
                
            };
            return holder;
        }

        public override void OnBindParentViewHolder(ChampionshipViewHolder parentViewHolder, int position, object parentObject)
        {
            // Parent objects must be TotoChampItem, or the cast throws.
            var championship = (TotoChampItem)parentObject;

            parentViewHolder.Name.Text = championship.Name;
            
            // Looks up a drawable named after the sport id, e.g. IdSport 3 searches for sport_3;
            // GetIdentifier returns 0 when none exists, which selects icon_other.
            var resId = Application.Context.Resources.GetIdentifier(string.Format("sport_{0}", championship.IdSport), "drawable", Application.Context.PackageName);
            if (resId > 0)
                parentViewHolder.Icon.SetImageResource(resId);
            else
                parentViewHolder.Icon.SetImageResource(Resource.Drawable.icon_other);

            // Sports listed in SportTypeColors get that colour as hex digits after '#'. "X" drops
            // leading zeros, so a stored value must print as six or eight digits for ParseColor to
            // accept it. Other sports get #00546E.
            if (SportTypeColors.Color.ContainsKey(championship.IdSport))
            {
                parentViewHolder.ItemView.SetBackgroundColor(Android.Graphics.Color.ParseColor("#" + SportTypeColors.Color[championship.IdSport].ToString("X")));
            }
            else
            {
                parentViewHolder.ItemView.SetBackgroundColor(Android.Graphics.Color.ParseColor("#00546E"));
            }
        }

        public override void OnBindChildViewHolder(EventViewHolder childViewHolder, int position, object childObject)
        {
            // Child objects must be TotoBetItem for this cast.
            var betInfo = (TotoBetItem)childObject;

            childViewHolder.Name.Text = betInfo.EventTitle;
            childViewHolder.Number.Text = string.Format("{0}. {1}", Application.Context.GetString(Resource.String.match_text), betInfo.Order);
            // Shows the short date, then hour and minute padded to two digits, so 9:05 becomes
            // "09:05".
            childViewHolder.Date.Text = string.Format("{0}, {1}:{2}", betInfo.Date.ToShortDateString(), betInfo.Date.Hour.ToString("00"), betInfo.Date.Minute.ToString("00"));

            // Each percentage gets a leading percent sign, e.g. PWinDraw 35 shows "%35".
            childViewHolder.DrawPercent.Text = string.Format("%{0}", betInfo.PWinDraw);
            childViewHolder.FirstPercent.Text = string.Format("%{0}", betInfo.PWinFirst);
            childViewHolder.SecondPercent.Text = string.Format("%{0}", betInfo.PWinSecond);

            // Selection states are reapplied on every bind so a recycled row keeps no flags from
            // another event; the holder also keeps the bound item.
            childViewHolder.Draw.Selected = betInfo.IsDrawChecked;
            childViewHolder.First.Selected = betInfo.IsFirstChecked;
            childViewHolder.Second.Selected = betInfo.IsSecondChecked;
            childViewHolder.totoBetItem = betInfo;

            // Odd positions get cell_background and even ones cell_border, set in both cases
            // because rows are recycled.
            if (position % 2 != 0)
                childViewHolder.ItemView.SetBackgroundResource(Resource.Drawable.cell_background);
            else
                childViewHolder.ItemView.SetBackgroundResource(Resource.Drawable.cell_border);
        }
    }
}
