/*
 * Shows cashboxes grouped by city in an expandable list, and reloads them each time the screen
 * resumes or the user pulls to refresh. OnCreate sets up the layout and the sliding menu, then
 * binds an adapter to an empty shared list. RefreshList fetches the cashboxes and rebuilds that
 * list as one parent per city, with the city's cashboxes as its children. It then binds a fresh
 * adapter. If loading fails, an error is shown and the list is left as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MonoDroid.TimesSquare;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using GUIAndroid.Adapters;
using Newtonsoft.Json;
using SQLite;
using XamDroid.ExpandableRecyclerView;

namespace GUIAndroid.Screens
{
    [Activity(Label = "CashboxesActivity")]
    public class CashboxesActivity : CommonFragmentScreen
    {
        /// <summary>
        /// A city entry that the expandable adapter shows as a group header, with that city's
        /// cashboxes as its children.
        /// </summary>
        class Parent : Core.BL.City, IParentObject
        {
            #region Implementation of IParentObject

            public List<object> ChildObjectList { get; set; }

            public Parent()
            {
                // Starting with an empty list lets RefreshList append children with AddRange
                // without a null check.
                ChildObjectList = new List<object>();
            }

            #endregion
        }

        /// <summary>
        /// Shared between the adapter and RefreshList, which clears and refills it in place.
        /// </summary>
        List<IParentObject> dataList;
        RecyclerView recyclerView;
        CashboxesExpandableAdapter adapter;

        #region Lifecycle callbacks

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.SetContentView(Resource.Layout.CashboxesActivity);
            this.SetSlidingMenuView(Resource.Layout.PreMatch_SportView);
            this.CreateSlidingMenu(Resource.Layout.menu_layout);


            this.dataList = new List<IParentObject>();

            this.recyclerView = this.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            this.adapter = new GUIAndroid.Adapters.CashboxesExpandableAdapter(this, this.dataList);
            // Restores the saved expand and collapse state from the bundle, which is null on a
            // first launch.
            this.adapter.OnRestoreInstanceState(savedInstanceState);
            // Lets a tap on either the parent row or its icon toggle expansion.
            this.adapter.ParentAndIconExpandOnClick = true;
            this.recyclerView.SetAdapter(this.adapter);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // RefreshList changes views and the bound list, so it is started on the UI thread.
            this.RunOnUiThread(async () =>
            {
                await RefreshList();
            });
        }
        #endregion

        #region Protected methods

        protected override async void HandleRefresh(object sender, EventArgs e)
        {
            // The list reloads only while refresher is not clickable, but the refresh spinner is
            // turned off in both cases.
            if (!this.refresher.Clickable)
            {
                await this.RefreshList();
            }

            this.refresher.Refreshing = false;
        }

        protected async Task RefreshList()
        {
            this.ShowLoading();
            var asyncData = await CassesManager.GetCassesTaskAsync(
                CancellationToken.None, LanguageMapper.CurrentLanguage);
            // The loading indicator is hidden before the result is checked, so it goes away on
            // both success and error.
            this.HideLoading();

            if (asyncData.Error == null)
            {
                this.dataList.Clear();

                // Example: cashboxes in cities A, B, A give two groups, A with two children and B
                // with one.
                var grouped = asyncData.Casses.GroupBy(a => a.City).ToDictionary(a => a.Key, a => a.ToList());
                foreach (var key in grouped.Keys)
                {
                    var parent = new Parent()
                    {
                        Name = key
                    };
                    parent.ChildObjectList.AddRange(grouped[key]);
                    this.dataList.Add(parent);
                }

                // Bind adapter.
                this.adapter = new CashboxesExpandableAdapter(this, this.dataList);
                // The flag is set again because this is a new adapter instance.
                this.adapter.ParentAndIconExpandOnClick = true;
                this.recyclerView.SetAdapter(this.adapter);
            }
            else
            {
                // On failure the previously shown list is kept, and the error is reported with a
                // localized text.
                ShowErrorDetails(Resource.String.Loc_TextError, asyncData.Error);
            }
        }
        #endregion
    }
}
