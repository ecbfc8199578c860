/*
 * Binds a dictionary of Withdrawal objects to an Android list and raises ItemCancelRequested or
 * ItemCupisRequested with a withdrawal's Id when that row's cancel or cupis button is pressed.
 * Click handlers are attached only when a row is first inflated. GetView therefore writes the
 * current withdrawal's Id into each button's Tag on every call, and the handlers read it back from
 * there. Each row can expand a tax detail block; which rows are expanded is kept in _openedItems
 * by Id, and toggling redraws the list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using Core.Utils;
using Core.DL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GUIAndroid.Screens
{
    public class WithdrawalsAdapter : BaseAdapter<Withdrawal>
    {
        public delegate void CancelItemEventHandler(object sender, long id);
        public event CancelItemEventHandler ItemCancelRequested;

        public delegate void CupisItemEventHandler(object sender, long id);
        public event CupisItemEventHandler ItemCupisRequested;

        protected Dictionary<long, Withdrawal> items;
        /// <summary>
        /// Replaces the data without notifying the list; NotifyDataSetChanged has to follow for the
        /// rows to be redrawn.
        /// </summary>
        public void SetData(Dictionary<long, Withdrawal> items)
        {
            this.items = items;
        }

        protected Activity context;
        protected string currency = "";

        /// <summary>
        /// Ids of withdrawals whose tax detail is expanded, keyed by Id rather than by position or
        /// view so the state stays with the withdrawal when rows are recycled.
        /// </summary>
        List<long> _openedItems;

        public WithdrawalsAdapter(Activity context, Dictionary<long, Withdrawal> items)
        {
            this.context = context;
            this.items = items;
            this._openedItems = new List<long>();

            Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out currency);
        }

        public override long GetItemId(int position)
        {
            return items.ElementAt(position).Value.Id;
        }

        public override Withdrawal this[int position]
        {
            get { return items.ElementAt(position).Value; }
        }

        public override int Count
        {
            get
            {
                return items.Count;
            }
        }

        protected void OnCancelButtonClicked(object sender, EventArgs e)
        {
            var btn = (ImageButton)sender;
            if (this.ItemCancelRequested != null)
                this.ItemCancelRequested(this, (long)btn.Tag);
        }

        protected void OnCUPISButtonClicked(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            if (this.ItemCupisRequested != null)
                this.ItemCupisRequested(this, (long)btn.Tag);
        }

        void onToggleClicked(object a, EventArgs d)
        {
            // The Tag holds the row's withdrawal Id; the first press adds it to _openedItems and
            // the next removes it, then NotifyDataSetChanged makes GetView redraw the rows with
            // the new state.
            var id = (long)((ImageView)a).Tag;
            if (_openedItems.Contains(id))
            {
                _openedItems.Remove(id);
            }
            else
            {
                _openedItems.Add(id);
            }

            this.NotifyDataSetChanged();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ImageButton cancelBtn;
            var withdrawal = items.ElementAt(position);
            View view = convertView;
            if (view == null)
            {
                // Handlers are attached only on a freshly inflated view; attaching them on every
                // GetView would stack another handler on a recycled row each time it is shown, so
                // one press would fire the event several times.
                view = context.LayoutInflater.Inflate(Resource.Layout.withdrawalsItemsForListView, null);
                Button cupisBtn = view.FindViewById<Button>(Resource.Id.cupisBtn);
                cancelBtn = view.FindViewById<ImageButton>(Resource.Id.cancelBtn);

                cancelBtn.Click += OnCancelButtonClicked;
                cupisBtn.Click += OnCUPISButtonClicked;

                view.FindViewById(Resource.Id.toggleWithdrawalInfo).Click += onToggleClicked;
            }
            // Looked up again outside the branch because a recycled view skips it; the Tags must
            // be reset on every call so the handlers report this row's Id and not the one the view
            // showed before.
            cancelBtn = view.FindViewById<ImageButton>(Resource.Id.cancelBtn);
            cancelBtn.Tag = withdrawal.Value.Id;
            var cupisBtn2 = view.FindViewById<Button>(Resource.Id.cupisBtn);
            cupisBtn2.Tag = withdrawal.Value.Id;
            view.FindViewById(Resource.Id.toggleWithdrawalInfo).Tag = withdrawal.Value.Id;

            TextView tView = view.FindViewById<TextView>(Resource.Id.date);
            tView.Text = withdrawal.Value.Date.Hour.ToString("00") + ":" + withdrawal.Value.Date.Minute.ToString("00");
            tView = view.FindViewById<TextView>(Resource.Id.day);
            tView.Text = withdrawal.Value.Date.Day.ToString("00") + "." + withdrawal.Value.Date.Month.ToString("00");
            tView = view.FindViewById<TextView>(Resource.Id.sCommentTextView);
            tView.Text = withdrawal.Value.Comment;

            tView = view.FindViewById<TextView>(Resource.Id.withdrawalSum);
            tView.Text = withdrawal.Value.Amount.ToString() + " " + currency;

            #region Fees and Taxes info block

            #region commission block

            // Gone removes the button from the layout entirely when IsCancellable or IsNavToCUPIS
            // is false.
            cancelBtn.Visibility = withdrawal.Value.IsCancellable ? ViewStates.Visible : ViewStates.Gone;
            cupisBtn2.Visibility = withdrawal.Value.IsNavToCUPIS ? ViewStates.Visible : ViewStates.Gone;

            tView = view.FindViewById<TextView>(Resource.Id.commissionSum);
            // The commission line appears only when CommissionSum has a value and is labelled with
            // the amount-without-fee string; the else branch hides and clears it so a recycled row
            // keeps no earlier value.
            if (withdrawal.Value.CommissionSum != null)
            {
                tView.Visibility = ViewStates.Visible;
                tView.Text = string.Format("{0}: {1} {2}",
                                             context.GetString(Resource.String.Requisites_AmountWithoutFee),
                                             withdrawal.Value.CommissionSum.Value,
                                             currency);
            }
            else
            {
                tView.Visibility = ViewStates.Gone;
                tView.Text = "";
            }
            #endregion

            #region taxes block 
            tView = view.FindViewById<TextView>(Resource.Id.taxSum);
            if (withdrawal.Value.TotalTax != null)
            {
                tView.Text = withdrawal.Value.TotalTax.Value + " " + currency;
            }
            else
            {
                tView.Text = "";
            }
            tView = view.FindViewById<TextView>(Resource.Id.totalSum);
            tView.Text = withdrawal.Value.TotalAmount.ToString() + " " + currency;

            var taxesOpened = _openedItems.Contains(withdrawal.Value.Id);
            // Invisible rather than Gone keeps the toggle's space in the layout when the
            // withdrawal has no taxes.
            view.FindViewById(Resource.Id.toggleWithdrawalInfo).Visibility = withdrawal.Value.Taxes.Count > 0 ? ViewStates.Visible : ViewStates.Invisible;

            // Opens only when taxes exist and the Id is in _openedItems; each list is joined with
            // "; ", so taxes with Sum 10 and 20 give "10 S; 20 S", where S is the currency symbol.
            if (withdrawal.Value.Taxes.Count > 0 && taxesOpened)
            {
                tView = view.FindViewById<TextView>(Resource.Id.taxSumTextView);
                tView.Text = string.Join("; ", withdrawal.Value.Taxes.Select(getTaxSum));
                view.FindViewById(Resource.Id.taxSumLayout).Visibility = ViewStates.Visible;
                tView = view.FindViewById<TextView>(Resource.Id.withdrawalSumTextView);
                tView.Text = string.Join("; ", withdrawal.Value.Taxes.Select(getWithdrawalSum));

            }
            else
            {
                view.FindViewById(Resource.Id.taxSumLayout).Visibility = ViewStates.Gone;
            }
            #endregion

            #endregion

            #region Status Info Block
            tView = view.FindViewById<TextView>(Resource.Id.statusTextView);
            // Every branch sets both colour and text, which a recycled row needs; any status other
            // than the four listed shows a red ---.
            switch (withdrawal.Value.Status)
            {
                case Withdrawal.WithdrawalStatus.Completed:
                    tView.SetTextColor(Android.Graphics.Color.Green);
                    tView.Text = context.GetString(Resource.String.Withdrawal_Status_Completed);
                    break;
                case Withdrawal.WithdrawalStatus.Canceled:
                    tView.SetTextColor(Android.Graphics.Color.Red);
                    tView.Text = context.GetString(Resource.String.Withdrawal_Status_Canceled);
                    break;
                case Withdrawal.WithdrawalStatus.Pending:
                    tView.SetTextColor(Android.Graphics.Color.DarkOrange);
                    tView.Text = context.GetString(Resource.String.Withdrawal_Status_Pending);
                    break;
                case Withdrawal.WithdrawalStatus.Expired:
                    tView.SetTextColor(Android.Graphics.Color.Red);
                    tView.Text = context.GetString(Resource.String.Withdrawal_Status_Expired);
                    break;
                default:
                    tView.SetTextColor(Android.Graphics.Color.Red);
                    tView.Text = "---";
                    break;
            }
            #endregion

            // Even positions get the light selector and odd ones the transparent one.
            if (position % 2 == 0)
                view.SetBackgroundResource(Resource.Mipmap.light_rowselector);
            else
                view.SetBackgroundResource(Resource.Mipmap.transparent_rowselector);
            return view;
        }

        /// <summary>
        /// Builds one entry of the tax detail line: the tax's Sum followed by the currency symbol.
        /// </summary>
        private string getTaxSum(TaxInfo t)
        {
            return t.Sum.ToString() + " " + currency;
        }

        /// <summary>
        /// Builds one entry of the withdrawal detail line: the tax's TaxSum followed by the
        /// currency symbol.
        /// </summary>
        private string getWithdrawalSum(TaxInfo t)
        {
            return t.TaxSum.ToString() + " " + currency;
        }
    }
}
