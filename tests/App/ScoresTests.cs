using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests.App
{
	[Collection("Phone alone")]
	public class ScoresTests
	{
		/// <summary>
		/// The scores screen opens on today; the calendar (opened on the list's day, up to tomorrow) picks tomorrow,
		/// then today again, and the list shows each day's events from the stand-in's days "0" and "1".
		/// </summary>
		[Fact]
		public async Task TheResultsOfEachDatePickedInTheCalendarAreListed()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				DateTime today = DateTime.Today, tomorrow = today.AddDays(1);
				Assert.Contains("#EventMarketCompetitorsName \"Valencia Betis\"", LineTests.Until(phone, "Valencia", "tap scores"));

				phone.Run("tap buttonGo");
				var second = LineTests.Until(phone, "Boston", "item calendar_view " + Cell(tomorrow, today));
				Assert.Contains("#EventMarketOR \"Score: -:-\"", second);

				phone.Run("tap buttonGo");
				var third = LineTests.Until(phone, "Valencia", "item calendar_view " + Cell(today, tomorrow));
				Assert.Contains("#EventMarketOR \"Score: 3:0\"", third);
				Assert.DoesNotContain("Boston", third.Substring(third.LastIndexOf("GUIAndroid.Screens.ScoresScreen", StringComparison.Ordinal)));
				Assert.DoesNotContain("error:", second + third);
				Assert.Equal(3, phone.StandIn.Server.Calls.Count(c => c == "/scores"));
			}
		}

		/// <summary>
		/// The calendar's cell of a day: its place from the 1st of the month the calendar shows (that of the list's day).
		/// </summary>
		private static int Cell(DateTime day, DateTime listed)
		{
			return (day - new DateTime(listed.Year, listed.Month, 1)).Days;
		}
	}
}
