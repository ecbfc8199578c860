/*
 * Binds a dictionary of Operation objects to an Android list. Each row shows the operation's date
 * as day.month and hour:minute, its name, its comment and a two-decimal sum followed by a currency
 * symbol looked up once in the constructor. Rows are addressed by position in the dictionary's
 * enumeration order and alternate between two background selectors.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Core.BL;
using Core.BL.Managers;
using System.Collections.Generic;
using System.Linq;
using Core.Utils;
using Core.DL;

namespace GUIAndroid.Screens
{
    public class OperationsAdapter : BaseAdapter<Operation>
    {
        /// <summary>
        /// Swaps in a new dictionary without notifying the list, so callers need to call
        /// NotifyDataSetChanged afterwards for Count and the rows to be read again.
        /// </summary>
        public void SetData(Dictionary<long, Operation> items)
        {
            _items = items;
        }

        private Dictionary<long, Operation> _items;
        private Activity _context;
        private string _currencySymbol = "";

        public OperationsAdapter(Activity context, Dictionary<long, Operation> items)
        {
            this._context = context;
            this._items = items;
            Utils.TryGetCurrencySymbolByCode(LanguageMapper.CurrentLanguage, AuthorizationManager.accountInfo.IdType, out _currencySymbol);
        }

        public override long GetItemId(int position)
        {
            // Position indexes the dictionary's enumeration order, and ElementAt walks from the
            // first entry on each call; the id returned is the Operation's own Id, not the
            // position.
            return _items.ElementAt(position).Value.Id;
        }

        public override Operation this[int position]
        {
            get { return _items.ElementAt(position).Value; }
        }

        public override int Count
        {
            get
            {
                return _items.Count;
            }
        }
        
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var x = _items.ElementAt(position);
            var item = x.Value;
            var view = convertView;
            if (view == null)
            {
                view = _context.LayoutInflater.Inflate(Resource.Layout.operationItemsForListView, null);
            }

            // The 00 format pads each part to two digits, so 5 March at 9:07 reads 05.03 and
            // 09:07.
            view.FindViewById<TextView>(Resource.Id.day).Text =
                item.Date.Day.ToString("00") + "." + item.Date.Month.ToString("00");
            view.FindViewById<TextView>(Resource.Id.date).Text =
                item.Date.Hour.ToString("00") + ":" + item.Date.Minute.ToString("00");
            view.FindViewById<TextView>(Resource.Id.operationName).Text = item.Name;
            view.FindViewById<TextView>(Resource.Id.operationComment).Text = item.Comment;
            view.FindViewById<TextView>(Resource.Id.operationSum).Text = item.Sum.ToString("0.00") + " " + _currencySymbol;

            // Even positions get the light selector and odd ones the transparent one, so rows 0,
            // 1, 2 are light, transparent, light.
            if (position % 2 == 0)
                view.SetBackgroundResource(Resource.Mipmap.light_rowselector);
            else
                view.SetBackgroundResource(Resource.Mipmap.transparent_rowselector);
            return view;
        }
    }
}
