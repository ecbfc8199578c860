using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.App
{
	public class SlipTests
	{
		/// <summary>
		/// Signs in, taps the first coefficient of both Premier League events on the line into the slip and goes
		/// back to the main screen.
		/// </summary>
		private static readonly string[] SignInAndAddTwoFromTheLine =
		{
			"tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin",
			"tap line", "item lvSelectableItems 0", "item listview_championships 1",
			"item expandableListView 1", "tap Coefficient", "back", "item expandableListView 2", "tap Coefficient",
			"back", "back", "back", "back"
		};

		[Fact]
		public async Task ASingleAndAnExpressTappedOnTheLineArePlacedAndListedInTheCurrentBets()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				var added = phone.Run(SignInAndAddTwoFromTheLine);
				var slip = phone.Run("item drawerlistView 7", "item pager 0", "screen");
				Assert.Contains("1 (2.1) added to the cart", added);
				Assert.Contains("#tvName \"Arsenal - Chelsea\"", slip);
				Assert.Contains("#tvName \"Liverpool - Everton\"", slip);
				phone.Run("type twin 5", "tap btnCheckout");
				Assert.Contains("\"Bets placed: 1\"", await CheckedOut(phone));

				var closed = phone.Run("tap btnClose", "item drawerlistView 7", "item pager 1", "type etSum 3", "tap btnCheckout");
				Assert.Contains("\"Bets placed: 1\"", await CheckedOut(phone));

				var bets = phone.Run("tap btnClose", "item drawerlistView 2", "screen");
				var account = phone.Run("menu home", "tap IViewMenuAccountInfo", "screen");
				Assert.Contains("GUIAndroid.Screens.CurrentBets", bets);
				Assert.Contains("#txtBetTypes \"Single\"", bets);
				Assert.Contains("#txtBetTypes \"Express\"", bets);
				Assert.Contains("#accountinfoAvailable \"" + 92.0.ToString(global::i.a(4309)) + " \"", account);
				Assert.DoesNotContain("error:", added + slip + closed + bets + account);
			}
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
