/*
 * Binds an observable list of helpdesk messages to a RecyclerView, one row layout per message,
 * with a time header and a body. The body is plain dark gray text when no username is set.
 * Otherwise the username appears in bold on its own line above the message, coloured by sender
 * status. The adapter keeps a reference to the caller's collection, so ItemCount and binding read
 * its current contents.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using Core.BL;

namespace GUIAndroid.Screens {
	public class HelpdeskMessagesAdapter : RecyclerView.Adapter {
		ObservableCollection<HelpdeskMessage> list;
		public HelpdeskMessagesAdapter (ObservableCollection<HelpdeskMessage> items) {
			list = items;
			}

		public override int ItemCount {
			get {
				return list.Count;
				}
			}

		public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType) {
			return new HelpdeskMessageHolder (LayoutInflater.From (parent.Context).Inflate (Resource.Layout.RowItem_HelpdeskMessage, parent, false));
			}

		public override void OnBindViewHolder (RecyclerView.ViewHolder holder, int position) {
			var myHolder = holder as HelpdeskMessageHolder;
			var item = list.ElementAt (position);
			// Fields are not zero-padded, so 9:05:03 renders as "9:5:3".
			myHolder.Header.Text = item.Timestamp.Hour.ToString () + ":" + item.Timestamp.Minute.ToString () + ":" + item.Timestamp.Second.ToString ();
			if (string.IsNullOrEmpty (item.Username)) {
				myHolder.Body.Text = item.Message;
				myHolder.Body.SetTextColor (Color.DarkGray);
				}
			else {
				var text = new SpannableString (string.Format ("{0}\r\n{1}", item.Username, item.Message));
				// The span end Username.Length + 1 covers the name plus the '\r' of the separator;
				// for "Ann" it styles characters 0 to 3.
				text.SetSpan (new StyleSpan (TypefaceStyle.Bold), 0, item.Username.Length + 1, SpanTypes.ExclusiveExclusive);
				var status = item.Status;
				// Statuses other than these two keep the default text colour.
				if (status == HelpdeskMessage.StatusEnum.UserMessage) {
					text.SetSpan (new ForegroundColorSpan (Color.Black), 0, item.Username.Length + 1, 0);
					}
				else if (status == HelpdeskMessage.StatusEnum.OperatorMessage) {
					text.SetSpan (new ForegroundColorSpan (Color.Blue), 0, item.Username.Length + 1, 0);
					}
				myHolder.Body.TextFormatted = text;
				}
			}

		class HelpdeskMessageHolder : RecyclerView.ViewHolder {
			public TextView Header { get; private set; }
			public TextView Body { get; private set; }

			public HelpdeskMessageHolder (View itemView) : base (itemView) {
				Header = itemView.FindViewById<TextView> (Resource.Id.Id_Helpdesk_Header);
				Body = itemView.FindViewById<TextView> (Resource.Id.Id_Helpdesk_Body);
				}

			}
		}
	}
