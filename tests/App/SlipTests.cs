using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static Tests.App.LineTests;

namespace Tests.App
{
	public class SlipTests
	{
		[Fact]
		public async Task ASingleAndAnExpressTappedOnTheLineArePlacedAndListedInTheCurrentBetsBesideTheSettledOne()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				var added = AddTwoFromTheLine(phone);
				// The slip is kept while the app is in the background (GuiApp saves it on stop, loads it on start).
				var slip = phone.Run("item drawerlistView Cart", "item pager 0", "home", "return", "screen");
				Assert.Contains("#tvName \"Arsenal - Chelsea\"", slip);
				Assert.Contains("#tvName \"Liverpool - Everton\"", slip);
				phone.Run("type twin 5", "tap btnCheckout");
				var single = await CheckedOut(phone);
				Assert.Contains("\"Bets placed: 1\"", single);
				// The single's row shows its stake (its text is a hidden format).
				Assert.Contains("#checkedCashTextView", single);

				var closed = phone.Run("tap btnClose", "item drawerlistView Cart", "item pager 1", "type etSum 3", "tap btnCheckout");
				var express = await CheckedOut(phone);
				Assert.Contains("#txtCartCheckoutTitle \"Express\"", express);
				Assert.Contains("#txtCartCheckoutOdd \"3.15\"", express);
				Assert.Contains("#txtCartCheckoutWinnings \"9.45 ", express);

				var bets = phone.Run("tap btnClose", "item drawerlistView Current bets", "item CommonBetsRecyclerView 0", "screen");
				var settled = phone.Run("back") + Until(phone, "Coupon No. 1", "item drawerlistView Calculated bets");
				var account = phone.Run("menu home", "tap IViewMenuAccountInfo", "screen");
				Assert.Contains("GUIAndroid.Screens.CurrentBets", bets);
				Assert.Contains("#txtBetTypes \"Single\"", bets);
				Assert.Contains("#txtBetTypes \"Express\"", bets);
				Assert.Contains("#txtEventName \"Liverpool - Everton\"", bets);
				Assert.Contains("#txtChampionship \"Premier League\"", bets);
				Assert.Contains("#txbCouponNumber \"Coupon No. 1\"", settled);
				Assert.Contains("#accountinfoAvailable \"" + 92.0.ToString(global::i.a(4309)) + " \"", account);
				Assert.DoesNotContain("error:", added + slip + closed + bets + settled + account);
			}
		}

		[Fact]
		public async Task AnEmptyStakeOrOneOverTheBalanceIsRefused()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				AddTwoFromTheLine(phone);
				var empty = phone.Run("item drawerlistView Cart", "item pager 2", "item pager 1", "screen");
				var over = phone.Run("type etSum 101", "screen");
				phone.Run("item pager 0", "type twin 60", "tap btnCheckout");
				await CheckedOut(phone);
				// The slip still offers the express up to the balance it was listed with; the server has 40 left.
				phone.Run("tap btnBackToCart", "item pager 1", "type etSum 50");
				var refused = Until(phone, "The stakes exceed the balance", "tap btnCheckout");

				Assert.Contains("Button #btnCheckout \"Checkout\" (disabled)", empty);
				Assert.Contains("Button #btnCheckout \"Checkout\" (disabled)", over);
				Assert.Contains("TextView #android:message \"The stakes exceed the balance\"", refused);
				Assert.Equal(40m, (decimal)phone.StandIn.Server.State.Data["accounts"].First(a => (string)a["login"] == "player1")["balance"]);
			}
		}

		[Fact]
		public async Task TheSystemPickedInTheSlipIsTheOneCheckedOut()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				global::Core.BL.Managers.HybridCartManager.ClearCart();
				Assert.Null((await Account.SessionTests.SignInAsync()).Error);
				// Four picks give the systems 2/4 (six bets) and 3/4 (four bets); the spinner lists them by their bets.
				foreach (long eventId in new long[] { 1001, 1002, 1003, 4002 })
				{
					var coefficient = new global::Core.BL.BetCoefficient(eventId + "_1", "W1", 1, 2m, 0) { IdEvent = eventId };
					Assert.Null((await global::Core.BL.Managers.CartManager.HybridCartAddItemTaskAsync(CancellationToken.None, coefficient, 0, global::Core.DL.LanguageMapper.CurrentLanguage)).Error);
				}
				var picked = phone.Run("item drawerlistView Cart", "item pager 2", "item spComplexKind 0", "screen");
				phone.Run("type etSum 4", "tap btnCheckout");
				var placed = await CheckedOut(phone);

				// The slip and the session are the process's, not the phone's: the next tests start without them.
				global::Core.BL.Managers.HybridCartManager.ClearCart();
				global::Core.BL.Managers.AuthorizationManager.Logout();

				Assert.Contains("TextView \"System 17\"", picked);
				Assert.Contains("TextView #txtCartCheckoutTitle \"System 17\"", placed);
				Assert.Contains("\"Bets placed: 1\"", placed);
			}
		}

		/// <summary>
		/// Signs in, taps the first coefficient of both Premier League events on the line into the slip and goes
		/// back to the main screen.
		/// </summary>
		private static string AddTwoFromTheLine(OnThePhone phone)
		{
			return phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin")
				+ Until(phone, "Premier League", "tap line") + Until(phone, "Premier League", "item lvSelectableItems 0")
				+ Until(phone, "Arsenal", "item listview_championships 1") + Until(phone, "#Coefficient", "item expandableListView 1")
				+ Until(phone, "(2.1) added", "tap Coefficient") + Until(phone, "Liverpool", "back")
				+ Until(phone, "#Coefficient", "item expandableListView 2") + Until(phone, "(1.5) added", "tap Coefficient")
				+ phone.Run("back", "back", "back", "back");
		}

		/// <summary>
		/// The screen once the checkout service has reported (it works on its own thread).
		/// </summary>
		private static async Task<string> CheckedOut(OnThePhone phone)
		{
			string screen = "";
			for (int i = 0; i < 50 && !screen.StartsWith("GUIAndroid.Screens.CommonCartCheckoutCompleted"); i++)
			{
				await Task.Delay(100);
				screen = phone.Run("screen");
			}
			return screen;
		}
	}
}
