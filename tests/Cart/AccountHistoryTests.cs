/*
 * Requests a withdrawal through the payment form flow as the signed-in player1 and checks how an
 * amount over the balance is refused. The request finds a withdrawal system, loads its form, fills
 * it and submits it. The refusal has to arrive as a per-field message on a successful call,
 * leaving the balance untouched.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Xunit;
using static Tests.Cart.SignedIn;

namespace Tests.Cart
{
	/// <summary>
	/// A withdrawal requested through its form that the server refuses.
	/// </summary>
	[Collection("Slip")]
	public class AccountHistoryTests
	{
		/// <summary>
		/// The order is fixed: the form can only be fetched for a system, and values can only be
		/// set on a loaded form.
		/// </summary>
		private static async Task<PaymentSystemsManager.CommonMakeOperationEventArgs> RequestWithdrawalAsync(decimal amount)
		{
			var systems = await PaymentSystemsManager.GetAvailablePaymentSystemsTaskAsync(CancellationToken.None, PaymentSystemsManager.OperationTypeEnum.Withdraw, Lang);
			var form = await PaymentSystemsManager.GetPaymentFormTaskAsync(CancellationToken.None, Lang, systems.Reply.Values.First(), PaymentSystemsManager.OperationTypeEnum.Withdraw);
			form.PaymentForm.SetParamValue("amount", amount);
			form.PaymentForm.SetParamValue("card", "1234567812345678");
			return await PaymentSystemsManager.SubmitFormTaskAsync(CancellationToken.None, Lang, form.PaymentForm, true, PaymentSystemsManager.OperationTypeEnum.Withdraw);
		}

		[Fact]
		public async Task WithdrawalOverTheBalanceIsRefusedWithTheFieldsMessage()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				var submitted = await RequestWithdrawalAsync(150m);

				// A null Error means the call itself went through; the refusal shows up instead as
				// Succeeded false.
				Assert.Null(submitted.Error);
				Assert.False(submitted.Succeeded);
				// The message is keyed by the form field it concerns, here only "amount".
				Assert.Equal(new[] { "amount" }, submitted.ErrorMessages.Keys);
				Assert.Equal(100m, session.Balance);
			}
		}
	}
}
