using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Xunit;

namespace Tests.Bets
{
	public class TotoTests
	{
		[Fact]
		public async Task TheArchiveListsAPlayedDrawWithItsResults()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var list = await BetsManager.GetTotoListTaskAsync(CancellationToken.None, true, 1, 10, LanguageMapper.CurrentLanguage);

				TotoItem toto = list.Reply[76];
				Assert.Equal(10m, toto.BaseMinBet);
				Assert.Equal(new[] { 101L, 102L }, toto.BetChampsList.Keys);
				Assert.True(toto.BetChampsList[101].BetsList[7601].IsFirstChecked);
			}
		}

		[Fact]
		public async Task TheWinningsOfAPlayedDrawAreListedByBetMark()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var winBets = await BetsManager.GetTotoWinBetsTaskAsync(CancellationToken.None, 76, 1, 10, LanguageMapper.CurrentLanguage);

				var rule = winBets.WinBetsList.Single();
				Assert.Equal("2x", rule.Mark);
				Assert.Equal(1, rule.Win14);
				Assert.Equal(900.0, rule.ToPay);
			}
		}

		[Fact]
		public async Task TheBetsThatGuessedEveryEventAreListedWithTheirRightGuesses()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var bets = await BetsManager.GetTotoBetsTaskAsync(CancellationToken.None, 76, 2, 1, 10, LanguageMapper.CurrentLanguage);

				var bet = bets.BetsList.Single();
				Assert.Equal(20.0, bet.Sum);
				Assert.Equal(new bool?[] { true, false, true }, bet.Bet.SelectMany(b => b.BetData).Select(e => e.IsRight));
			}
		}

		/// <summary>
		/// A signed-in player picks one outcome of each event of the open draw and pays the least stake:
		/// the stake leaves the balance and the draw lists the bet.
		/// </summary>
		[Fact]
		public async Task ACheckoutTakesTheStakeAndListsTheBet()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				standIn.Server.State.Sessions["toto-token"] = "player1";
				var draw = await BetsManager.GetTotoBetsListTaskAsync(CancellationToken.None, 77, "toto-token", LanguageMapper.CurrentLanguage);
				TotoItem toto = draw.Reply[77];
				toto.RandomChoice();
				var picks = toto.BetChampsList.Values.SelectMany(c => c.BetsList.Values).ToList();

				var checkout = await BetsManager.CheckoutTotoTaskAsync(CancellationToken.None, 77, toto.MinBet, picks.Select(p => p.Id).ToArray(),
					picks.Where(p => p.IsFirstChecked).Select(p => p.Id).ToArray(), picks.Where(p => p.IsDrawChecked).Select(p => p.Id).ToArray(),
					picks.Where(p => p.IsSecondChecked).Select(p => p.Id).ToArray(), "toto-token", toto.Hash, LanguageMapper.CurrentLanguage);
				var after = await BetsManager.GetTotoBetsListTaskAsync(CancellationToken.None, 77, "toto-token", LanguageMapper.CurrentLanguage);

				Assert.Equal(BetsManager.TotoCheckoutCompletedEventArgs.Status.OK, checkout.TotoStatus);
				Assert.Equal(90.0, (double)standIn.Server.State.Data["accounts"][0]["balance"]);
				Assert.Equal(1, after.Reply[77].BetsCount);
			}
		}

		/// <summary>
		/// The least stake is the base bet times the product of the outcomes picked per event, rounded
		/// up to hundredths; the variants count only once every event has a pick.
		/// </summary>
		[Theory]
		[InlineData(10.0, "1,X,2", 10.0, 1)]
		[InlineData(10.0, "1X,1,1X2", 60.0, 6)]
		[InlineData(10.0, "1,,2", 10.0, 0)]
		[InlineData(0.333, "1X2,1X,1", 2.0, 6)]
		public void TheLeastStakeFollowsThePicks(double baseMinBet, string picks, double minBet, int variants)
		{
			var toto = new TotoItem(1);
			var championship = new TotoChampItem(1);
			toto.BetChampsList.Add(1, championship);
			string[] events = picks.Split(',');
			for (int n = 0; n < events.Length; n++)
			{
				championship.BetsList.Add(n, new TotoBetItem(n, toto));
			}
			toto.BaseMinBet = (decimal)baseMinBet;
			for (int n = 0; n < events.Length; n++)
			{
				championship.BetsList[n].IsFirstChecked = events[n].Contains('1');
				championship.BetsList[n].IsDrawChecked = events[n].Contains('X');
				championship.BetsList[n].IsSecondChecked = events[n].Contains('2');
			}

			Assert.Equal((decimal)minBet, toto.MinBet);
			Assert.Equal(variants, toto.SelectedVariantsCount);
		}
	}
}
