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

				Assert.Contains("#tv_title \"Football\"", Until(phone, "Football", "tap line"));
				Assert.Contains("#childItemsCountLabel \"2\"", Until(phone, "Premier League", "item lvSelectableItems 0"));
				Assert.Contains("#HomeName \"Arsenal\"", Until(phone, "Arsenal", "item listview_championships 1"));
				var coefficients = Until(phone, "#Coefficient", "item expandableListView 1");
				Assert.Contains("#Coefficient \"2.1\"", coefficients);

				var added = Until(phone, "Arsenal", "tap Coefficient");
				Assert.DoesNotContain("error:", added);
				Assert.Single(global::Core.BL.Managers.HybridCartManager.CurrentCart.Items);
			}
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
