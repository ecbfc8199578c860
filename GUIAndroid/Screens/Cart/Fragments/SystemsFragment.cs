/*
 * Cart tab for SYSTEM bets. It fills a spinner with the cart's systems, leaving out those with Id
 * 2 and sorting by BetsCount, and it keeps the chosen system in mSystem. Choosing an entry moves
 * the user's input to that system, clears the others, and refreshes the system info and checkout
 * button. On checkout, every system except the chosen one is cleared before the base class
 * proceeds.
 */
using Core.BL.HybridCart;
using Core.BL.Managers;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using static Core.BL.CommonForm;

namespace GUIAndroid.Screens.Cart.Fragments
{
    public class SystemsFragment : CommonComplexCartFragment
    {
        protected override HybridCart.BetType GetCheckoutType()
        {
            return HybridCart.BetType.SYSTEM;
        }

		private Spinner spSystems;
		private TextView tvSystemBets;
		private HybridCartSystem mSystem;
		protected override int GetLayoutId()
		{
			return Resource.Layout.fragment_cart_opened_systems;
		}

		protected override HybridCartSystem GetComplexItem()
		{
			return mSystem;
		}

		private HybridCartSystem[] GetSystemsToCheckout()
		{
			// This returns null when there is no cart or no systems list.
			return Core.BL.Managers.HybridCartManager.CurrentCart?.Systems?.Where(a => a.Id != 2)?.ToArray();
		}

		public override void UpdateData()
		{
			base.UpdateData();
			if (!base.IsAdded)
			{
				return;
			}

			// The spinner order must match the sort in the ItemSelected handler, because a spinner
			// position indexes that sorted array.
			List<HybridCartSystem> list = GetSystemsToCheckout()?.OrderBy(a => a.BetsCount)?.ToList() ?? new List<HybridCartSystem>();
			string[] value = list?.Select(a => a.Name)?.ToArray() ?? new string[0];
			if (value == null)
			{
				value = new string[0];
			}

			ArrayAdapter<string> arrayAdapter = new ArrayAdapter<string>(Context, Resource.Layout.spinner_common, value);
			arrayAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			spSystems.Adapter = arrayAdapter;

			// IndexOf gives -1 when nothing is selected yet or the name has gone. Math.Max then
			// clamps it to the first entry, so -1 becomes 0.
			int selectedIndex = Math.Max(0, value.ToList().IndexOf(GetComplexItem()?.Name));
			spSystems.SetSelection(selectedIndex);

            // With no system available, a hint is shown in place of the selection.
            bool canCheckout = GetSystemsToCheckout()?.Any() == true;
            if (canCheckout)
				HideHint();
            else
                ShowHint(GetString(Resource.String.find_tote));
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            spSystems = view.FindViewById<Spinner>(Resource.Id.spComplexKind);
            spSystems.ItemSelected += (a, d) =>
            {
                var systems = GetSystemsToCheckout()?.OrderBy(s => s.BetsCount)?.ToArray();
                if (systems != null)
                {
                    // d.Position is valid only if the systems list has not changed since
                    // UpdateData built the spinner.
                    var tmp = systems[d.Position];
                    SetSystem(tmp);

                    // This runs after SetSystem so the displayed info describes the newly selected
                    // system.
                    CartItemPresenter.AdjustCartSystemInfo(Context, new CartItemPresenter.CommonCartItemDescription<HybridCartSystem>
                    {
                        IsVip = IsVip,
                        CartItem = GetComplexItem(),
                        Currency = CurrencySymbol
                    }, this);
                    AdjustCheckoutButtonAvailability();
                }
            };

            tvSystemBets = view.FindViewById<TextView>(Resource.Id.tvSystemBets);

            return view;
        }
        /// <summary>
        /// Unlike SetSystem, this also clears systems with Id 2.
        /// </summary>
        protected virtual void ClearOtherSystems()
        {
            if (Core.BL.Managers.HybridCartManager.CurrentCart?.Systems != null)
            {
                foreach (HybridCartSystem o in Core.BL.Managers.HybridCartManager.CurrentCart.Systems)
                {
                    if (o != mSystem)
                    {
                        o.ClearUserInput();
                    }
                }
            }
        }
        protected override void OnCheckoutClicked(object sender, EventArgs e)
        {
            ClearOtherSystems();
            base.OnCheckoutClicked(sender, e);
        }
        /// <summary>
        /// The input is copied before clearing because the previous mSystem is one of the systems
        /// cleared below. This is only called when GetSystemsToCheckout returned a non-null array,
        /// so CurrentCart.Systems is non-null.
        /// </summary>
        private void SetSystem(HybridCartSystem selSys)
		{
			if (mSystem != null)
			{
				selSys?.CopyUserInputFrom(mSystem);
			}

			foreach (var sys in Core.BL.Managers.HybridCartManager.CurrentCart.Systems)
			{
				if (sys != selSys && sys.Id != 2)
				{
					sys.ClearUserInput();
				}
			}

			mSystem = selSys;
		}

		/// <summary>
		/// Requires OnCreateView to have run, since tvSystemBets is found there.
		/// </summary>
		public override void SetSystemVariants(string variants)
		{
			tvSystemBets.Text = variants;
		}
	}
}
