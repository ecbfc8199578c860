using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;
using Xunit;

namespace Tests.Account
{
	/// <summary>
	/// The registration form of an id, and the additional menu and its pages.
	/// </summary>
	public class FormsAndPagesTests
	{
		/// <summary>
		/// A registration continued under its id (the sign-in screen's own form has none) carries the id and its row.
		/// </summary>
		[Fact]
		public async Task RegistrationFormOfAnIdCarriesIt()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var result = await AuthorizationManager.GetRegistrationFormTaskAsync(77L, CancellationToken.None);

				Assert.Null(result.Error);
				Assert.Equal("Registration", result.PaymentForm.Title);
				Assert.Equal(7, result.PaymentForm.Rows.Count);
				// A row marked as not empty keeps its label.
				Assert.Equal("Login", result.PaymentForm.Rows[0].Label.Text);
				Assert.Contains(new KeyValuePair<string, string>("reg_uid", "77"), result.PaymentForm.Values);
			}
		}

		[Fact]
		public async Task AdditionalMenuListsItsPagesAndOpensOne()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var menu = await AuthorizationManager.GetAdditionalMenuContentTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);
				var item = menu.AdditionalMenuItems.Single(i => i.Key == "rules");
				var page = await AuthorizationManager.GetAdditionalMenuPageTaskAsync(CancellationToken.None, item.Key, LanguageMapper.CurrentLanguage);

				Assert.Null(menu.Error);
				Assert.Equal(3, menu.AdditionalMenuItems.Count);
				Assert.Equal("Betting rules", item.Name);
				Assert.Null(page.Error);
				Assert.Equal("Betting rules", page.Title);
				Assert.Contains("<h1>Betting rules</h1>", page.Text);
			}
		}
	}
}
