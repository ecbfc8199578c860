using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Account
{
	/// <summary>
	/// The version check, geolocation and error reports.
	/// </summary>
	public class AppServicesTests
	{
		[Fact]
		public async Task VersionCheckFindsTheNewestVersion()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				UpdateManager.InstalledVersion = "24431";
				var result = await UpdateManager.GetUpdateInfoTaskAsync(CancellationToken.None, UpdateSource.AppType.Android, LanguageMapper.CurrentLanguage);

				Assert.Null(result.Error);
				Assert.Equal("24500", result.Actual);
				Assert.Equal("24000", result.Minimal);
				Assert.Equal(new[] { "http://127.0.0.1/app-24500.apk" }, result.Urls);
				Assert.Equal(UpdateManager.UpdateAvailabilityEnum.Minor, result.UpdateAvailability);
			}
		}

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

		[Fact]
		public async Task ErrorReportReachesTheServerInOrder()
		{
			await using (var standIn = await StandIn.StartAsync())
			{
				bool sent = await ErrorReportingManager.SendErrorReport(CancellationToken.None, "first line", "second line");

				Assert.True(sent);
				Assert.Equal(new[] { "first line", "second line" }, ((JArray)standIn.Server.State.Data["errorReports"]).Single().Select(l => (string)l));
			}
		}
	}
}
