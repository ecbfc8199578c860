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
	public class LiveTests
	{
		/// <summary>
		/// The live screens refresh over HTTP with the modify date of their snapshot; the stand-in, whose data
		/// changed, asks for a snapshot (error 17), and the client's retry with md=0 replaces its own: a changed
		/// coefficient reaches it and a live event the server ended is gone from it.
		/// </summary>
		[Fact]
		public async Task TheSnapshotTakenOnRetryCarriesTheChangesAndDropsTheEventsTheServerEnded()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var snapshot = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, 0, LanguageMapper.CurrentLanguage, false);
				lock (standIn.Server.State.Lock)
				{
					standIn.Server.State.Data.SelectToken("sports[0].championships[1].events[0].groups[0].outcomes.p1")["value"] = 2.75;
					standIn.Server.State.Data.SelectToken("sports[1].championships[0].events[0]")["live"] = false;
					standIn.Server.State.Changed();
				}
				var retried = await BetsManager.GetLiveEventsDetailedTaskAsync(CancellationToken.None, snapshot.HttpModifyDate, LanguageMapper.CurrentLanguage, false);
				await snapshot.ApplyChanges(retried, null, false);

				Assert.True(retried.IsSnapshot);
				Assert.Equal(new[] { 1L }, snapshot.NewOrModifiedItems.Keys);
				Assert.Equal(2.75m, Coefficient(snapshot.NewOrModifiedItems[1].Championships[102].Events[1003].MainCoefficients, "b1.p1").Value);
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
				Assert.Equal(3.6m, Coefficient(events[1001].MainCoefficients, "b1.px").Value);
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

			Assert.Equal(expected, Coefficient(newGroups, "b1.p1").IsChanged);
		}

		/// <summary>
		/// The coefficient of an event under its value path (e.g. "b1.p1"), in its main groups or its extras.
		/// </summary>
		internal static BetCoefficient Coefficient(Dictionary<long, SportEvent.GroupsContainer> groups, string key)
		{
			return groups.Values.SelectMany(g => g.Rows.Values).SelectMany(r => r.Groups.Values).SelectMany(g => g.Coefficients.Values).FirstOrDefault(c => c.Key == key);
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
