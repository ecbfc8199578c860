/*
 * Loads the deposit form of payment system "11" as the signed-in player and checks it comes back
 * as a CommonForm. The test checks the form's title and its single amount input, with that input's
 * currency and minimum. It also checks that values set on the form show up in its Values as
 * strings, next to the system's id.
 */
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
	/// The deposit form.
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
				// Single fails if the form holds no amount input or more than one.
				var amount = form.PaymentForm.Rows.SelectMany(r => r.Items).OfType<CommonForm.AmountInputItem>().Single();
				Assert.Equal("EUR", amount.Currency);
				Assert.Equal(1m, amount.Minimum);
				form.PaymentForm.SetParamValue("amount", 25m);
				// The decimal 25m shows up as the string "25", and the chosen system's id is added
				// as "paysysid".
				Assert.Contains(new System.Collections.Generic.KeyValuePair<string, string>("amount", "25"), form.PaymentForm.Values);
				Assert.Contains(new System.Collections.Generic.KeyValuePair<string, string>("paysysid", "11"), form.PaymentForm.Values);
			}
		}
	}
}
