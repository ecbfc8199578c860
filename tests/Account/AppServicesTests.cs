using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;
using Xunit;

namespace Tests.Account
{
	/// <summary>
	/// Geolocation.
	/// </summary>
	public class AppServicesTests
	{
		[Fact]
		public async Task RegionOfThePositionIsAllowed()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				var result = await GeolocationManager.IsAllowedRegionTaskAsync(CancellationToken.None, 53.9, 27.56, LanguageMapper.CurrentLanguage);

				Assert.Null(result.Error);
				Assert.True(result.IsAllowed);
			}
		}
	}
}
