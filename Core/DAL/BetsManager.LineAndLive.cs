/*
 * Fetches pre-match and live event data from the data source held by the shared instance _me, and
 * turns each reply into sports-tree or live-payload results. Every public method follows one
 * order: await the source call, pass the raw reply to UpdateTemplatesAsync with the same language,
 * and only then parse it. The live methods that take a timestamp ask for a delta and fall back to
 * a full fetch with timestamp 0 when the reply asks for a snapshot. Template loading is tracked
 * through one static task that the helpers here publish and inspect.
 */
namespace Core.DAL
{
	using System;
	using System.Threading;
	using System.Linq;

	using System.Collections.Generic;
	using System.Collections.Concurrent;

	using Core;
	using Core.DL;
	using Core.BL;
	using Core.BL.Managers;
	using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

	using System.Threading.Tasks;
	using System.Runtime.CompilerServices;

	public partial class BetsManager
	{

		/// <summary>
		/// Language the loaded templates belong to; TemplatesNeedReload asks for a reload when it
		/// differs from the requested language.
		/// </summary>
		private string _templatesLangIso;


		/// <summary>
		/// Static, so shared by all instances; null until LoadTemplates first runs, then the task
		/// of its latest load.
		/// </summary>
		private static Task _templatesLoading;

		#region Async APIs

		private static bool TemplatesLoadingFinished
		{
			get
			{
				// No load was ever started, or the last one has ended in any state.
				if (_templatesLoading == null || _templatesLoading.IsCompleted)
					return true;

				// A TaskCompletionSource task stays in WaitingForActivation until its result or
				// cancellation is set, so a load started by LoadTemplates reads as unfinished here
				// until then.
				return _templatesLoading.Status != TaskStatus.Running
					&& _templatesLoading.Status != TaskStatus.WaitingToRun
					&& _templatesLoading.Status != TaskStatus.WaitingForActivation;
			}
		}

		/// <summary>
		/// Reloads always when no templates are loaded or they belong to another language;
		/// otherwise only when the reply carries an ntime newer than the stored one.
		/// </summary>
		private static bool TemplatesNeedReload(string LangIso, ApiCallCompletedEventArgs e)
		{
			bool needReload = _me._templates.Count < 1 || _me._templatesLangIso != LangIso;

			// If ntime is not present - we cannot check template date - just use existing one
			if (!BaseParser.HasOptionalAttribute(e.Reply, "ntime", typeof(long), "0"))
				return needReload;

			// Read only after the check above has found the attribute as a long.
			long newTemplateTimestamp = (long)e.Reply["ntime"];
			if (needReload)
				return true;

			// A stored ntime of 0 forces a reload; otherwise a stored 100 against a reply's 150
			// reloads, while 150 against 150 keeps the current templates.
			return Template.ntime == 0 || Template.ntime < newTemplateTimestamp;
		}

		/// <summary>
		/// The reply argument is not used; the templates come from a full offline events fetch in
		/// the given language.
		/// </summary>
		private static async Task LoadTemplates(string LangIso, ApiCallCompletedEventArgs e)
		{
			TaskCompletionSource<GetSportsCompletedEventArgs> task = new TaskCompletionSource<GetSportsCompletedEventArgs>();
			// Published before the fetch starts, so TemplatesLoadingFinished sees the load as
			// running at once.
			_templatesLoading = task.Task;
			// A new CancellationToken can never be cancelled, so this fetch runs to its end
			// whatever callers do.
			BetsManager.GetOfflineEventsTaskAsync(new CancellationToken(), LangIso).ContinueWith(_ =>
			{
				// Faulted and cancelled fetches alike end the load as cancelled, so awaiting it
				// throws a cancellation exception and the fault's own exception is not passed on.
				if (_.Status != TaskStatus.RanToCompletion)
				{
					task.SetCanceled();
					return;
				}
				task.SetResult(_.Result);
			});
			// Awaits the published task rather than the fetch, so this caller sees the same
			// outcome as anyone inspecting _templatesLoading.
			await _templatesLoading;
		}
		#endregion

		#region GetOfflineEventsByChampTaskAsync
		public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsByChampTaskAsync(
			CancellationToken token,
			long[] championshipsIds,
			bool withExtras,
			string LangIso3
		)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetOfflineEventsByChampTask(token, championshipsIds, withExtras, LangIso3);
			// Awaited before parsing, so any template update for this reply has finished first.
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseSportsTree(e);
		}
		#endregion

		#region GetOfflineEventsBySportTaskAsync
		public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsBySportTaskAsync(
			CancellationToken token,
			long[] sportIds,
			bool withExtras,
			string LangIso3
		)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetOfflineEventsBySportTask(token, sportIds, withExtras, LangIso3);
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseSportsTree(e);
		}
		#endregion

		#region GetOfflineEventsTaskAsync
		public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsTaskAsync(CancellationToken token, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetOfflineEventsTask(token, LangIso3);
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseSportsTree(e);
		}
		#endregion

		#region GetLiveEventsBySportTaskAsync
		public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, long[] sportIds, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetLiveEventsBySportTask(token, sportIds, LangIso3);
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			// Without a timestamp the reply is always parsed as a full payload.
			return await _me.ParsePayloadLiveEventsDetailed(e, true);
		}

		public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsBySportTaskAsync(CancellationToken token, long[] sportIds, long timeStamp, string LangIso3)
		{
			// A timeStamp of 0 asks for the whole set; any other value asks for a delta.
			ApiCallCompletedEventArgs e = await _me.src.GetLiveEventsBySportTask(token, sportIds, timeStamp, LangIso3);
			// The server asks for a snapshot: the delta is dropped and the whole is fetched again.
			if (BaseParser.IsSnapshotRequestNedded(e))
			{
				e = await _me.src.GetLiveEventsBySportTask(token, sportIds, 0, LangIso3);
				await _me.UpdateTemplatesAsync(token, LangIso3, e);
				return await _me.ParsePayloadLiveEventsDetailed(e, true);
			}
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			// timeStamp 0 parses the reply as a full set; any other value, e.g. 1500, parses it as
			// a delta.
			return await _me.ParsePayloadLiveEventsDetailed(e, timeStamp == 0);
		}
		#endregion

		#region GetLiveEventsTaskAsync
		public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, long[] eventIds, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetLiveEventsTask(token, eventIds, LangIso3);
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseSportsTree(e);
		}

		public static async Task<GetSportsCompletedEventArgs> GetLiveEventsTaskAsync(CancellationToken token, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetLiveEventsTask(token, LangIso3);
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseSportsTree(e);
		}
		#endregion

		#region GetLiveEventsDetailedTaskAsync
		/// <summary>
		/// ids narrows the fetch to those events; the overload below without ids requests all live
		/// detailed events.
		/// </summary>
		public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long[] ids, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetLiveEventsDetailedTask(token, ids, LangIso3);
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseSportsTree(e);
		}

		public static async Task<GetSportsCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetLiveEventsDetailedTask(token, LangIso3);
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParseSportsTree(e);
		}

		public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, string LangIso3, bool forced = false)
		{
			// forced is passed unchanged to both the first request and the snapshot retry.
			ApiCallCompletedEventArgs e = await _me.src.GetLiveEventsDetailedTask(token, timeStamp, LangIso3, forced);
			// The server asks for a snapshot: the delta is dropped and the whole is fetched again.
			if (BaseParser.IsSnapshotRequestNedded(e))
			{
				e = await _me.src.GetLiveEventsDetailedTask(token, 0, LangIso3, forced);
				await _me.UpdateTemplatesAsync(token, LangIso3, e);
				return await _me.ParsePayloadLiveEventsDetailed(e, true);
			}
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			// Same rule as the sport overload: timeStamp 0 parses as full, any other value as a
			// delta.
			return await _me.ParsePayloadLiveEventsDetailed(e, timeStamp == 0);
		}

		public static async Task<SportTypePayloadCompletedEventArgs> GetLiveEventsDetailedTaskAsync(CancellationToken token, long timeStamp, long[] ids, string LangIso3)
		{
			ApiCallCompletedEventArgs e = await _me.src.GetLiveEventsDetailedTask(token, timeStamp, ids, LangIso3);
			// The server asks for a snapshot: the delta is dropped and the whole is fetched again.
			if (BaseParser.IsSnapshotRequestNedded(e))
			{
				// The retry keeps the same ids, so the snapshot covers only the requested events.
				e = await _me.src.GetLiveEventsDetailedTask(token, 0, ids, LangIso3);
				await _me.UpdateTemplatesAsync(token, LangIso3, e);
				return await _me.ParsePayloadLiveEventsDetailed(e, true);
			}
			await _me.UpdateTemplatesAsync(token, LangIso3, e);
			return await _me.ParsePayloadLiveEventsDetailed(e, timeStamp == 0);
		}
		#endregion
	}
    
}
