/*
 * Checks the live screens against live data that the StandIn server changes mid-test: a
 * coefficient, a score and the calendar's sport filter, plus a quick bet that lowers the balance.
 * Each change to the server data is made under State.Lock, and Changed is called when the app
 * should pick it up. The tests then poll the screen with delays until the new value shows or the
 * tries run out.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests.App
{
	/// <summary>
	/// The app's managers and cache are static, shared with the Core tests: the live screens write the cache, so
	/// these run alone.
	/// </summary>
	[CollectionDefinition("Phone alone", DisableParallelization = true)]
	public class PhoneAlone
	{
	}

	/// <summary>
	/// Joining the "Phone alone" collection, whose definition turns off parallel runs, keeps these
	/// tests from running alongside its other members.
	/// </summary>
	[Collection("Phone alone")]
	public class LiveTests
	{
		[Fact]
		public async Task ALiveCoefficientTheStandInChangesShowsItsNewValueOnTheLiveEventScreen()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				// Opens live, the first sport type and then the event at index 1, Sevilla's event,
				// where the first coefficient shows 2.4.
				var screen = phone.Run("tap live", "item gcTypes 0", "item ExpandableListView 1", "screen");
				Assert.StartsWith("GUIAndroid.Screens.LiveBetsEventValuesScreen", screen);
				Assert.Contains("TextView #textView_liveBets_homeTeam \"Sevilla\"", screen);
				Assert.Contains("TextView #Coefficient \"2.4\"", screen);

				var server = phone.StandIn.Server;
				lock (server.State.Lock)
				{
					// Searches every sport's championships for event 1003 and sets its p1 outcome
					// to 2.55.
					var sportEvent = server.State.Data["sports"].SelectMany(s => s["championships"]).SelectMany(c => c["events"]).First(e => (long)e["id"] == 1003);
					sportEvent["groups"][0]["outcomes"]["p1"]["value"] = 2.55;
					server.State.Changed();
				}
				// The refresh asks for the changes, is told to take a snapshot (error 17), and shows it with
				// the groups folded: the user unfolds the first one.
				for (int i = 0; i < 60 && screen.Contains("\"2.4\""); i++)
				{
					await Task.Delay(500);
					screen = phone.Run("screen");
				}
				screen = phone.Run("item EventValuesRecyclerView 0", "screen");

				// On failure, the message lists the server's calls and the last screen.
				Assert.True(screen.Contains("TextView #Coefficient \"2.55\""), string.Join(" ", server.Calls) + "\n" + screen);
				Assert.DoesNotContain("error:", screen);
			}
		}

		[Fact]
		public async Task AQuickBetOnALiveCoefficientLowersTheBalance()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin");
				phone.Run("tap live", "item gcTypes 0", "item ExpandableListView 1", "menu action_quickbet");
				// Turns on the quick bet, sets the stake to 5, confirms the dialog, and then a
				// single tap on a coefficient places the bet.
				var placing = phone.Run("tap CheckBox_shortcutBet_IsEnabled", "type EditText_Sum 5", "tap button1", "tap Coefficient", "screen");
				var account = phone.Run("back", "menu home", "tap IViewMenuAccountInfo", "screen");

				Assert.Contains("\"Placing the bet\"", placing);
				Assert.Contains("GUIAndroid.Screens.CommonCartCheckoutCompleted", placing);
				// The available balance is expected to be 95 after the stake of 5, formatted the
				// same way as the app formats it.
				Assert.Contains("TextView #accountinfoAvailable \"" + 95.0.ToString(global::i.a(4309)) + " \"", account);
				Assert.DoesNotContain("error:", placing + account);
			}
		}

		[Fact]
		public async Task AScoreTheStandInChangesShowsOnTheLiveScoresAfterARefresh()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				var server = phone.StandIn.Server;
				var sevilla = server.State.Data.SelectToken("sports[0].championships[1].events[0]");
				lock (server.State.Lock)
				{
					// The first score is set without Changed, and the screen opened next reads it
					// as 2:1.
					sevilla["score"] = "2:1";
				}
				var before = phone.Run("tap live_scores_button", "screen");
				lock (server.State.Lock)
				{
					sevilla["score"] = "2:2";
					// This time Changed is called, so a refresh can bring the new score 2:2.
					server.State.Changed();
				}
				string after = "";
				// Refreshes from the menu every half second, up to 20 times, until 2:2 shows.
				for (int i = 0; i < 20 && !after.Contains("#Scores \"2:2\""); i++)
				{
					await Task.Delay(500);
					after = phone.Run("menu eventsListRefresh", "screen");
				}

				Assert.Contains("#Name \"Sevilla Valencia\"", before);
				Assert.Contains("#Scores \"2:1\"", before);
				Assert.Contains("#Scores \"2:2\"", after);
				Assert.DoesNotContain("error:", before + after);
			}
		}

		[Fact]
		public async Task TheLiveCalendarFilteredToOneSportShowsOnlyItsEvents()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				var all = phone.Run("tap live_calendar_button", "screen");
				// The filter's second sport type is expected to leave only the hockey event.
				var hockey = phone.Run("menu filter", "item SportTypesListView 1", "screen");

				Assert.Contains("#ItemTextEventName \"Arsenal Chelsea\"", all);
				Assert.True(hockey.Contains("#ItemTextEventName \"Rangers Devils\""), hockey);
				Assert.DoesNotContain("Arsenal Chelsea", hockey);
			}
		}
	}
}
