/*
 * Exposes score lookups as a thin layer over Core.DAL.ScoresManager: each method awaits a matching
 * data-layer call and returns its result unchanged. Results travel as GetScoresCompletedEventArgs,
 * which holds SportType entries keyed by long, plus a timestamp and a call error. To combine two
 * fetched payloads, callers pass them with a date to GetMergedScoresTask, which hands them to the
 * data-layer merge.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.DAL;
using Core.DL;

namespace Core.BL.Managers
{
	public static class ScoresManager
	{

		public static async System.Threading.Tasks.Task<GetScoresCompletedEventArgs> GetLiveScoresTaskAsync(
				System.Threading.CancellationToken token, long md, string LangIso3)
		{
			return await Core.DAL.ScoresManager.GetLiveScoresTaskAsync(token, md, LangIso3);
		}

		public static async System.Threading.Tasks.Task<GetScoresCompletedEventArgs> GetScoresTask(
				System.Threading.CancellationToken token, DateTime date, long md, string LangIso3)
		{
			return await Core.DAL.ScoresManager.GetScoresTaskAsync(token, date, md, LangIso3);
		}

		/// <summary>
		/// Two-key overload; CacheResult defaults to true and is passed on unchanged to the data
		/// layer.
		/// </summary>
		public static async System.Threading.Tasks.Task<GetScoresCompletedEventArgs> GetScoresTask(
			System.Threading.CancellationToken token, DateTime date, long md1, long md2, string LangIso3, bool CacheResult = true)
		{
			return await Core.DAL.ScoresManager.GetScoresTaskAsync(token, date, md1, md2, LangIso3, CacheResult);
		}

		public static async System.Threading.Tasks.Task<GetScoresCompletedEventArgs> GetMergedScoresTask(
				GetScoresCompletedEventArgs scores1,
				GetScoresCompletedEventArgs scores2, DateTime date)
		{
			return await Core.DAL.ScoresManager.MergeScores(scores1, scores2, date);
		}

		[Serializable]
		public class GetScoresCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
		{
			/// <summary>
			/// Alias for the base HttpModifyDate, so setting either property changes the other.
			/// </summary>
			public long ScoresModifyDate1 { get { return this.HttpModifyDate; } set { this.HttpModifyDate = value; } }
			/// <summary>
			/// NonSerialized keeps this field out of binary serialization, so it reads as zero
			/// after deserialization.
			/// </summary>
			[NonSerialized]
			public long ScoresModifyDate2;

			public GetScoresCompletedEventArgs(System.Collections.Generic.Dictionary<long, SportType> reply,
					long timestamp, Core.DL.CallError error)
				: base(reply, timestamp, error)
			{
			}
			public GetScoresCompletedEventArgs(System.Collections.Generic.Dictionary<long, SportType> reply,
					System.Collections.Generic.List<long> deletedEvents, long timestamp, Core.DL.CallError error)
				: base(reply, deletedEvents, timestamp, error)
			{
			}

			/// <summary>
			/// Replaces this payload's NewOrModifiedItems with the collection from modifyInfo
			/// rather than merging the two, and it finishes without awaiting anything.
			/// </summary>
			public override async Task ApplyChanges(BasePayloadCompletedEventArgs<SportType> modifyInfo, CommonCart Cart = null, bool GcCollect = false)
			{
				this.NewOrModifiedItems = modifyInfo.NewOrModifiedItems;
			}

		}

	}
	
}
