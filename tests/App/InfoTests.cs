/*
 * Drives the app through commands on an OnThePhone run and checks the printed screens,
 * notifications and the StandIn server's data. Some tests change that server data first, to force
 * a failing request, list a newer version or point the app at a second BackendServer. The screen
 * text is the only output checked, apart from the stored language setting and the server's
 * recorded calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace Tests.App
{
	/// <summary>
	/// The info jobs on the phone: the cash desks of a city, the account's notifications, a request error and its report,
	/// the server list from a link, the update prompt, the preferences and the language.
	/// </summary>
	public class InfoTests
	{
		[Fact]
		public async Task TheCashDesksOfACityOpenUnderIt()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				// The drawer item is picked by its label, and the first city of the list is then
				// opened.
				phone.Run("item drawerlistView Cash desks");
				var screen = phone.Run("item recyclerView 0", "screen");

				Assert.StartsWith("GUIAndroid.Screens.CashboxesActivity", screen);
				Assert.Contains("TextView #country_name \"Minsk\"", screen);
				Assert.Contains("TextView #cashbox_address \"Nezavisimosti 10\"", screen);
				Assert.Contains("TextView #cashbox_worktime \"10:00-22:00\"", screen);
				// A desk address that the city's list must not show, so only the chosen city's
				// desks are listed.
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
				// After signing in through the sign-in screen's fields, the menu item opens the
				// notifications screen.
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
				// The server is unavailable only while the drawer request runs, so that request
				// fails and shows the dialog. It is available again before the dialog's third
				// button sends the report, so the report reaches errorReports.
				phone.StandIn.Server.State.Unavailable = true;
				var shown = phone.Run("item drawerlistView Cash desks");
				phone.StandIn.Server.State.Unavailable = false;
				phone.Run("tap android:button_3");

				Assert.Contains("dialog:", shown);
				Assert.Contains("566", shown);
				Assert.NotEmpty(phone.StandIn.Server.State.Data["errorReports"]);
			}
		}

		[Fact]
		public async Task TheSourcesLinkReplacesTheServerListAndTheNextCallGoesToTheNewServer()
		{
			await using (var phone = await OnThePhone.StartAsync())
			await using (var other = await BackendServer.StartAsync(0, Path.Combine(AppContext.BaseDirectory, "data.json")))
			{
				// The list names only the second server's port. It is encrypted with configCihper
				// and URL-escaped into the link, which the app opens and confirms with btn_yes.
				string list = "{\"dgp\":[{\"I\":\"127.0.0.1\",\"P\":" + other.Port + ",\"S\":\"http\",\"R\":2}],\"src\":[]}";
				var shown = phone.Run("open bcapp://settings/upd?sources=" + Uri.EscapeDataString(BaseSource.configCihper.Encrypt(list)), "screen", "tap btn_yes");
				var screen = phone.Run("item drawerlistView 7", "screen");

				Assert.StartsWith("GUIAndroid.Screens.SourcesActivity", shown);
				Assert.Contains("toast: The server list was updated", shown);
				Assert.Contains("TextView #country_name \"Minsk\"", screen);
				// Any call recorded by the second server shows that the drawer's request went to
				// the new list.
				Assert.NotEmpty(other.Calls);
			}
		}

		[Fact]
		public async Task ANewerVersionBringsTheUpdatePromptAndANotificationWhoseCancelDismissesIt()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				// Every app entry of the version data gets 24600 as its actual version, so the app
				// is told a newer one exists.
				foreach (var app in ((JObject)phone.StandIn.Server.State.Data["version"]).Properties())
				{
					app.Value["actual"] = "24600";
				}
				// Signs in, then exits through the menu and confirms the exit.
				phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin", "tap IViewMenuExit", "tap button1");
				// Waits up to five seconds (50 × 100 ms) for a notification; Single then requires
				// exactly one.
				for (int i = 0; i < 50 && Droid.Notifications.Count == 0; i++)
				{
					await Task.Delay(100);
				}
				var notification = Droid.Notifications.Values.Single();
				var prompt = phone.Run("home", "return");
				// The Cancel action's intent is sent on the UI thread, and the assert below
				// expects it to remove the notification.
				UiThread.Invoke(() => notification.ActionIntents[notification.Actions.IndexOf("Cancel")].Send());
				phone.Run("screen");

				Assert.Equal("Version 24600 is available", notification.ContentText);
				Assert.Contains("Install", notification.Actions);
				Assert.Contains("dialog: LinearLayout\n    TextView #android:title \"Version 24600 is available\"", prompt);
				Assert.Empty(Droid.Notifications);
			}
		}

		[Fact]
		public async Task APreferenceChangedStaysWhenThePageOpensAgain()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				// Toggles the first preference, leaves, and opens the page again to see it kept.
				var screen = phone.Run("tap slidingPanelVersion", "item android:list 0", "back", "tap slidingPanelVersion", "screen");

				Assert.StartsWith("GUIAndroid.Screens.PreferencesScreen", screen);
				Assert.Contains("CheckBox \"Keep the screen on\" [x]", screen);
			}
		}

		[Fact]
		public async Task TheLanguageChosenInTheDrawerIsStoredAndTheAppStartsAgainInIt()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("tap IViewMyVersionLanguage");
				var screen = phone.Run("item android:list 1", "screen");

				Assert.StartsWith("GUIAndroid.Screens.MainScreen", screen);
				// Compares the language value stored in the local settings with the expected one.
				Assert.Equal(global::i.a(6856), SettingsManager.localSettings.GetString(global::i.a(6904), null));
				Assert.DoesNotContain("error:", screen);
			}
		}
	}
}
