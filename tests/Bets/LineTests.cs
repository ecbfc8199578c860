using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Xunit;

namespace Tests.Bets
{
	public class LineTests
	{
		/// <summary>
		/// The coefficient of an event under its value path (e.g. "b1.p1"), in its main groups or its extras.
		/// </summary>
		internal static BetCoefficient Coefficient(Dictionary<long, SportEvent.GroupsContainer> groups, string key)
		{
			return groups.Values.SelectMany(g => g.Rows.Values).SelectMany(r => r.Groups.Values).SelectMany(g => g.Coefficients.Values).FirstOrDefault(c => c.Key == key);
		}

		[Fact]
		public async Task LineSportsLeadToChampionshipsAndEventsWithCoefficients()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var sports = await BetsManager.GetOfflineSportsTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);
				var championships = await BetsManager.GetOfflineChampionshipsTaskAsync(CancellationToken.None, new[] { 1L }, LanguageMapper.CurrentLanguage);
				var events = await BetsManager.GetOfflineEventsByChampTaskAsync(CancellationToken.None, new[] { 101L }, false, LanguageMapper.CurrentLanguage);

				Assert.Equal(new[] { 1L, 4L }, sports.Reply.Keys.OrderBy(k => k));
				Assert.Equal(2, sports.Reply[1].EventsCount);
				Assert.Equal(new[] { 101L }, championships.Reply[1].Championships.Keys);
				var sportEvent = events.Reply[1].Championships[101].Events[1001];
				Assert.Equal("Arsenal", sportEvent.Home);
				Assert.Equal(2.1m, Coefficient(sportEvent.MainCoefficients, "b1.p1").Value);
				Assert.Equal(10013, Coefficient(sportEvent.MainCoefficients, "b1.p2").Position);
			}
		}

		[Fact]
		public async Task AnEventComesWithItsExtras()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var result = await BetsManager.GetOfflineEventsWithExtrasByEventTaskAsync(CancellationToken.None, new long[] { 1001 }, 0, LanguageMapper.CurrentLanguage);

				var sportEvent = result.NewOrModifiedItems[1].Championships[101].Events.Values.Single();
				Assert.Equal(1.95m, Coefficient(sportEvent.ExtraCoefficients, "b1.u").Value);
			}
		}
	}
}
