/*
 * Turns a finished API call into sports event args, building the sports map in the background only
 * when the call succeeded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using Core.BL.Utilities;
using Core.Extensions;

namespace Core.DAL
{
	public partial class BetsManager
	{
		private async Task<Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs> getSportsAsync(ApiCallCompletedEventArgs result)
		{
			Dictionary<long, SportType> sports = null;

			// On error, sports stays null and the error is passed through.
			if (result.Error == null)
			{
				await Task.Factory.StartNew(() =>
				{
					// Blocks on GetSportsAsync inside the started task, so the outer await resumes
					// once the map is filled.
					sports = GetSportsAsync(result).Result;
				});
			}
			return new Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs(sports, result.Error);
		}
	}
}
