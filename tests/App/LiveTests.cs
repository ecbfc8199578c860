using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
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

	[Collection("Phone alone")]
	public class LiveTests
	{
		[Fact]
		public async Task ALiveCoefficientTheStandInChangesShowsItsNewValueOnTheLiveEventScreen()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				var screen = phone.Run("tap live", "item gcTypes 0", "item ExpandableListView 1", "screen");
				Assert.StartsWith("GUIAndroid.Screens.LiveBetsEventValuesScreen", screen);
				Assert.Contains("TextView #textView_liveBets_homeTeam \"Sevilla\"", screen);
				Assert.Contains("TextView #Coefficient \"2.4\"", screen);

				var server = phone.StandIn.Server;
				lock (server.State.Lock)
				{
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

				Assert.True(screen.Contains("TextView #Coefficient \"2.55\""), string.Join(" ", server.Calls) + "\n" + screen);
				Assert.DoesNotContain("error:", screen);
			}
		}
	}
}
