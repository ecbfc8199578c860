using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.DL;
using Xunit;

namespace Tests.Bets
{
	public class TotoTests
	{
		/// <summary>
		/// The least stake is the base bet times the product of the outcomes picked per event, rounded
		/// up to hundredths; the variants count only once every event has a pick.
		/// </summary>
		[Theory]
		[InlineData(10.0, "1X,1,1X2", 60.0, 6)]
		[InlineData(10.0, "1,,2", 10.0, 0)]
		[InlineData(10.0, "1X2,,", 30.0, 0)]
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
