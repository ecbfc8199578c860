using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Core.BL.Managers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.App
{
	/// <summary>
	/// The helpdesk from the drawer, its host the stand-in's TLS port named in the app's setting.
	/// </summary>
	public class HelpdeskTests
	{
		[Fact]
		public async Task AUserOpensAChatSendsAMessageAndReadsTheOperatorsReply()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("item drawerlistView Helpdesk");
				Assert.True(WaitFor(phone, "#HelpdeskPhoneEdt"));
				phone.Run("type HelpdeskPhoneEdt +375291234567", "type HelpdeskTextEdt Hello", "tap btnSend");
				Assert.True(WaitFor(phone, "#helpdeskmessage"));
				var screen = phone.Run("type helpdeskmessage Where is my payout?", "tap buttonSendAsk", "screen");

				Assert.Contains("TextView #Email \"+375291234567\"", screen);
				Assert.Contains("we have your message \"Where is my payout?\" and are looking into it", screen);
				Assert.DoesNotContain("error:", screen);
				Assert.True(LeaveTheChat(phone));
			}
		}

		[Fact]
		public async Task AnOperatorsLaterReplyIsFetchedByTheHelpdeskServiceWhileTheChatIsLeft()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("item drawerlistView 6");
				Assert.True(WaitFor(phone, "#HelpdeskPhoneEdt"));
				phone.Run("type HelpdeskPhoneEdt +375291234567", "type HelpdeskTextEdt Hello", "tap btnSend");
				Assert.True(WaitFor(phone, "#helpdeskmessage"));
				phone.Run("back");

				// The operator writes on the stand-in after the user left the chat.
				var state = phone.StandIn.Server.State;
				lock (state.Lock)
				{
					var messages = (JArray)state.Data["helpdesk"]["sessions"][0]["messages"];
					messages.Add(new JObject { { "message_id", messages.Count + 1L }, { "status", (long)global::Core.BL.HelpdeskMessage.StatusEnum.OperatorMessage }, { "message", "Anna: your payout is on its way" }, { "timestamp", "2026-12-01 10:00:00" }, { "source", "Anna" }, { "flags", "Anna" } });
					state.Changed();
				}
				// The service polls every ten seconds while the chat is left; a new operator message is told by
				// a notification and the drawer's count.
				for (int i = 0; i < 80 && !Droid.Notifications.ContainsKey(GUIAndroidService.Helpdesk.NOTIFICATION_ID); i++)
				{
					Thread.Sleep(200);
				}
				Assert.Equal("Notification \"Helpdesk\": A helpdesk message is available", Droid.Notifications[GUIAndroidService.Helpdesk.NOTIFICATION_ID].ToString());
				Assert.Matches("\"Helpdesk\"\\s+TextView #TextViewIndicatorMessage \"1\"", phone.Run("tap MyToto", "screen"));

				phone.Run("item drawerlistView 6");
				Assert.True(WaitFor(phone, "your payout is on its way"));
				Assert.True(LeaveTheChat(phone));
			}
		}

		/// <summary>
		/// Closes the chat from its menu, as the user leaves it; whether the helpdesk ended the session within a
		/// few seconds (the next test's helpdesk starts without one).
		/// </summary>
		private static bool LeaveTheChat(OnThePhone phone)
		{
			phone.Run("menu helpdeskexit", "tap button1");
			for (int i = 0; i < 50 && HelpdeskManager.IsAuthorized(); i++)
			{
				Thread.Sleep(100);
			}
			return !HelpdeskManager.IsAuthorized();
		}

		/// <summary>
		/// Whether the screen shows the text within a few seconds (the helpdesk answers over the network).
		/// </summary>
		private static bool WaitFor(OnThePhone phone, string text)
		{
			for (int i = 0; i < 50 && !phone.Run("screen").Contains(text); i++)
			{
				Thread.Sleep(100);
			}
			return phone.Run("screen").Contains(text);
		}
	}
}
