using System;
using System.Collections.Generic;
using System.IO;
using Core;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;
using Xunit;
using static Tests.Account.SessionTests;

namespace Tests.Account
{
	/// <summary>
	/// The account: its details, documents, password and payment password.
	/// </summary>
	public class AccountTests
	{
		[Fact]
		public async Task AccountDetailsAndDocumentsComeWithTheirLists()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				await SignInAsync();

				var details = await AuthorizationManager.GetAccountDetailsTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);
				var documents = await AuthorizationManager.GetAccountDocsDetailsTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);

				Assert.Null(details.Error);
				// The details call fills the manager's static accountDetails; its result is only
				// checked for an error.
				Assert.Equal("player1@example.com", AuthorizationManager.accountDetails.Email);
				Assert.Equal("Belarus", AuthorizationManager.accountDetails.Country);
				Assert.Equal("Passport", AuthorizationManager.accountDetails.SecondDocTitle);
				Assert.True(AuthorizationManager.accountDetails.SubscribedToNews);
				Assert.Null(documents.Error);
				Assert.Equal(1001, documents.Reply.uid);
				Assert.Equal("Residence permit", documents.Reply.DocTypes[2]);
				AuthorizationManager.Logout();
			}
		}

		[Fact]
		public async Task DocumentsAreSentWithTheirImages()
		{
			string image = Path.GetTempFileName();
			await using (var standIn = await StandIn.StartAsync())
			{
				File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
				await SignInAsync();
				var documents = (await AuthorizationManager.GetAccountDocsDetailsTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage)).Reply;
				documents.FirstName = "Ivan";
				documents.SecondName = "Petrovich";
				documents.LastName = "Sidorov";
				documents.BirthDate = new DateTime(1990, 3, 5);
				documents.PassportSeries = "MP";
				documents.PassportNumber = "1234567";
				documents.PassportIssued = "Minsk";
				documents.PassportDate = new DateTime(2015, 6, 1);

				// The sign-in password secret1 goes along with the filled-in documents and the one
				// image path.
				var result = await AuthorizationManager.SendAccountDocsDetailsTaskAsync(CancellationToken.None, documents, new List<string> { image }, "secret1", LanguageMapper.CurrentLanguage);

				Assert.Null(result.Error);
				Assert.Equal(AuthorizationManager.SendAccountDocsDetailsCompletedEventArgs.StatusEnum.Ok, result.Status);
				var sent = standIn.Server.State.Data["accounts"][0]["documents"];
				Assert.Equal("Sidorov", (string)sent[Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_LAST_NAME]);
				// The birth date 1990-03-05 is stored with its month as a separate field, holding
				// the text "3".
				Assert.Equal("3", (string)sent[Constants.CONTROLLER_API_METHOD_PARAM_ACCOUNT_DOCS_DETAIL_BIRTH_DATE_MONTH]);
				// One image path was sent, so exactly one image must be stored.
				Assert.Single(sent["images"]);
				AuthorizationManager.Logout();
			}
			File.Delete(image);
		}

		/// <summary>
		/// With secret1 the change goes through: the city becomes Brest and the password becomes
		/// secret2. With "wrong", the reply carries errors, the city stays Minsk, and signing in
		/// with secret2 fails.
		/// </summary>
		[Theory]
		[InlineData("secret1", true)]
		[InlineData("wrong", false)]
		public async Task PasswordChangeNeedsTheCurrentPassword(string current, bool changed)
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				await SignInAsync();
				await AuthorizationManager.GetAccountDetailsTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);
				AuthorizationManager.accountDetails.City = "Brest";

				var result = await AuthorizationManager.SendAccountDetailseTaskAsync(CancellationToken.None, current, "secret2", AuthorizationManager.accountDetails, LanguageMapper.CurrentLanguage);
				// Signing out first makes the second sign-in start from no session, so it shows
				// whether secret2 is now the password.
				AuthorizationManager.Logout();
				var signIn = await SignInAsync("player1", "secret2");

				Assert.Null(result.Error);
				Assert.Equal(changed, result.Status == AuthorizationManager.SendAccountDetailsCompletedEventArgs.StatusEnum.Ok);
				Assert.Equal(changed, result.Errors == null);
				Assert.Equal(changed, signIn.Error == null);
				Assert.Equal(changed ? "Brest" : "Minsk", (string)standIn.Server.State.Data["accounts"][0]["details"]["city"]);
				AuthorizationManager.Logout();
			}
		}

		[Fact]
		public async Task PaypassIsCreatedThenResetPending()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				await SignInAsync();

				var created = await AuthorizationManager.GetPaypassTaskAsync(CancellationToken.None);
				var reset = await AuthorizationManager.ResetPaypassTaskAsync(CancellationToken.None);
				// The status check refreshes accountInfo.Paypass, which the asserts below read.
				var status = await AuthorizationManager.CheckPaypassStatusTask(CancellationToken.None);

				Assert.Null(created.Error);
				Assert.Contains("+375291234567", created.Message);
				Assert.Null(reset.Error);
				Assert.Equal(reset.Message, AuthorizationManager.accountInfo.Paypass.Message);
				Assert.Null(status.Error);
				Assert.Equal(AuthorizationManager.PaypassStatus.ResetPending, AuthorizationManager.accountInfo.Paypass.Status);
				// The reset date must fall between 23 and 25 hours from now.
				Assert.InRange(AuthorizationManager.accountInfo.Paypass.ResetDate, DateTime.Now.AddHours(23), DateTime.Now.AddHours(25));
				AuthorizationManager.Logout();
			}
		}
	}
}
