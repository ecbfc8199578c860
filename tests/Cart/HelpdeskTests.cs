using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Xunit;
using static Tests.Cart.SignedIn;

namespace Tests.Cart
{
	/// <summary>
	/// The helpdesk chat, its host set to the stand-in's TLS port through the helpdesk host setting.
	/// </summary>
	[Collection("Slip")]
	public class HelpdeskTests
	{
		[Fact]
		public async Task MessageRoundTripBringsTheOperatorsAnswer()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				string host = SettingsManager.CurrentUserSettings.HostHelpdesk;
				SettingsManager.CurrentUserSettings.HostHelpdesk = session.StandIn.Server.HelpdeskHost;
				HelpdeskManager.deviceId = "device-1";
				try
				{
					await HelpdeskManager.CallOperatorsTaskAsync(CancellationToken.None, Lang);
					var authorized = await HelpdeskManager.AuthorizeTaskAsync(CancellationToken.None, "+375291234567", null, HelpdeskManager.Groups[0].Id, "Hello", Lang);
					var added = await HelpdeskManager.AddMessageTaskAsync(CancellationToken.None, "Where is my payout?", Lang);
					var listed = await HelpdeskManager.ListMessagesTaskAsync(CancellationToken.None, Lang);

					Assert.Equal("Bets", HelpdeskManager.Groups[0].Name);
					Assert.True(authorized.Authorized);
					Assert.Null(added.Error);
					Assert.Null(listed.Error);
					Assert.Equal("+375291234567", HelpdeskManager.UserInfo.Username);
					Assert.Equal(new[] { HelpdeskMessage.StatusEnum.UserMessage, HelpdeskMessage.StatusEnum.OperatorMessage, HelpdeskMessage.StatusEnum.UserMessage, HelpdeskMessage.StatusEnum.OperatorMessage }, HelpdeskManager.Messages.Select(m => m.Status));
					Assert.Contains("Where is my payout?", HelpdeskManager.Messages.Last().Message);
				}
				finally
				{
					await HelpdeskManager.CloseDialogTaskAsync(CancellationToken.None, Lang);
					SettingsManager.CurrentUserSettings.HostHelpdesk = host;
				}
				Assert.False(HelpdeskManager.IsAuthorized());
			}
		}
	}
}
