/*
 * Binds an expandable recycler list of bet coefficient groups. Parent rows show a group name on
 * alternating backgrounds. Each child row is rebuilt from nothing on every bind from a GroupsRow,
 * with coefficients laid out up to four per horizontal row. A Fora cell can be hidden and its name
 * and value moved into the label of the Common coefficient after it. Recent value changes flash
 * the cell background red or green, and tapping a Common coefficient raises CoefficientClicked.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using XamDroid.ExpandableRecyclerView;
using Android.Support.V4.Content;
using Android.Graphics;
using Android.Animation;
using Android.Views.Animations;
using Core.BL;
using Java.Lang;
using SQLite;

namespace GUIAndroid.Screens
{
	public class CoefficientsExpandableAdapter : ExpandableRecyclerAdapter<CoefficientsExpandableAdapter.ContainerViewHolder, CoefficientsExpandableAdapter.CoefficientsViewHolder>
	{
		/// <summary>
		/// Raised with the coefficient whose value cell was tapped; only Common coefficients
		/// subscribe to the click.
		/// </summary>
		public event EventHandler<BetCoefficient> CoefficientClicked;
		LayoutInflater inflater;
        public CoefficientsExpandableAdapter(Context context, List<IParentObject> itemList)
                : base(context, itemList)
        {
					inflater = LayoutInflater.From(context);

        }

		/// <summary>
		/// Shows these groups in place of the present ones; the list may be the one the adapter was
		/// made with.
		/// </summary>
		public void SetData(List<IParentObject> groups)
		{
			// The copy is taken before clearing, because if groups is the adapter's own parent
			// list, clearing first would also empty the source.
			var shown = new List<IParentObject>(groups);
			_parentItemList.Clear();
			_parentItemList.AddRange(shown);
		}

		public override ContainerViewHolder OnCreateParentViewHolder(ViewGroup parentViewGroup)
		{
			return new ContainerViewHolder(inflater.Inflate(Resource.Layout.CoefficientsContainerView, parentViewGroup, false));
		}
		public override CoefficientsViewHolder OnCreateChildViewHolder(ViewGroup childViewGroup)
		{
			return new CoefficientsViewHolder(inflater.Inflate(Resource.Layout.CoefficientsGroupView, childViewGroup, false));
		}
		public override void OnBindParentViewHolder(ContainerViewHolder parentViewHolder, int position, object parentObject)
		{
			// Every parent object is expected to be a GroupsContainerWrapper; any other type makes
			// the as-cast null and the .obj access throws.
			var item = (parentObject as CommonBetsEventValuesWrapper.GroupsContainerWrapper).obj;
			parentViewHolder.Name.Text = item.Name;
			// Stripes follow the group's index in the parent list rather than the bind position,
			// so each group keeps its color however many children are expanded above it.
			if (_parentItemList.IndexOf(parentObject as IParentObject) % 2 == 0)
                parentViewHolder.ItemView.SetBackgroundResource(Resource.Drawable.container2);
            else
                parentViewHolder.ItemView.SetBackgroundResource(Resource.Drawable.container1);
		}

		public override void OnBindChildViewHolder(CoefficientsViewHolder childViewHolder, int position, object childObject)
		{
			SportEvent.GroupsRow item = (SportEvent.GroupsRow)childObject;
			// Cutoff for highlights: a change stamped within the last five seconds still animates,
			// and anything older gets the plain color.
			var td = DateTime.Now.AddSeconds(-5);

			// Child views are copied out before RemoveAllViews, because the copy is then the only
			// way to reach and dispose them.
			var listItems = ((childViewHolder.ItemView) as LinearLayout);
			var views = new View[listItems.ChildCount];
			for (var i = 0; i < views.Length; i++) {
				views[i] = listItems.GetChildAt(i);
			}
			listItems.RemoveAllViews();
			for (var i = 0; i < views.Length; i++) {
				views[i].Dispose();
			}

			// A non-blank row name becomes a centered header above the coefficient rows.
			if (!string.IsNullOrWhiteSpace(item.Name))
			{
				var ungroupedItemLayout = new TextView(listItems.Context);
				ungroupedItemLayout.Gravity = GravityFlags.CenterHorizontal;
				ungroupedItemLayout.LayoutParameters = new LinearLayout.LayoutParams(
						ViewGroup.LayoutParams.MatchParent,
						ViewGroup.LayoutParams.WrapContent, 1.0f);
				listItems.AddView(ungroupedItemLayout);
				ungroupedItemLayout.Text = item.Name;
			}
			foreach (var row in item.Groups)
			{
				var rowLayout = (LinearLayout)inflater.Inflate(Resource.Layout.CoefficientsParamsContainer, null);
				rowLayout.LayoutParameters = new LinearLayout.LayoutParams(
						ViewGroup.LayoutParams.MatchParent,
						ViewGroup.LayoutParams.MatchParent, 1.0f);
				listItems.AddView(rowLayout);
				var defaultType = "";
				var isLayoutHasDefault = false;
				LinearLayout defaultLayout = null;
				var ind = 0;
				// ind counts cells in the current horizontal row, and a fifth cell starts a new
				// row, so six coefficients are laid out as rows of 4 and 2.
				foreach (var bec in row.Value.Coefficients)
				{
					++ind;
					if (ind > 4)
					{
						ind = 1;
						rowLayout = (LinearLayout)inflater.Inflate(Resource.Layout.CoefficientsParamsContainer, null);
						rowLayout.LayoutParameters = new LinearLayout.LayoutParams(
							ViewGroup.LayoutParams.MatchParent,
							ViewGroup.LayoutParams.MatchParent, 1.0f);
						listItems.AddView(rowLayout);
					}
					LinearLayout groupLayout;
					// Team coefficients inflate their own layout, and every other type uses the
					// common one.
					if (bec.Value.CoefficientType == BetCoefficient.ValueType.Team)
					{
						groupLayout = (LinearLayout)inflater.Inflate(Resource.Layout.CoefficientsTeamLayout, null);
					}
					else
					{
						groupLayout = (LinearLayout)inflater.Inflate(Resource.Layout.CoefficientsLayout, null);
					}
					groupLayout.LayoutParameters = new LinearLayout.LayoutParams(
						ViewGroup.LayoutParams.MatchParent,
						ViewGroup.LayoutParams.MatchParent, 1.0f);
					rowLayout.AddView(groupLayout);
					var coefValue = groupLayout.FindViewById<TextView>(Resource.Id.CategoryName);
					// A Common cell right after a Fora takes the Fora's "name value" text as its
					// label, and the Fora cell is hidden, so the pair shows as one cell.
					if (isLayoutHasDefault && bec.Value.CoefficientType == BetCoefficient.ValueType.Common)
					{
						coefValue.Text = defaultType;
						defaultLayout.Visibility = ViewStates.Gone;
					}
					else
					{
						coefValue.Text = bec.Value.Name;
					}

					coefValue = groupLayout.FindViewById<TextView>(Resource.Id.Coefficient);
					// Layouts without a Coefficient view get no value, color or click, and the
					// pending Fora default is carried past them.
					if (coefValue == null)
						continue;
					// Reset here so a Fora default applies only to the next cell that has a value
					// view.
					isLayoutHasDefault = false;
					switch (bec.Value.CoefficientType)
					{
						case BetCoefficient.ValueType.Total:
							coefValue.Text = bec.Value.Value.ToString();
							break;
						case BetCoefficient.ValueType.Fora:
							// Positive handicaps get an explicit plus sign, so a Fora named H1
							// with 1.5 shows "+1.5" and lends "H1 +1.5" to the next Common cell;
							// zero and negative values print as they are.
							coefValue.Text = bec.Value.Value > decimal.Zero ? "+" + bec.Value.Value : bec.Value.Value.ToString();
							isLayoutHasDefault = true;
							defaultType = string.Format("{0} {1}", bec.Value.Name, coefValue.Text);
							defaultLayout = groupLayout;
							break;
						case BetCoefficient.ValueType.Common:
							coefValue.Text = bec.Value.Value.ToString();
							// The handler captures this iteration's bec, so each cell reports its
							// own coefficient.
							coefValue.Click += (_, __) =>
							{
								if (CoefficientClicked != null)
									CoefficientClicked(this, bec.Value);
							};
							break;
						default:	break;
					}
					// The resting background is one color resource for Common, Total and Fora and
					// another for every other type; highlight animations fade into it.
					Color currentColor;
					switch (bec.Value.CoefficientType)
					{
						case BetCoefficient.ValueType.Common:
						case BetCoefficient.ValueType.Total:
						case BetCoefficient.ValueType.Fora:
							currentColor = new Android.Graphics.Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.bet_sport_max_win_black));
							break;
						default:
							currentColor = new Android.Graphics.Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.default_white));
							break;
					}
					// A change with a highlight stamp older than five seconds skips the flash, and
					// None also lands on the default branch, which sets the plain color.
					if (bec.Value.IsChanged == BetCoefficient.ChangeDirection.None || bec.Value.HighlightTimestamp >= td)
					{
						switch (bec.Value.IsChanged)
						{
							case BetCoefficient.ChangeDirection.Up:
								// A rise fades from red to the resting color over 4000 ms, and the
								// strong accelerate factor holds the red through most of that
								// time. Before Honeycomb, the background is simply set to red.
								if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
								{
									var colorAnim = ObjectAnimator.OfInt(coefValue, "backgroundColor", new int[] { ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.live_scores_red_light), currentColor.ToArgb() });
									colorAnim.SetEvaluator(new ArgbEvaluator());
									colorAnim.SetInterpolator(new AccelerateInterpolator(7));
									colorAnim.SetDuration(4000);
									colorAnim.Start();
								}
								else
									coefValue.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.live_scores_red_light)));
								break;
							// A fall does the same with green.
							case BetCoefficient.ChangeDirection.Down:
								if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
								{
									var colorAnim = ObjectAnimator.OfInt(coefValue, "backgroundColor", new int[] { ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.live_scores_green_light), currentColor.ToArgb() });
									colorAnim.SetEvaluator(new ArgbEvaluator());
									colorAnim.SetInterpolator(new AccelerateInterpolator(7));
									colorAnim.SetDuration(4000);
									colorAnim.Start();
								}
								else
									coefValue.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.live_scores_green_light)));
								break;
							default:
								coefValue.SetBackgroundColor(currentColor);
								break;
						}
					}
					else
						coefValue.SetBackgroundColor(currentColor);
				}
			}
		}
		/// <summary>
		/// The parent holder caches the CategoryName text view that OnBindParentViewHolder fills
		/// with the group name.
		/// </summary>
		public class ContainerViewHolder : ParentViewHolder
		{
			public TextView Name { get; private set; }
			public ContainerViewHolder(View itemView) : base(itemView)
			{
				Name = itemView.FindViewById<TextView>(Resource.Id.CategoryName);
			}
		}
		/// <summary>
		/// The item view must be a LinearLayout, since OnBindChildViewHolder casts it and rebuilds
		/// its children.
		/// </summary>
		public class CoefficientsViewHolder : ChildViewHolder
		{
			public CoefficientsViewHolder(View itemView) : base(itemView){}
		}
	}
}
