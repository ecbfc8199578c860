/*
 * Checks two settings stores: the user's settings held on the server, and the LocalSettings file
 * on disk. The first test signs in through SessionTests.SignInAsync, reads the settings, changes
 * one stake and sends it back, then looks at the StandIn's stored account data. The second test
 * writes values of several types to a temp file, with and without encryption, and reads them back
 * through a fresh LocalSettings.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Xunit;
using static Tests.Account.SessionTests;

namespace Tests.Account
{
	/// <summary>
	/// The user's settings on the server, and the local settings file.
	/// </summary>
	public class SettingsTests
	{
		[Fact]
		public async Task UserSettingsAreReadAndTheChangedStakesSent()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				await SignInAsync();
				// Clearing the stored ModifyDate before it is passed to the read lets the assert
				// below show that the date came from the server's reply.
				SettingsManager.CurrentUserSettings.ModifyDate = 0;

				var settings = await SettingsManager.GetUserSettingsTaskAsync(CancellationToken.None, SettingsManager.CurrentUserSettings.ModifyDate);
				double? read = settings.FavoritesSum1;
				settings.FavoritesSum1 = 7;
				var update = await SettingsManager.UpdateUserSettingsTaskAsync(CancellationToken.None);

				Assert.Equal(5, read);
				Assert.Equal(1, settings.ModifyDate);
				Assert.Null(update.Error);
				Assert.Equal(SettingsManager.UpdateUserSettingEventArgs.UpdateStatus.Ok, update.Status);
				Assert.True(settings.IsSaved);
				// The stake set through FavoritesSum1 is expected to land as the first entry of
				// the account's favorites on the server.
				Assert.Equal(7.0, (double)standIn.Server.State.Data["accounts"][0]["settings"]["favorites"][0]);
				// The session is static, so it would otherwise carry over into later tests.
				AuthorizationManager.Logout();
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void LocalSettingsAreWrittenToTheirFileAndReadBack(bool encrypted)
		{
			string path = Path.GetTempFileName();
			try
			{
				// A first instance initializes the empty temp file before the instance that writes
				// to it opens the same path.
				new LocalSettings().Initialize(path, encrypted);
				var written = new LocalSettings();
				written.Initialize(path, encrypted);
				written.PutValue("Login", "player1").PutValue("Autologin", true).PutValue("kdsd", 42L).PutStringList("servers", new[] { "a", "b" }).Commit();

				var read = new LocalSettings();
				// True here means Initialize found and restored the values committed above.
				bool restored = read.Initialize(path, encrypted);

				Assert.True(restored);
				// The login shows in the raw file text only when it is written unencrypted.
				Assert.Equal(!encrypted, File.ReadAllText(path).Contains("player1"));
				Assert.Equal("player1", read.GetString("Login", null));
				Assert.True(read.GetBool("Autologin", false));
				Assert.Equal(42, read.GetLong("kdsd", 0));
				Assert.Equal(new[] { "a", "b" }, read.GetStringList("servers", null));
			}
			finally
			{
				// The temp file is deleted even when an assert fails.
				File.Delete(path);
			}
		}
	}
}
