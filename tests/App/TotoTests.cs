/*
 * Drives the Toto flow on the phone through text commands and reads back the rendered screen dump.
 * Each test signs in as player1, waits for the user name, and opens the first draw before doing
 * anything else. A draw is settled, or its events rearranged, by editing the StandIn server's data
 * under state.Lock. Every step that loads a screen is followed by Until, because the app renders
 * asynchronously and an immediate dump could still show the previous screen.
 */
using System.Threading.Tasks;
using Xunit;

namespace Tests.App
{
	public class TotoTests
	{
		[Fact]
		public async Task ATotoTicketPickedOnTheCouponIsCheckedOutAndShownCompleted()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin");
				// Waiting for the user name makes sure sign-in finished before MyToto is opened.
				await Until(phone, "#txtUserName \"player1\"");
				phone.Run("tap MyToto", "item lvTotos 0");
				await Until(phone, "\"Sevilla - Valencia\"");

				phone.Run("menu miLogin", "type editText_Amount 10", "tap btnPlaceBet");
				// Checkout completion is confirmed by waiting for the screen's class name, which
				// leads the dump.
				var screen = await Until(phone, "GUIAndroid.Screens.TotoCheckoutCompleted");

				Assert.Contains("#txtAmount \"10", screen);
				Assert.Contains("#bc_bet_name \"Arsenal - Chelsea\"", screen);
				Assert.DoesNotContain("error:", screen);

				// The draw is played on the stand-in: each event ends as the ticket's first pick, so the ticket
				// guessed all three.
				var state = phone.StandIn.Server.State;
				lock (state.Lock)
				{
					// The first draw in the data is the one opened with "item lvTotos 0".
					var draw = state.Data["toto"][0];
					var picks = draw["bets"][0]["choices"];
					for (int n = 0; n < 3; n++)
					{
						// Each of the three events gets the first outcome the placed ticket picked
						// for it, cast to long, so every pick on the ticket is a winner.
						draw["events"][n]["result"] = (long)picks[n][0];
					}
					draw["open"] = false;
					state.Changed();
				}
				// The app goes back to the draw list before opening the previous draws, so that
				// list is loaded after the draw was settled.
				phone.Run("tap btnBackBottom", "back");
				await Until(phone, "#btnPreviousTotos");
				phone.Run("tap btnPreviousTotos");
				await Until(phone, "#tvItemDate \"20-12 12:00\"");
				phone.Run("item recyclerView 0");
				screen = await Until(phone, "#textview_item_events_amount");

				Assert.Contains("#TournamentTitleTextView \"Arsenal - Chelsea\"", screen);
				// The regex ties the two counts to one row: 3 guessed events followed, across
				// whitespace only, by the bet amount 1.
				Assert.Matches("#textview_item_events_amount \"3\"\\s+TextView #textview_item_bet_amount \"1\"", screen);

				phone.Run("tap button_toto_won_bets");
				screen = await Until(phone, "#bet_win_amount");

				Assert.Contains("#bet_win_amount \"1010\"", screen);
				Assert.DoesNotContain("error:", screen);
			}
		}

		[Fact]
		public async Task ATicketWithTooFewOutcomesCantBePlacedAndOneOverTheBalanceIsRefused()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin");
				await Until(phone, "#txtUserName \"player1\"");
				phone.Run("tap MyToto", "item lvTotos 0");
				await Until(phone, "\"Sevilla - Valencia\"");

				// One outcome of the first event only: the coupon holds no variant, so the button stays off.
				var screen = phone.Run("tap first", "type editText_Amount 10", "screen");
				Assert.Contains("#btnPlaceBet \"Place bet\" (disabled)", screen);

				// A stake of 500 is over the account balance of 100 that is asserted below.
				phone.Run("menu miLogin", "type editText_Amount 500", "tap btnPlaceBet");
				screen = await Until(phone, "The balance does not match");

				Assert.Contains("GUIAndroid.Screens.CurrentTotoItems", screen);
				Assert.Contains("The balance does not match", screen);
				// The refused ticket takes nothing from the account in the server's data.
				Assert.Equal(100.0, (double)phone.StandIn.Server.State.Data["accounts"][0]["balance"]);
			}
		}

		[Fact]
		public async Task ADrawWhoseChampionshipComesBackAfterAnotherShowsAllItsEvents()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				var state = phone.StandIn.Server.State;
				lock (state.Lock)
				{
					// In the events' order the championships run Premier League, La Liga, Premier League.
					var events = state.Data["toto"][0]["events"];
					// Events 1 and 2 swap championships, so Premier League (101) comes back after
					// La Liga (102), and all three matches must still be listed.
					events[1]["champ"] = "La Liga";
					events[1]["champId"] = 102;
					events[2]["champ"] = "Premier League";
					events[2]["champId"] = 101;
				}
				phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin");
				await Until(phone, "#txtUserName \"player1\"");
				phone.Run("tap MyToto", "item lvTotos 0");
				var screen = await Until(phone, "\"Sevilla - Valencia\"");

				Assert.Contains("\"Arsenal - Chelsea\"", screen);
				Assert.Contains("\"Liverpool - Everton\"", screen);
				Assert.Contains("\"Sevilla - Valencia\"", screen);
			}
		}

		/// <summary>
		/// The screen once it shows the text (the app loads on its own time), within a few seconds.
		/// </summary>
		private static async Task<string> Until(OnThePhone phone, string text)
		{
			// Polls up to 50 times every 200 ms, about ten seconds, and returns the last dump even
			// when the text never showed up, so the caller's assertion reports what was on screen.
			string screen = phone.Run("screen");
			for (int i = 0; i < 50 && !screen.Contains(text); i++)
			{
				await Task.Delay(200);
				screen = phone.Run("screen");
			}
			return screen;
		}
	}
}
