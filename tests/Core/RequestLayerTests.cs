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
		public async Task AnUnavailableServiceAnswersEveryCallWithItsError()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				standIn.Server.State.Unavailable = true;
				var time = await TimeZoneManager.GetCurrentServerTimeTaskAsync(CancellationToken.None);

				Assert.Equal(CallError.ErrorTypes.API, time.Error.ErrorType);
				Assert.Equal(566, time.Error.Code);
				Assert.Null(time.Date);
			}
		}
	}
}
