using System.Collections.Generic;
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

				Assert.Equal(new[] { 1001L, 4002L }, calendar.Reply.Values.SelectMany(s => s.Championships.Values).SelectMany(c => c.Events.Keys));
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

		/// <summary>
		/// The answer of the retry is a snapshot: it replaces the client's, so a live event the server
		/// dropped is gone from it.
		/// </summary>
		[Fact]
		public async Task TheSnapshotTakenOnRetryDropsTheEventsTheServerEnded()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var snapshot = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, 0, LanguageMapper.CurrentLanguage, false);
				lock (standIn.Server.State.Lock)
				{
					standIn.Server.State.Data.SelectToken("sports[1].championships[0].events[0]")["live"] = false;
					standIn.Server.State.Changed();
				}
				var retried = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, snapshot.HttpModifyDate, LanguageMapper.CurrentLanguage, false);
				await snapshot.ApplyChanges(retried, null, false);

				Assert.True(retried.IsSnapshot);
				Assert.Equal(new[] { 1L }, snapshot.NewOrModifiedItems.Keys);
			}
		}

		/// <summary>
		/// A delta merged into a snapshot changes the coefficients it carries and removes the events it
		/// names as deleted, keeping the others.
		/// </summary>
		[Fact]
		public async Task ADeltaMergedIntoASnapshotUpdatesAndDeletesEvents()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var snapshot = (SportTypePayloadCompletedEventArgs)await BetsManager.GetOfflineEventsWithExtrasTaskAsync(CancellationToken.None, new long[] { 101 }, 0, LanguageMapper.CurrentLanguage);
				standIn.Server.State.Data.SelectToken("sports[0].championships[0].events[0].groups[0].outcomes.px")["value"] = 3.6;
				var delta = await BetsManager.GetOfflineEventsWithExtrasByEventTaskAsync(CancellationToken.None, new long[] { 1001 }, snapshot.HttpModifyDate, LanguageMapper.CurrentLanguage);
				var deleted = new SportTypePayloadCompletedEventArgs(new Dictionary<long, SportType>(), new List<long> { 1002 }, delta.HttpModifyDate, null).SetIsSnapshot(false);
				await snapshot.ApplyChanges(delta, null, false);
				await snapshot.ApplyChanges(deleted, null, false);

				var events = snapshot.NewOrModifiedItems[1].Championships[101].Events;
				Assert.Equal(new[] { 1001L }, events.Keys);
				Assert.Equal(3.6m, LineTests.Coefficient(events[1001].MainCoefficients, "b1.px").Value);
			}
		}

		[Theory]
		[InlineData(2.0, 1.9, BetCoefficient.ChangeDirection.Down)]
		[InlineData(1.9, 2.0, BetCoefficient.ChangeDirection.Up)]
		[InlineData(2.0, 2.0, BetCoefficient.ChangeDirection.None)]
		[InlineData(null, 2.0, BetCoefficient.ChangeDirection.Up)]
		public void DetermineChangesMarksHowEachCoefficientMoved(double? before, double after, BetCoefficient.ChangeDirection expected)
		{
			var oldGroups = Groups(before);
			var newGroups = Groups(after);

			BetsManager.DetermineChanges(oldGroups, newGroups);

			Assert.Equal(expected, LineTests.Coefficient(newGroups, "b1.p1").IsChanged);
		}

		/// <summary>
		/// One group of an event holding outcome b1.p1 at the given value, or no outcome.
		/// </summary>
		private static Dictionary<long, SportEvent.GroupsContainer> Groups(double? value)
		{
			var container = new SportEvent.GroupsContainer(1, "Result", 1, null);
			var row = new SportEvent.GroupsRow("1", "", 0, 1, null, container);
			row.Groups["b1"] = new BetsGroup(1, "Result", "b1", row);
			if (value.HasValue)
			{
				row.Groups["b1"].Coefficients["b1.p1"] = new BetCoefficient("b1.p1", "1", 1, (decimal)value.Value, 0);
			}
			return new Dictionary<long, SportEvent.GroupsContainer> { { 1, container } };
		}
	}
}
