/*
 * Starts the app on a phone session and checks its first screen and the first API calls it makes.
 * The screen comes back as a text dump from phone.Run, and the assertions match fragments of it.
 * The calls are read from the StandIn server's recorded Calls, which fill in on their own time, so
 * Called polls until the path shows up.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.DL;
using Xunit;

namespace Tests.App
{
	public class StartTests
	{
		[Fact]
		public async Task TheAppOpensOnItsMainScreenWithTheDrawerAndAsksForItsSettingsAndVersion()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				var screen = phone.Run("screen");

				Assert.StartsWith("GUIAndroid.Screens.MainScreen", screen);
				Assert.Contains("#line_button", screen);
				Assert.Contains("#live_button", screen);
				Assert.Contains("TextView #TextViewTitle \"Helpdesk\"", screen);
				Assert.DoesNotContain("error:", screen);
				// Path cuts the query off the API template so it matches the path the server
				// recorded.
				Assert.True(await Called(phone, Path(BaseSource.API_METHOD_GET_USER_SETTINGS)));
				Assert.True(await Called(phone, Path(BaseSource.API_METHOD_GET_UPDATE_INFO)));
			}
		}

		/// <summary>
		/// Whether the stand-in is asked for a path within a few seconds (the service asks on its own thread).
		/// </summary>
		private static async Task<bool> Called(OnThePhone phone, string path)
		{
			// Polls up to 50 times with 100 ms pauses, about five seconds, and stops as soon as
			// the path is recorded.
			for (int i = 0; i < 50 && !phone.StandIn.Server.Calls.Contains(path); i++)
			{
				await Task.Delay(100);
			}
			// Checks once more after the loop, so the result comes from the calls and not from the
			// counter.
			return phone.StandIn.Server.Calls.Contains(path);
		}

		private static string Path(string template)
		{
			// For a template such as "a/b?x=1" this returns "a/b"; a template without '?' is
			// returned whole.
			int end = template.IndexOf('?');
			return end < 0 ? template : template.Substring(0, end);
		}
	}
}
