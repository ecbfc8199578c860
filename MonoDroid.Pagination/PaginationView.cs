// The paging library's view: a row of page buttons (previous, up to five page numbers around the current page,
// next) and a spinner of all pages; a tap on any of them raises PageClicked with the 1-based page number.
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace MonoDroid.Pagination
{
	/// <summary>How a page button shows: the current page, another page that can be opened, or none (an arrow at an end).</summary>
	public enum PageNumberState
	{
		Active,
		Available,
		Unavailable,
	}

	public class PaginationView : LinearLayout
	{
		const int VisiblePages = 5;

		readonly Button previous;
		readonly Button next;
		readonly Button[] pageButtons;
		readonly Spinner pages;
		bool filling;

		public PaginationView(Context context) : this(context, null) { }

		public PaginationView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = Orientation.Horizontal;
			previous = AddButton(Resource.Id.btnPrev, "<");
			var ids = new[] { Resource.Id.btn1, Resource.Id.btn2, Resource.Id.btn3, Resource.Id.btn4, Resource.Id.btn5 };
			pageButtons = ids.Select(id => AddButton(id, "")).ToArray();
			next = AddButton(Resource.Id.btnNext, ">");
			pages = new Spinner(context) { Id = Resource.Id.spPages };
			pages.ItemSelected += (s, e) =>
			{
				if (!filling && e.Position + 1 != CurrentPage)
					OnPage(e.Position + 1);
			};
			AddView(pages);
			previous.Click += (s, e) =>
			{
				if (CurrentPage > 1)
					OnPage(CurrentPage - 1);
			};
			next.Click += (s, e) =>
			{
				if (CurrentPage < PagesCount)
					OnPage(CurrentPage + 1);
			};
			foreach (var b in pageButtons)
				b.Click += (s, e) => OnPage(((Java.Lang.Integer)((Button)s).Tag).IntValue());
			Init(0, 0);
		}

		/// <summary>Raised with the 1-based page the user picked (also when it is the current page).</summary>
		public event EventHandler<int> PageClicked;

		public int PagesCount { get; private set; }

		public int CurrentPage { get; private set; }

		Button AddButton(int id, string text)
		{
			var b = new Button(Context) { Id = id, Text = text };
			AddView(b);
			return b;
		}

		/// <summary>Lays the buttons out for pagesCount pages with currentPage (1-based) shown as the active one.</summary>
		public void Init(int pagesCount, int currentPage)
		{
			PagesCount = Math.Max(0, pagesCount);
			CurrentPage = PagesCount == 0 ? 0 : Math.Max(1, Math.Min(currentPage, PagesCount));
			var first = Math.Max(1, Math.Min(CurrentPage - VisiblePages / 2, PagesCount - VisiblePages + 1));
			for (var i = 0; i < pageButtons.Length; i++)
			{
				var page = first + i;
				var b = pageButtons[i];
				if (page <= PagesCount)
				{
					b.Text = page.ToString();
					b.Tag = new Java.Lang.Integer(page);
					b.Visibility = ViewStates.Visible;
					SetState(b, page == CurrentPage ? PageNumberState.Active : PageNumberState.Available);
				}
				else
				{
					b.Tag = null;
					b.Visibility = ViewStates.Gone;
					SetState(b, PageNumberState.Unavailable);
				}
			}
			SetState(previous, CurrentPage > 1 ? PageNumberState.Available : PageNumberState.Unavailable);
			SetState(next, CurrentPage < PagesCount ? PageNumberState.Available : PageNumberState.Unavailable);
			previous.Visibility = next.Visibility = PagesCount > 1 ? ViewStates.Visible : ViewStates.Gone;
			filling = true;
			pages.Adapter = new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleSpinnerItem, Enumerable.Range(1, PagesCount).Select(p => p.ToString()).ToList());
			if (CurrentPage > 0)
				pages.SetSelection(CurrentPage - 1);
			pages.Visibility = PagesCount > VisiblePages ? ViewStates.Visible : ViewStates.Gone;
			Post(() => filling = false);
		}

		void SetState(Button b, PageNumberState state)
		{
			b.Enabled = state != PageNumberState.Unavailable;
			b.Selected = state == PageNumberState.Active;
		}

		void OnPage(int page)
		{
			if (page < 1 || page > PagesCount)
				return;
			Init(PagesCount, page);
			PageClicked?.Invoke(this, page);
		}
	}
}
