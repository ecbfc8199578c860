using System;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GUIAndroid;
using GUIAndroid.Screens;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// Lets the user pick a begin-date filter or reset it; the host activity must implement
    /// IFilterableByBeginDate and receives each choice.
    /// </summary>
    public class FilterByBeginDateFragment : Android.Support.V4.App.Fragment
    {
        ListView listView;
        /// <summary>
        /// Available filter adapter
        /// </summary>
        private BeginDateFilterAdapter filterAdapter;

        /// <summary>
        /// Available filters
        /// </summary>
        private string[] filters;

        /// <summary>
        /// Reset button
        /// </summary>
        private Button btnReset;

        /// <summary>
        /// Current selection
        /// </summary>
        private int currentFilter;

        /// <summary>
        /// Create a new instance of FilterByBeginDateFragment, providing the items and the default item as arguments
        /// </summary>
        public static FilterByBeginDateFragment NewInstance(string[] items, int defaultItem)
        {
            var frag = new FilterByBeginDateFragment();
            Bundle args = new Bundle();
            args.PutStringArray(Shared.Resources.bkArray, items);
            args.PutInt(Shared.Resources.bkDefaultItem, defaultItem);
            frag.Arguments = args;
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FilterByBeginDateLayout, container, false);
        }

        /// <summary>
        /// Called immediately after CreateView has returned, but before any saved state has been restored in to the view
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            //Restore state if possible
            if (savedInstanceState != null)
            {
                // Saved state takes precedence over the creation arguments; both use the same
                // keys, so either source gives the same filters and selection.
                currentFilter = savedInstanceState.GetInt(Shared.Resources.bkDefaultItem);
                filters = savedInstanceState.GetStringArray(Shared.Resources.bkArray);
            }
            else
            {
                currentFilter = Arguments.GetInt(Shared.Resources.bkDefaultItem);
                filters = Arguments.GetStringArray(Shared.Resources.bkArray);
            }

            filterAdapter = new BeginDateFilterAdapter(Activity, filters, this.currentFilter);

            //Initializa controls
            listView = view.FindViewById<ListView>(Resource.Id.lvFilter);
            listView.Adapter = filterAdapter;
            // Click handlers only notify the host; currentFilter is not updated here, so saved
            // state keeps the selection passed in.
            listView.ItemClick += ListView_ItemClick;

            (btnReset = view.FindViewById<Button>(Resource.Id.btnResetFilter)).Click += FilterHistoryFragment_Click;
        }

        /// <summary>
        /// Handle list view item click event
        /// </summary>
        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            //update popup fragment so changes could take an effect in calling activity
            (this.Activity as IFilterableByBeginDate).OnFilterChanged((int)e.Id);
        }

        /// <summary>
        /// Handle reset button click event
        /// </summary>
        private void FilterHistoryFragment_Click(object sender, EventArgs e)
        {
            //update popup fragment so changes could take an effect in calling activity
            (this.Activity as IFilterableByBeginDate).OnFilterCanceled();
        }

        /// <summary>
        /// Saves the filter list and selection under the argument keys so OnViewCreated can restore
        /// them the same way.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            //Save state if possible
            outState.PutInt(Shared.Resources.bkDefaultItem, this.currentFilter);
            outState.PutStringArray(Shared.Resources.bkArray, this.filters);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Fails at attach time so a host without IFilterableByBeginDate is caught before any
            // click handler casts the activity and calls it.
            if (!(context is IFilterableByBeginDate))
                throw new NotImplementedException(Resources.GetString(Resource.String.IFilterableByBeDate_NotImplementedException));
        }
    }
}
