using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.HybridCart;
using Core.BL.Managers;
using Core.DL;
using Xunit;
using static Tests.Cart.SignedIn;

namespace Tests.Cart
{
	/// <summary>
	/// The bet slip as the line and live fragments fill it and CheckoutService checks it out.
	/// </summary>
	[Collection("Slip")]
	public class SlipTests
	{
		private static BetCoefficient Coefficient(long eventId, long position, decimal value)
		{
			return new BetCoefficient(eventId + "_" + position, "W" + position, position, value, 0) { IdEvent = eventId };
		}

		private static async Task AddAsync(params decimal[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				var added = await CartManager.HybridCartAddItemTaskAsync(CancellationToken.None, Coefficient(700 + i, 1, values[i]), 0, Lang);
				Assert.Null(added.Error);
			}
		}

		private static Task<global::Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs> CheckoutAsync(HybridCart.BetType type)
		{
			return HybridCartManager.HybridCartCheckoutTaskAsync(CancellationToken.None, new HybridCartManager.CheckoutParameters { CheckoutType = type }, Lang);
		}

		[Fact]
		public async Task SinglesCheckOutTakeTheStakesAndListTheBets()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				await AddAsync(2.0m, 3.0m);
				HybridCartManager.CurrentCart.Items[0].Sum = 10;
				HybridCartManager.CurrentCart.Items[1].Sum = 5;

				var checkout = await CheckoutAsync(HybridCart.BetType.ORDINAR);
				var current = await OperationsManager.GetCurrentBetsTaskAsync(CancellationToken.None, 1, 64, 0, Lang);

				Assert.Null(checkout.Error);
				Assert.Equal(0, checkout.Reply.Status);
				Assert.Equal(85m, session.Balance);
				Assert.Equal(new[] { 15.0, 20.0 }, current.Items.Values.Select(b => b.PotentialWin).OrderBy(w => w));
				Assert.All(current.Items.Values, b => Assert.Equal(CommonBet.BetTypes.Ordinar, b.BetType));
			}
		}

		[Theory]
		[InlineData(2L, 6.0, CommonBet.BetTypes.Express)]
		[InlineData(3L, 4.5, CommonBet.BetTypes.System)]
		public async Task ExpressAndSystemCheckOutAsOneBet(long systemId, double coefficient, CommonBet.BetTypes type)
		{
			await using (var session = await SignedIn.StartAsync())
			{
				await AddAsync(systemId == 2 ? new[] { 2.0m, 3.0m } : new[] { 2.0m, 3.0m, 1.5m });
				HybridCartManager.CurrentCart.Systems.Single(s => s.Id == systemId).Sum = 10;

				var checkout = await CheckoutAsync(type == CommonBet.BetTypes.Express ? HybridCart.BetType.EXPRESS : HybridCart.BetType.SYSTEM);
				var bet = (await OperationsManager.GetCurrentBetsTaskAsync(CancellationToken.None, 1, 64, 0, Lang)).Items.Values.Single();

				Assert.Equal(0, checkout.Reply.Status);
				Assert.Equal(90m, session.Balance);
				Assert.Equal(type, bet.BetType);
				Assert.Equal(coefficient, bet.Coefficient);
				Assert.Equal(HybridCartManager.CurrentCart.Items.Count, bet.Events.Count);
			}
		}

		[Theory]
		[InlineData(0, CartManager.LiveCartCheckoutCompletedEventArgs.ActionStatus.NoSum)]
		[InlineData(150, CartManager.LiveCartCheckoutCompletedEventArgs.ActionStatus.BalanceExeeded)]
		public async Task CheckoutWithoutStakeOrOverTheBalanceIsRefused(int stake, CartManager.LiveCartCheckoutCompletedEventArgs.ActionStatus status)
		{
			await using (var session = await SignedIn.StartAsync())
			{
				await AddAsync(2.0m);
				HybridCartManager.CurrentCart.Items[0].Sum = stake;

				var checkout = await CheckoutAsync(HybridCart.BetType.ORDINAR);

				Assert.Null(checkout.Error);
				Assert.Equal((long)status, checkout.Reply.Status);
				Assert.Equal(100m, session.Balance);
				Assert.Single(HybridCartManager.CurrentCart.Items);
			}
		}

		[Fact]
		public async Task SignedOutAddIsRefusedWithoutACall()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				AuthorizationManager.Logout();

				var added = await CartManager.HybridCartAddItemTaskAsync(CancellationToken.None, Coefficient(700, 1, 2.0m), 0, Lang);

				Assert.Equal(CallError.ErrorTypes.BL, added.Error.ErrorType);
				Assert.Equal((long)BLErrorCodes.AuthorizationRequired, added.Error.Code);
				Assert.Null(session.Data["cart"]["player1"]);
			}
		}

		[Fact]
		public async Task QuickBetPlacesOneSingle()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				var quick = await CartManager.HybridCartMakeQuickBetTaskAsync(CancellationToken.None, Coefficient(800, 2, 1.8m), 20m, Lang);

				Assert.Null(quick.Error);
				Assert.Equal(0, quick.Reply.Status);
				Assert.Equal(80m, session.Balance);
				Assert.Equal(800, quick.Reply.Items.Single().EventId);
			}
		}

		[Fact]
		public async Task CheckoutStatusTellsEachPlacedBetsState()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				await AddAsync(2.0m, 3.0m);
				HybridCartManager.CurrentCart.Items[0].Sum = 10;
				HybridCartManager.CurrentCart.Items[1].Sum = 10;
				var placed = (await CheckoutAsync(HybridCart.BetType.ORDINAR)).Reply.Items.Select(i => i.RequestInfo).ToArray();
				session.Data["bets"].Last["checkout"] = (long)CheckoutState.Declined;

				var status = await CartManager.GetCheckoutStatus(CancellationToken.None, session.Token, false, placed.Concat(new[] { 99L }).ToArray());

				Assert.Null(status.Error);
				Assert.Equal(CheckoutState.Accepted, status.Status[placed[0]]);
				Assert.Equal(CheckoutState.Declined, status.Status[placed[1]]);
				Assert.Equal(CheckoutState.NA, status.Status[99]);
			}
		}

		[Fact]
		public async Task RemovedItemLeavesTheSlip()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				await AddAsync(2.0m, 3.0m);

				var removed = await CartManager.HybridCartRemoveItemTaskAsync(CancellationToken.None, HybridCartManager.CurrentCart.Items[0].Key, Lang);

				Assert.Null(removed.Error);
				Assert.Equal(new[] { "701_1" }, HybridCartManager.CurrentCart.Items.Select(i => i.Key));
				Assert.Empty(HybridCartManager.CurrentCart.Systems);
			}
		}
	}
}
