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
	/// The deposit form, the cash desks and the notifications.
	/// </summary>
	[Collection("Slip")]
	public class ServicesTests
	{
		[Fact]
		public async Task DepositFormOfASystemComesAsACommonForm()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				var systems = await PaymentSystemsManager.GetAvailablePaymentSystemsTaskAsync(CancellationToken.None, PaymentSystemsManager.OperationTypeEnum.Deposit, Lang);
				var form = await PaymentSystemsManager.GetPaymentFormTaskAsync(CancellationToken.None, Lang, systems.Reply["11"], PaymentSystemsManager.OperationTypeEnum.Deposit);

				Assert.Null(form.Error);
				Assert.Equal("Card deposit", form.PaymentForm.Title);
				var amount = form.PaymentForm.Rows.SelectMany(r => r.Items).OfType<CommonForm.AmountInputItem>().Single();
				Assert.Equal("EUR", amount.Currency);
				Assert.Equal(1m, amount.Minimum);
				form.PaymentForm.SetParamValue("amount", 25m);
				Assert.Contains(new System.Collections.Generic.KeyValuePair<string, string>("paysysid", "11"), form.PaymentForm.Values);
			}
		}

		[Fact]
		public async Task CashDesksGroupByCity()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				var result = await CassesManager.GetCassesTaskAsync(CancellationToken.None, Lang);

				Assert.Null(result.Error);
				var minsk = result.Casses.GroupBy(c => c.City).ToDictionary(g => g.Key, g => g.ToList())["Minsk"];
				Assert.Equal(new long[] { 1, 2 }, minsk.Select(c => c.Number));
				Assert.Equal("Nezavisimosti 10", minsk[0].Address);
			}
		}

		[Fact]
		public async Task ReadNotificationLeavesTheList()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				var listed = await NotificationsManager.GetNotificationsTaskAsync(CancellationToken.None, Lang);
				Assert.Null(listed.Error);
				Assert.Equal(new long[] { 1, 2 }, NotificationsManager.Notifications.Select(n => n.Id));

				var read = await NotificationsManager.NotificationReadedTaskAsync(CancellationToken.None, 1);
				var again = await NotificationsManager.GetNotificationsTaskAsync(CancellationToken.None, Lang);

				Assert.Null(read.Error);
				Assert.Equal(new long[] { 2 }, again.Notifications.Select(n => n.Id));
				Assert.Equal(new long[] { 2 }, NotificationsManager.Notifications.Select(n => n.Id));
			}
		}
	}
}
