using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests.App
{
	public class SignInTests
	{
		/// <summary>
		/// Stops before the password, so the right-password test and the wrong-password test can
		/// share it.
		/// </summary>
		private static readonly string[] SignIn = { "tap IBtnMenuAuthorize", "type etLogin player1" };

		[Fact]
		public async Task ThePlayerSignsInSeesTheBalanceAndSignsOut()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run(SignIn);
				phone.Run("type etPassword secret1", "tap bLogin");
				var drawer = phone.Run("screen");
				var account = phone.Run("tap IViewMenuAccountInfo", "screen");
				// button1 confirms the exit dialog, so the captured screen is the guest's main
				// screen.
				var guest = phone.Run("tap IViewMenuExit", "tap button1", "screen");

				Assert.Contains("TextView #txtUserName \"player1\"", drawer);
				// The sign-in keeps the login for the next time, not the password.
				Assert.Equal("", global::Core.BL.Managers.SettingsManager.localSettings.GetString("Password", null));
				// The main screen offers the slip to the signed-in player only.
				Assert.Contains("#shoppingCart", drawer);
				Assert.DoesNotContain("#shoppingCart", guest);
				Assert.StartsWith("GUIAndroid.Screens.AccountInfo", account);
				Assert.Contains("TextView #accountinfoAvailable \"" + 100.0.ToString(global::i.a(4309)) + " \"", account);
				Assert.Contains("GUIAndroid.Screens.MainScreen", guest);
				Assert.Contains("Button #IBtnMenuAuthorize", guest);
				Assert.DoesNotContain("error:", drawer + account + guest);
			}
		}

		[Fact]
		public async Task ANewPlayerRegistersAndSignsInWithTheNewAccount()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("tap IBtnMenuAuthorize", "tap tvHaveNoAccount");
				// The registration form's fields are addressed by their position, 0 to 5; "item 4
				// 1" picks the second entry of field 4.
				phone.Run("type 0 newbie", "type 1 pass123", "type 2 new@example.com", "type 3 +375290000000", "item 4 1", "tap 5");
				// button1 closes the completion dialog, which leaves the sign-in screen open for
				// the next step.
				var done = phone.Run("tap btnRegister", "tap button1", "screen");
				phone.Run("type etLogin newbie", "type etPassword pass123", "tap bLogin");
				var drawer = phone.Run("screen");

				Assert.Contains("Registration completed", done);
				Assert.Contains("Button #bLogin", done);
				Assert.Contains("TextView #txtUserName \"newbie\"", drawer);
				Assert.Equal("USD", (string)phone.StandIn.Server.State.Data["accounts"].Last()["currency"]);
				Assert.DoesNotContain("error:", done + drawer);
			}
		}

		[Fact]
		public async Task ForgotPasswordShowsTheServersHelpPage()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				var shown = phone.Run("tap IBtnMenuAuthorize", "tap tvForgotPassword", "screen");

				Assert.Contains("WebView #ForgotPasswordFragment_WebView \"Call the cash desk.\"", shown);
			}
		}

		[Fact]
		public async Task AWrongPasswordShowsTheErrorAndKeepsTheLoginScreen()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run(SignIn);
				var shown = phone.Run("type etPassword wrong", "tap bLogin");
				// button2 dismisses the error dialog; the sign-in screen stays, with its password
				// field emptied.
				var after = phone.Run("tap button2", "screen");

				Assert.Contains("Wrong login or password", shown);
				Assert.StartsWith("GUIAndroid.Screens.AuthorizationScreen", after);
				Assert.Contains("EditText #etPassword \"\"", after);
			}
		}
	}
}
