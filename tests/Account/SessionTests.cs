using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;
using Xunit;

namespace Tests.Account
{
	/// <summary>
	/// Sign-in, token renewal and the rules of the session state.
	/// </summary>
	public class SessionTests
	{
		[Fact]
		public async Task LoginOpensASessionWithTheAccountInfo()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var result = await AuthorizationManager.GetTokenTaskAsync(CancellationToken.None, "player1", "secret1", "device-1", 0);

				Assert.Null(result.Error);
				Assert.True(AuthorizationManager.IsAuthorized);
				Assert.Equal(AuthorizationManager.authToken.Value, AuthorizationManager.AuthorizationToken);
				Assert.Equal("player1", standIn.Server.State.Sessions[AuthorizationManager.AuthorizationToken]);
				Assert.Equal(100m, AuthorizationManager.accountInfo.Balance.Available);
				AuthorizationManager.Logout();
			}
		}
	}
}
