using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Xunit;
using static Tests.Cart.SignedIn;

namespace Tests.Cart
{
	/// <summary>
	/// The account screens: operations, settled bets, and a withdrawal requested through its form and
	/// cancelled.
	/// </summary>
	[Collection("Slip")]
	public class AccountHistoryTests
	{
		[Fact]
		public async Task OperationsListTheAccountsOperations()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				var result = await OperationsManager.GetOperationsTaskAsync(CancellationToken.None, 1, 20, 0, Lang);

				Assert.Null(result.Error);
				var operation = result.Items.Values.Single();
				Assert.Equal(Operation.OperationTypeEnum.Deposit, operation.OperationType);
				Assert.Equal(100m, operation.Sum);
				Assert.Equal(1, result.PagesCount);
			}
		}

		[Fact]
		public async Task SessionTheServerDoesNotKnowSignsTheAppOut()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				session.StandIn.Server.State.Sessions.Clear();

				var result = await OperationsManager.GetOperationsTaskAsync(CancellationToken.None, 1, 20, 0, Lang);

				Assert.Equal(CallError.ErrorTypes.API, result.Error.ErrorType);
				Assert.Equal(4, result.Error.Code);
				Assert.False(AuthorizationManager.IsAuthorized);
			}
		}

		[Fact]
		public async Task SettledBetsListTheSettledBetWithItsEvents()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				var result = await OperationsManager.GetCalcualtedBetsTaskAsync(CancellationToken.None, 1, 20, null, 0, Lang);

				Assert.Null(result.Error);
				var bet = result.Items.Values.Single();
				Assert.Equal(CommonBet.BetStatus.Win, bet.Status);
				Assert.Equal(CommonBet.BetTypes.Express, bet.BetType);
				Assert.False(bet.IsLive);
				Assert.Equal(new[] { "Dinamo - Shakhtyor", "BATE - Neman" }, bet.Events.Select(e => e.Name));
			}
		}

		private static async Task<PaymentSystemsManager.CommonMakeOperationEventArgs> RequestWithdrawalAsync(decimal amount)
		{
			var systems = await PaymentSystemsManager.GetAvailablePaymentSystemsTaskAsync(CancellationToken.None, PaymentSystemsManager.OperationTypeEnum.Withdraw, Lang);
			var form = await PaymentSystemsManager.GetPaymentFormTaskAsync(CancellationToken.None, Lang, systems.Reply.Values.First(), PaymentSystemsManager.OperationTypeEnum.Withdraw);
			form.PaymentForm.SetParamValue("amount", amount);
			form.PaymentForm.SetParamValue("card", "1234567812345678");
			return await PaymentSystemsManager.SubmitFormTaskAsync(CancellationToken.None, Lang, form.PaymentForm, true, PaymentSystemsManager.OperationTypeEnum.Withdraw);
		}

		[Fact]
		public async Task WithdrawalRequestHoldsTheSumUntilCancelled()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				var submitted = await RequestWithdrawalAsync(30m);
				var listed = (await OperationsManager.GetWithdrawalsTaskAsync(CancellationToken.None, 1, 20, 0, Lang)).Items.Values.Single();
				Assert.Null(submitted.Error);
				Assert.True(submitted.Succeeded);
				Assert.Equal(70m, session.Balance);
				Assert.Equal(Withdrawal.WithdrawalStatus.Pending, listed.Status);
				Assert.True(listed.IsCancellable);

				var cancelled = await OperationsManager.CancelWithdrawRequestTaskAsync(CancellationToken.None, listed.Id, Lang);
				var after = (await OperationsManager.GetWithdrawalsTaskAsync(CancellationToken.None, 1, 20, 0, Lang)).Items.Values.Single();

				Assert.True(cancelled.Success);
				Assert.Equal(100m, session.Balance);
				Assert.Equal(Withdrawal.WithdrawalStatus.Canceled, after.Status);
				Assert.False(after.IsCancellable);
			}
		}

		[Fact]
		public async Task WithdrawalOverTheBalanceIsRefusedWithTheFieldsMessage()
		{
			await using (var session = await SignedIn.StartAsync())
			{
				var submitted = await RequestWithdrawalAsync(150m);

				Assert.Null(submitted.Error);
				Assert.False(submitted.Succeeded);
				Assert.Equal(new[] { "amount" }, submitted.ErrorMessages.Keys);
				Assert.Equal(100m, session.Balance);
			}
		}
	}
}
