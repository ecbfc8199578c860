using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Bets
{
	public class LiveTests
	{
		[Fact]
		public async Task LiveSportsLeadToTheirEventsWithCoefficients()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var sports = await BetsManager.GetLiveSportsTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);
				var all = await BetsManager.GetLiveEventsTaskAsync(CancellationToken.None, LanguageMapper.CurrentLanguage);
				var hockey = await BetsManager.GetLiveEventsBySportTaskAsync(CancellationToken.None, new[] { 4L }, 0L, LanguageMapper.CurrentLanguage);
				var detailed = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, 0, new long[] { 1003 }, LanguageMapper.CurrentLanguage);

				Assert.Equal(1, sports.Reply[4].EventsCount);
				Assert.Equal(new[] { 1003L, 4001L }, all.Reply.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Keys).OrderBy(k => k));
				Assert.Equal(2.2m, LineTests.Coefficient(hockey.NewOrModifiedItems[4].Championships[401].Events[4001].MainCoefficients, "b1.p1").Value);
				Assert.Equal(2.0m, LineTests.Coefficient(detailed.NewOrModifiedItems[1].Championships[102].Events[1003].ExtraCoefficients, "b1.u").Value);
			}
		}

		[Fact]
		public async Task TheCalendarListsTheEventsToBeShownLive()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var calendar = await BetsManager.GetFutureLiveEventsTaskAsync(CancellationToken.None, true, new System.DateTime(2026, 12, 14), LanguageMapper.CurrentLanguage);

				Assert.Equal(new[] { 1001L }, calendar.Reply.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Keys));
			}
		}

		/// <summary>
		/// The live event screen refreshes over HTTP with the modify date of its snapshot; the stand-in,
		/// whose data changed, asks for a snapshot (error 17), the client takes it with md=0 and merges it.
		/// </summary>
		[Fact]
		public async Task AChangedCoefficientReachesTheSnapshotThroughTheSnapshotRetry()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var snapshot = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, 0, new long[] { 1003 }, LanguageMapper.CurrentLanguage);
				lock (standIn.Server.State.Lock)
				{
					standIn.Server.State.Data.SelectToken("sports[0].championships[1].events[0].groups[0].outcomes.p1")["value"] = 2.75;
					standIn.Server.State.Changed();
				}
				var delta = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, snapshot.HttpModifyDate, new long[] { 1003 }, LanguageMapper.CurrentLanguage);
				await snapshot.ApplyChanges(delta, null, false);

				Assert.Null(delta.Error);
				Assert.Equal(2.75m, LineTests.Coefficient(snapshot.NewOrModifiedItems[1].Championships[102].Events[1003].MainCoefficients, "b1.p1").Value);
			}
		}
	}
}
