/*
 * Binds a two-level expandable list where parent rows show a City and child rows show a Cashbox.
 * The base adapter asks for view holders through the OnCreate methods and fills them through the
 * OnBind methods. Parents use the row_country layout in a CityViewHolder, and children use
 * row_cashbox in a CashboxViewHolder.
 */
using Core.BL;
using Android.Content;
using Android.Views;
using GUIAndroid.Screens;
using System.Collections.Generic;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Adapters
{
    public class CashboxesExpandableAdapter : ExpandableRecyclerAdapter<CityViewHolder, CashboxViewHolder>
    {
        private List<IParentObject> itemList;
        private LayoutInflater inflater;

        public CashboxesExpandableAdapter(Context context, List<IParentObject> itemList)
            : base(context, itemList)
        {
            this.inflater = LayoutInflater.From(context);
            this.itemList = itemList;
        }

        public override CityViewHolder OnCreateParentViewHolder(ViewGroup parentViewGroup)
        {
            // Passing false for attachToRoot lets the recycler attach the row itself, while the
            // parent still supplies layout params.
            var o = inflater.Inflate(Resource.Layout.row_country, parentViewGroup, false);
            return new CityViewHolder(o);
        }

        public override CashboxViewHolder OnCreateChildViewHolder(ViewGroup childViewGroup)
        {
			var o = inflater.Inflate(Resource.Layout.row_cashbox, childViewGroup, false);
            return new CashboxViewHolder(o);
        }

        public override void OnBindParentViewHolder(CityViewHolder parentViewHolder, int position, object parentObject)
        {
            // Every parent object must be a City; any other IParentObject throws
            // InvalidCastException here.
            City city = (City) parentObject;

            parentViewHolder.Name.Text = city.Name;
        }

        public override void OnBindChildViewHolder(CashboxViewHolder childViewHolder, int position, object childObject)
        {
            // Every child object must be a Cashbox, or the cast throws.
            Cashbox cashbox = (Cashbox)childObject;

            childViewHolder.Address.Text = cashbox.Address;
            childViewHolder.Worktime.Text = cashbox.WorkTime;
        }
    }
}
