// Stand-in for the layout containers of Android.Widget (Mono.Android): LinearLayout, FrameLayout, RelativeLayout,
// TableLayout/TableRow, ScrollView/HorizontalScrollView, AbsoluteLayout, RadioGroup. They only hold children.
using System;
using Android.Content;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public class LinearLayout : ViewGroup
	{
		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public float Weight;
			public GravityFlags Gravity;
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height)
			{
				Weight = weight;
			}

			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
		}

		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override void OnApplyAttributes(XmlAttributeSet a)
		{
			base.OnApplyAttributes(a);
			if (a.Get("orientation") == "vertical")
				Orientation = Orientation.Vertical;
		}

		public Orientation Orientation { get; set; }
		public GravityFlags Gravity { get; set; }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class TableLayout(Context context) : LinearLayout(context);
	public class TableRow(Context context) : LinearLayout(context);
	public class ScrollView(Context context) : FrameLayout(context);
	public class HorizontalScrollView(Context context) : FrameLayout(context);
	public class AbsoluteLayout(Context context) : ViewGroup(context);
	public class RadioGroup(Context context) : LinearLayout(context)
	{
		public int CheckedRadioButtonId { get; private set; } = -1;
		/// <summary>
		/// Android also checks the button with the given id. This stub only records the id and
		/// unchecks the other checked radio buttons.
		/// </summary>
		public void Check(int id)
		{
			CheckedRadioButtonId = id;
			foreach (var v in Droid.Walk(this))
				if (v is RadioButton rb && rb.Id != id && rb.Checked)
					rb.Checked = false;
		}
	}
}
