/*
 * Child row holder for a cashbox entry: it looks up the address and working-hours text views once,
 * when constructed, so that binding only has to set their text.
 */
using Android.Views;
using Android.Widget;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Adapters
{
    public class CashboxViewHolder : ChildViewHolder
    {
        public TextView Address { get; private set; }
        public TextView Worktime { get; private set; }

        public CashboxViewHolder(View itemView) : base(itemView)
        {
            Address = itemView.FindViewById<TextView>(Resource.Id.cashbox_address);
            Worktime = itemView.FindViewById<TextView>(Resource.Id.cashbox_worktime);
        }
    }

}
