using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests.App
{
	public class LineTests
	{
		[Fact]
		public async Task AUserWalksFromTheSportsToAnEventsCoefficientsAndAddsOneToTheSlip()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				global::Core.BL.Managers.HybridCartManager.ClearCart();
				// The sign-in screen is another job's: the session is opened as AuthorizationFragment does.
				Assert.Null((await Account.SessionTests.SignInAsync()).Error);

				Assert.Contains("#Coefficient \"2.1\"", ToTheEvent(phone));

				var added = Until(phone, "Arsenal", "tap Coefficient");
				Assert.DoesNotContain("error:", added);
				Assert.Single(global::Core.BL.Managers.HybridCartManager.CurrentCart.Items);
				Assert.Contains("#tvItemsCount \"1\"", phone.Run("toolbar"));
				// The sports screen shows the slip's counter to the signed-in player too.
				Assert.Contains("#cartNotificationsCountTextView \"1\"", phone.Run("back", "back", "back", "toolbar"));
			}
		}

		[Fact]
		public async Task TheBetTypeFilterLeavesTheCoefficientsOfTheChosenGroup()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				ToTheEvent(phone);
				var groups = phone.Run("menu menu_oddsFilter", "screen");
				Assert.Contains("#onLiveEventsListItemText \"Totals\"", groups);

				var totals = Until(phone, "Over", "item EventsListView 2");
				Assert.Contains("#CategoryName \"Over\"", totals);
				Assert.DoesNotContain("#CategoryName \"Result\"", totals);
			}
		}

		[Fact]
		public async Task ThePeriodFilterLeavesTheSportsChampionshipsAndEventsThatBeginWithinIt()
		{
			try
			{
				await using (var phone = await OnThePhone.StartAsync())
				{
					lock (phone.StandIn.Server.State.Lock)
					{
						foreach (var sportEvent in phone.StandIn.Server.State.Data["sports"].SelectMany(s => s["championships"]).SelectMany(c => c["events"]))
						{
							bool arsenal = (long)sportEvent["id"] == 1001;
							sportEvent["start"] = DateTimeOffset.UtcNow.Add(arsenal ? TimeSpan.FromMinutes(90) : TimeSpan.FromDays(3)).ToUnixTimeSeconds();
						}
					}
					Until(phone, "Hockey", "tap line");

					// "4 hours", picked on the sports screen
					var filtered = phone.Run("menu menu_peak_hour_filter", "item lvFilter 3", "screen");
					Assert.Contains("#tv_title \"Football\"", filtered);
					Assert.DoesNotContain("Hockey", filtered);
					Assert.Contains("#childItemsCountLabel \"1\"", Until(phone, "Premier League", "item lvSelectableItems 0"));
					var events = Until(phone, "Arsenal", "item listview_championships 1");
					Assert.DoesNotContain("Liverpool", events);

					// "All", picked on the events screen
					Assert.Contains("#HomeName \"Liverpool\"", phone.Run("menu calendarItem", "item lvFilter 0", "screen"));
				}
			}
			finally
			{
				// The app keeps the period in its settings file, which outlives the run: "All" again for the others.
				global::Core.BL.Managers.SettingsManager.localSettings.PutValue("DATE_FILTER_CODE", 0).Commit();
			}
		}

		[Fact]
		public async Task TheStatisticsButtonShowsTheEventsStatisticsPage()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				ToTheEvent(phone);
				var statistics = Until(phone, "Round 17", "tap ButtonStat");
				Assert.Contains("GUIAndroid.Screens.StatisticsScreen", statistics);
				Assert.Contains("Arsenal won", statistics);
			}
		}

		[Fact]
		public async Task AnEventOfTheLiveCalendarOpensWithItsLineCoefficients()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				Until(phone, "Arsenal", "tap live_calendar_button");
				var shown = Until(phone, "#Coefficient", "tap ll_calendar_event_item");
				Assert.StartsWith("GUIAndroid.Screens.BetsEventValuesScreen", shown.Substring(shown.LastIndexOf("GUIAndroid.Screens.")));
				Assert.Contains("#Coefficient \"2.1\"", shown);
			}
		}

		/// <summary>
		/// Walks from the main screen to the coefficients of the first event (Arsenal - Chelsea).
		/// </summary>
		private static string ToTheEvent(OnThePhone phone)
		{
			Assert.Contains("#tv_title \"Football\"", Until(phone, "Football", "tap line"));
			Assert.Contains("#childItemsCountLabel \"2\"", Until(phone, "Premier League", "item lvSelectableItems 0"));
			Assert.Contains("#HomeName \"Arsenal\"", Until(phone, "Arsenal", "item listview_championships 1"));
			return Until(phone, "#Coefficient", "item expandableListView 1");
		}

		/// <summary>
		/// Runs the command, then looks at the screen until it shows the text (the lists load on other threads).
		/// </summary>
		internal static string Until(OnThePhone phone, string text, string command)
		{
			string seen = phone.Run(command, "screen");
			for (int i = 0; i < 30 && !seen.Contains(text); i++)
			{
				Thread.Sleep(100);
				seen += phone.Run("screen");
			}
			return seen;
		}
	}
}
