using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Xunit;

namespace Tests.Account
{
	/// <summary>
	/// The registration form, the additional menu and its pages, and the HTML info pages.
	/// </summary>
	public class FormsAndPagesTests
	{
		[Theory]
		[InlineData(null, 6)]
		[InlineData(77L, 7)]
		public async Task RegistrationFormIsACommonForm(long? uid, int rows)
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var result = await AuthorizationManager.GetRegistrationFormTaskAsync(uid, CancellationToken.None);

				Assert.Null(result.Error);
				Assert.Equal("Registration", result.PaymentForm.Title);
				Assert.Equal(rows, result.PaymentForm.Rows.Count);
				Assert.Equal(uid != null, result.PaymentForm.Values.Contains(new KeyValuePair<string, string>("reg_uid", "77")));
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

		[Fact]
		public async Task HtmlInfoPageComesWithItsTitle()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var result = await HtmlContentManager.GetHtmlContentTaskAsync(CancellationToken.None, "transaction-rules");

				Assert.Null(result.Error);
				Assert.Equal("Payment rules", result.Title);
				Assert.Contains("<h1>Payment rules</h1>", result.Html);
			}
		}
	}
}
