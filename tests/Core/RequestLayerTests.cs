/*
 * Runs the request layer against the StandIn server, whose address StandIn.StartAsync puts into
 * BaseSource.CoreIPs. The first test checks that a sources refresh lists the server's own address
 * and that a server-time request succeeds. The second test checks that a refresh cancelled before
 * it runs does not stop the next refresh from reaching "/sources".
 */
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;
using Xunit;

namespace Tests.Core
{
	public class RequestLayerTests
	{
		[Fact]
		public async Task ReachesTheServerOfItsListForSourcesAndTime()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				await BaseSource.GetInstance().GetSources(CancellationToken.None);
				var time = await TimeZoneManager.GetCurrentServerTimeTaskAsync(CancellationToken.None);

				Assert.Contains(standIn.Server.Address + "/d/sources_raw", BaseSource.CoreSources);
				Assert.Null(time.Error);
				Assert.NotNull(time.Date);
			}
		}

		[Fact]
		public async Task ASourcesRefreshCancelledWhileItWaitsLeavesTheNextOneToRun()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				// The token is already cancelled, so the first refresh must throw an
				// OperationCanceledException.
				await Assert.ThrowsAnyAsync<System.OperationCanceledException>(() => BaseSource.GetInstance().GetSources(new CancellationToken(true)));
				await BaseSource.GetInstance().GetSources(CancellationToken.None);

				Assert.Contains("/sources", standIn.Server.Calls);
			}
		}
	}
}
