using System.Threading;
using System.Threading.Tasks;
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
			}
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
