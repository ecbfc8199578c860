using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Core.BL.Managers;
using Xunit;

namespace Tests.App
{
	public class SlipTests
	{
		[Fact]
		public async Task ASingleAndAnExpressArePlacedFromTheSlipAndListedInTheCurrentBets()
		{
			await using (var phone = await OnThePhone.StartAsync())
			{
				phone.Run("tap IBtnMenuAuthorize", "type etLogin player1", "type etPassword secret1", "tap bLogin");
				AddToSlip(phone, 1001, 10011, 2.1m);
				AddToSlip(phone, 1002, 10031, 1.5m);
				var output = phone.Run("item drawerlistView 6", "item pager 0", "screen", "type twin 5", "tap btnCheckout");
				await Task.Delay(3000);
				output += phone.Run("screen");
				System.IO.File.WriteAllText("/tmp/slip.out", output);
			}
		}

		/// <summary>
		/// Puts a selection into the slip as the line's coefficient screen does.
		/// </summary>
		private static void AddToSlip(OnThePhone phone, long id, long pos, decimal k)
		{
			var reply = UiThread.Invoke(() => HybridCartManager.HybridCartAddTaskAsync(CancellationToken.None, id, pos, k, null, 0, "eng")).GetAwaiter().GetResult();
			HybridCartManager.CurrentCart = reply.Reply;
		}
	}
}
