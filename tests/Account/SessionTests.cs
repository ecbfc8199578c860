using System;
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
		/// <summary>
		/// Signs in as AuthorizationFragment does.
		/// </summary>
		internal static Task<AuthorizationManager.GetTokenCompletedEventArgs> SignInAsync(string login = "player1", string password = "secret1")
		{
			// The device id is fixed at device-1 for every sign-in.
			return AuthorizationManager.GetTokenTaskAsync(CancellationToken.None, login, password, "device-1", 0);
		}

		[Fact]
		public async Task RenewalReplacesTheToken()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				await SignInAsync();
				string first = AuthorizationManager.AuthorizationToken;

				// Renewal with info takes the current token and replaces AuthorizationToken. The
				// plain renewal below then renews the token that is stored at that point.
				var withInfo = await AuthorizationManager.RenewTokenWithInfoTaskAsync(CancellationToken.None, first, LanguageMapper.CurrentLanguage);
				string second = AuthorizationManager.AuthorizationToken;
				var plain = await AuthorizationManager.RenewTokenTaskAsync(CancellationToken.None);

				Assert.Null(withInfo.Error);
				Assert.Equal("player1", withInfo.Info.Login);
				Assert.Null(plain.Error);
				Assert.Equal(plain.Reply.Value, AuthorizationManager.AuthorizationToken);
				Assert.Contains(AuthorizationManager.AuthorizationToken, standIn.Server.State.Sessions.Keys);
				Assert.NotEqual(first, second);
				AuthorizationManager.Logout();
			}
		}

		// Code 4 signs out too: ACallTheServerRefusesForItsSessionSignsOut takes it from the server.
		[Theory]
		[InlineData(CallError.ErrorTypes.API, 1, true)]
		[InlineData(CallError.ErrorTypes.API, 700, true)]
		[InlineData(CallError.ErrorTypes.API, 2, false)]
		[InlineData(CallError.ErrorTypes.Network, 4, false)]
		public void AuthorizationErrorsSignOutOnCodes1And700(CallError.ErrorTypes type, long code, bool signsOut)
		{
			// A token valid for an hour makes IsAuthorized true without any server. The error's
			// type and code then decide whether it is cleared.
			AuthorizationManager.authToken = new AuthorizationManager.AuthToken("token", DateTime.Now.AddHours(1));

			AuthorizationManager.CheckAuthorizationError(new CallError(type, code));

			Assert.Equal(!signsOut, AuthorizationManager.IsAuthorized);
			AuthorizationManager.Logout();
		}

		[Fact]
		public async Task ACallTheServerRefusesForItsSessionSignsOut()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				await SignInAsync();
				standIn.Server.State.Sessions.Clear();

				var result = await AuthorizationManager.GetAccountInfoTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage, false);

				Assert.Equal(4, result.Error.Code);
				Assert.False(AuthorizationManager.IsAuthorized);
			}
		}

		[Theory]
		[InlineData("player1", "secret1", false)]
		[InlineData("guest", "guest", true)]
		public async Task AnAccountOfNoFullTypeIsAGuest(string login, string password, bool guest)
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				await SignInAsync(login, password);

				Assert.Equal(guest, AuthorizationManager.IsGuestAccount);
				AuthorizationManager.Logout();
				// After sign-out no account is a guest, the guest account included.
				Assert.False(AuthorizationManager.IsGuestAccount);
			}
		}
	}
}
