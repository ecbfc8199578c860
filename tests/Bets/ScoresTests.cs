using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Bets
{
	public class ScoresTests
	{
		private static readonly DateTime Date = new DateTime(2026, 12, 13);

		/// <summary>
		/// The scores of a date fetched with caching are kept by date and language: the cache gives them
		/// back once the server no longer has them. The score is new to each run, as the cache outlives it.
		/// </summary>
		[Fact]
		public async Task TheScoresOfADateAreServedFromTheCache()
		{
			string language = LanguageMapper.CurrentLanguage;
			string score = DateTime.Now.Ticks % 1000 + ":0";
			LanguageMapper.CurrentLanguage = "eng";
			try
			{
				await using (var standIn = await StandIn.StartAsync())
				{
					standIn.Server.State.Data.SelectToken("scores.2026-12-13[0].championships[0].events[0]")["score"] = score;
					await ScoresManager.GetScoresTask(CancellationToken.None, Date, 0, 0, "eng");
					((JObject)standIn.Server.State.Data["scores"]).RemoveAll();

					// The manager writes the cache in the background; the scores are read once it holds them.
					string cached = null;
					for (int wait = 0; wait < 50 && cached != score; wait++)
					{
						await Task.Delay(100);
						var cover = await CachingManager.GetScoresCoverByDate(Date, "eng");
						cached = cover == null ? null : (await cover.GetCover<ScoresManager.GetScoresCompletedEventArgs>()).NewOrModifiedItems[1].Championships[101].Events[9001].Score;
					}
					cached = (await CachingManager.GetScoresByDate(Date, "eng")).NewOrModifiedItems[1].Championships[101].Events[9001].Score;

					Assert.Equal(score, cached);
				}
			}
			finally
			{
				LanguageMapper.CurrentLanguage = language;
			}
		}

		/// <summary>
		/// The scores screen keeps its map of a day as a persistent section; storing the day again replaces it. The
		/// score is new to each run, as the cache outlives it.
		/// </summary>
		[Fact]
		public async Task AStoredDayIsReplacedByTheNextStoreOfThatDay()
		{
			string score = DateTime.Now.Ticks % 1000 + ":1";
			await CachingManager.PutPersistentData(new Dictionary<long, string> { { 1, "0:0" } }, "ScoresCache", Date);
			await CachingManager.PutPersistentData(new Dictionary<long, string> { { 1, score } }, "ScoresCache", Date);

			Assert.Equal(score, (await CachingManager.GetPersistentData<Dictionary<long, string>>("ScoresCache", Date))[1]);
		}
	}
}
