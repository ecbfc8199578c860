/*
 * Tests the slip's calculations without a server. These cover system coefficients, the express
 * coefficient, potential win by entry mode and saving and loading the static cart. The static
 * HybridCartManager.CurrentCart is set or read directly, so the tests that touch it clear it
 * before they end.
 */
using System.Collections.Generic;
using System.Linq;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Xunit;

namespace Tests.Cart
{
	/// <summary>
	/// The rules the slip rests on: system and express coefficients, the stake in its entry modes, and
	/// the slip kept between runs.
	/// </summary>
	[Collection("Slip")]
	public class SlipRulesTests
	{
		/// <summary>
		/// Two picks give no system. Three picks 2, 3 and 1.5 give system 3 with three pairs, whose
		/// products are 6, 3 and 4.5, averaging 4.5.
		/// </summary>
		[Theory]
		[InlineData(new[] { 2.0, 3.0 }, new long[0], new long[0], new double[0])]
		[InlineData(new[] { 2.0, 3.0, 1.5 }, new long[] { 3 }, new long[] { 3 }, new[] { 4.5 })]
		[InlineData(new[] { 2.0, 3.0, 1.5, 2.0 }, new long[] { 4, 17 }, new long[] { 6, 4 }, new[] { 4.4167, 9.0 })]
		public void SystemsOfThePicksAverageTheirCombinations(double[] picks, long[] ids, long[] variants, double[] coefficients)
		{
			var systems = CoeffCalculator.GetBetSystems(picks.Select(p => (decimal)p).ToList()).ToList();

			Assert.Equal(ids, systems.Select(s => s.Id));
			Assert.Equal(variants, systems.Select(s => s.VariantsCount));
			Assert.Equal(coefficients.Select(c => (decimal)c), systems.Select(s => s.OverallCoefficientValue));
		}

		[Theory]
		[InlineData(false, 2.3457)]
		[InlineData(true, 2.3456)]
		public void ExpressMultipliesThePicksRoundedOnTheLineCutLive(bool live, double coefficient)
		{
			// Here 1.23456 × 1.9 = 2.345664. Off live it rounds to 2.3457, and live it is cut to
			// 2.3456.
			var express = CoeffCalculator.GetExpressSystem(new List<decimal> { 1.23456m, 1.9m }, 10, live);

			Assert.Equal(2, express.Id);
			Assert.Equal((decimal)coefficient, express.OverallCoefficientValue);
		}

		[Theory]
		[InlineData(BetPamentTypes.Bet, 25.0)]
		[InlineData(BetPamentTypes.Won, 15.0)]
		[InlineData(BetPamentTypes.Bonus, 15.0)]
		public void PotentialWinCountsTheStakeOnlyForABet(BetPamentTypes type, double win)
		{
			// At coefficient 2.5 with 10 entered, a Bet wins 25 including the stake, while Won and
			// Bonus give 15, the win without it.
			var item = new HybridCartItem { Coefficient = 2.5m, BetType = type, Sum = 10 };

			Assert.Equal((decimal)win, item.PotentialWin);
		}

		[Fact]
		public void SwitchingTheEntryModeKeepsTheShownFigure()
		{
			var item = new HybridCartItem { Coefficient = 2.5m, Sum = 15 };

			// With Sum 15 at 2.5, switching to Won keeps 15 on screen as the win, so Sum becomes
			// 15 / (2.5 − 1) = 10.
			item.SwitchBetType(BetPamentTypes.Won);
			Assert.Equal(15m, item.PotentialWin);
			Assert.Equal(10m, item.Sum);

			// Switching back to Bet puts the shown 15 back into Sum.
			item.SwitchBetType(BetPamentTypes.Bet);
			Assert.Equal(15m, item.Sum);
		}

		[Fact]
		public void SavedSlipLoadsWithItsItemsAndSystems()
		{
			HybridCartManager.CurrentCart = new HybridCart
			{
				TimeStamp = 42,
				Items = new List<HybridCartItem> { new HybridCartItem { EventId = 7, PosId = 1, Coefficient = 2.5m, IsLive = 1 }, new HybridCartItem { EventId = 8, PosId = 3, Coefficient = 1.5m } },
				Systems = new List<HybridCartSystem> { new HybridCartSystem { Id = 2, Coefficient = 3.75m } }
			};
			// The cart is saved to a string and cleared, so LoadCart has to rebuild it from the
			// string alone.
			string saved = HybridCartManager.SaveCart();
			HybridCartManager.ClearCart();

			Assert.True(HybridCartManager.LoadCart(saved));
			Assert.Equal(42, HybridCartManager.CurrentCart.TimeStamp);
			// Item keys are built as EventId_PosId.
			Assert.Equal(new[] { "7_1", "8_3" }, HybridCartManager.CurrentCart.Items.Select(i => i.Key));
			Assert.Equal(2.5m, HybridCartManager.CurrentCart.Items[0].Coefficient);
			Assert.Equal(1, HybridCartManager.CurrentCart.Items[0].IsLive);
			Assert.Equal(3.75m, HybridCartManager.CurrentCart.Systems.Single().Coefficient);
			HybridCartManager.ClearCart();
		}

		[Theory]
		[InlineData("{\"bsks\":", false)]
		[InlineData("null", true)]
		public void UnreadableOrEmptySavedSlipKeepsTheCurrentOne(string saved, bool loaded)
		{
			var current = new HybridCart { TimeStamp = 5 };
			HybridCartManager.CurrentCart = current;

			// Truncated JSON makes LoadCart return false and "null" makes it return true, but
			// neither replaces the current cart.
			Assert.Equal(loaded, HybridCartManager.LoadCart(saved));
			Assert.Same(current, HybridCartManager.CurrentCart);
			HybridCartManager.ClearCart();
		}
	}
}
