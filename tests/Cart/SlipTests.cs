/*
 * Fills the slip through CartManager as the signed-in player1 against the StandIn server, then
 * checks it out or queries it. AddAsync adds one coefficient per value with event ids 700, 701 and
 * so on. Sums are set on CurrentCart before checkout, and the outcomes are checked in the server's
 * data, the player's balance and the current bets.
 */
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
			// The key is eventId_position, the same form as the slip item keys, such as "701_1".
			return new BetCoefficient(eventId + "_" + position, "W" + position, position, value, 0) { IdEvent = eventId };
		}

		private static async Task AddAsync(params decimal[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				// Each add must come back without an error, so a failed add stops the test here
				// and not at a later assertion.
				var added = await CartManager.HybridCartAddItemTaskAsync(CancellationToken.None, Coefficient(700 + i, 1, values[i]), 0, Lang);
				Assert.Null(added.Error);
			}
		}

		private static Task<global::Core.DAL.HybridCartManager.HybridCartActionCompletedEventArgs> CheckoutAsync(HybridCart.BetType type)
		{
			return HybridCartManager.HybridCartCheckoutTaskAsync(CancellationToken.None, new HybridCartManager.CheckoutParameters { CheckoutType = type }, Lang);
		}

		/// <summary>
		/// A system of three picks checks out as one bet of its coefficient (the phone's slip test takes the express).
		/// </summary>
		[Fact]
		public async Task ASystemChecksOutAsOneBet()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				await AddAsync(2.0m, 3.0m, 1.5m);
				// Three picks make system 3, whose coefficient is 4.5 (see SlipRulesTests). A
				// stake of 10 takes the balance from 100 to 90.
				HybridCartManager.CurrentCart.Systems.Single(s => s.Id == 3).Sum = 10;

				var checkout = await CheckoutAsync(HybridCart.BetType.SYSTEM);
				var bet = (await OperationsManager.GetCurrentBetsTaskAsync(CancellationToken.None, 1, 64, 0, Lang)).Items.Values.Single();

				Assert.Equal(0, checkout.Reply.Status);
				Assert.Equal(90m, session.Balance);
				Assert.Equal(CommonBet.BetTypes.System, bet.BetType);
				Assert.Equal(4.5, bet.Coefficient);
				// The placed bet carries every event of the slip.
				Assert.Equal(HybridCartManager.CurrentCart.Items.Count, bet.Events.Count);
			}
		}

		[Fact]
		public async Task SignedOutAddIsRefusedWithoutACall()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				// Signing out after the session starts leaves the server session in place, so the
				// refusal has to come from the client side.
				AuthorizationManager.Logout();

				var added = await CartManager.HybridCartAddItemTaskAsync(CancellationToken.None, Coefficient(700, 1, 2.0m), 0, Lang);

				Assert.Equal(CallError.ErrorTypes.BL, added.Error.ErrorType);
				Assert.Equal((long)BLErrorCodes.AuthorizationRequired, added.Error.Code);
				// The server's data has no cart entry for player1, so no add reached it.
				Assert.Null(session.Data["cart"]["player1"]);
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
				// RequestInfo of each placed item is the id the status call is queried with.
				var placed = (await CheckoutAsync(HybridCart.BetType.ORDINAR)).Reply.Items.Select(i => i.RequestInfo).ToArray();
				// The last placed bet is declined in the server data; the first one is left
				// accepted.
				session.Data["bets"].Last["checkout"] = (long)CheckoutState.Declined;

				// Id 99 was never placed and is expected to come back as NA.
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
				// One item left gives no system, the same way two picks give none.
				Assert.Empty(HybridCartManager.CurrentCart.Systems);
			}
		}
	}
}
