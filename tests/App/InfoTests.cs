using System.Threading.Tasks;
using Xunit;

namespace Tests.App
{
	/// <summary>
	/// The info jobs on the phone: the cash desks of a city, the account's notifications, a request error and its report.
	/// </summary>
	public class InfoTests
	{
		[Fact]
		public async Task TheCashDesksOfACityOpenUnderIt()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("item drawerlistView Cash desks");
				var screen = phone.Run("item recyclerView 0", "screen");

				Assert.StartsWith("GUIAndroid.Screens.CashboxesActivity", screen);
				Assert.Contains("TextView #country_name \"Minsk\"", screen);
				Assert.Contains("TextView #cashbox_address \"Nezavisimosti 10\"", screen);
				Assert.Contains("TextView #cashbox_worktime \"10:00-22:00\"", screen);
				Assert.DoesNotContain("Sovetskaya 1", screen);
				Assert.DoesNotContain("error:", screen);
			}
		}

		[Fact]
		public async Task ASignInBringsTheAccountsNotificationsToTheirScreen()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin");
				var screen = phone.Run("menu menuItemThemes", "screen");

				Assert.StartsWith("GUIAndroid.Screens.Notifications", screen);
				Assert.Contains("TextView #title \"Welcome\"", screen);
				Assert.Contains("TextView #message \"Your account is open\"", screen);
				Assert.Contains("TextView #date \"01.12.2026\"", screen);
				Assert.DoesNotContain("error:", screen);
			}
		}

		[Fact]
		public async Task ARequestErrorShowsTheDialogWhoseReportReachesTheServer()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.StandIn.Server.State.Unavailable = true;
				var shown = phone.Run("item drawerlistView Cash desks");
				phone.StandIn.Server.State.Unavailable = false;
				phone.Run("tap android:button_3");

				Assert.Contains("dialog:", shown);
				Assert.Contains("566", shown);
				Assert.NotEmpty(phone.StandIn.Server.State.Data["errorReports"]);
			}
		}
	}
}
