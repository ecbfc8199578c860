using System;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json.Linq;

namespace Tests.Cart
{
	/// <summary>
	/// The stand-in with player1 signed in: a session opened in the stand-in's state and its token set
	/// on the app's AuthorizationManager (the login endpoint is the account group's). Signs out and
	/// empties the slip when done.
	/// </summary>
	internal sealed class SignedIn : IAsyncDisposable
	{
		public StandIn StandIn { get; private set; }

		public string Token { get; private set; }

		public JObject Data
		{
			get { return StandIn.Server.State.Data; }
		}

		public decimal Balance
		{
			get { return (decimal)Data["accounts"][0]["balance"]; }
		}

		public static string Lang
		{
			get { return LanguageMapper.CurrentLanguage; }
		}

		public static async Task<SignedIn> StartAsync()
		{
			var signedIn = new SignedIn { StandIn = await StandIn.StartAsync(), Token = Guid.NewGuid().ToString("N") };
			signedIn.StandIn.Server.State.Sessions[signedIn.Token] = "player1";
			AuthorizationManager.authToken = new AuthorizationManager.AuthToken(signedIn.Token, DateTime.Now.AddHours(1));
			HybridCartManager.ClearCart();
			return signedIn;
		}

		public async ValueTask DisposeAsync()
		{
			AuthorizationManager.Logout();
			HybridCartManager.ClearCart();
			await StandIn.DisposeAsync();
		}
	}
}
