/*
 * Lazily creates one shared UpdateDownloader, re-raises its state and progress events through
 * static events, and exposes its state and progress. DownloadUpdateTaskAsync picks one of the
 * given URLs at random and passes it to the downloader. The downloader streams the response body
 * into a file in 4096-byte chunks and reports progress after each chunk. It ends in the Completed,
 * Canceled or Error state. GetUpdateInfoTaskAsync delegates to the data-layer UpdateManager, and
 * its result compares InstalledVersion with the actual and minimal versions, picks a download URL
 * and checks a hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using System.IO;

using Core.BL;
using Core.DL;
using Core.DAL;

namespace Core.BL.Managers
{
	public static class UpdateManager
	{
		public const long UpdatesCheckPeriod	= 28800000;

		public delegate void DownloadProgressChangedEventHandler(long total, long completed);
		public delegate void StateChangedEventHandler(UpdateDownloader.StateEnum state, string Message);

		/// <summary>
		/// Both static events start with an empty anonymous delegate that no caller can
		/// unsubscribe, so the Invoke calls in the forwarding handlers never meet a null delegate.
		/// </summary>
		public static event DownloadProgressChangedEventHandler			DownloadProgressChanged	= delegate(long total, long completed) { };
		public static event StateChangedEventHandler 						StateChanged			= delegate(UpdateDownloader.StateEnum state, string Message) { };
		private static UpdateDownloader										Downloader 				= null;
		private static object 												LockObject 				= new object();

		public static string 												InstalledVersion 		= i.a(24431);

		/// <summary>
		/// The first null check skips the lock once the downloader exists. The second check, inside
		/// the lock, stops two racing threads from each creating a downloader and subscribing the
		/// forwarding handlers twice.
		/// </summary>
		private static void EnsureInited()
		{
			if (Downloader == null)
			{
				lock (LockObject)
				{
					if (Downloader == null)
					{
						Downloader 						= new UpdateDownloader();
						Downloader.DownloadProgressChanged += DownloadProgressChangedHandler;
						Downloader.StateChanged 			+= StateChangedHandler;
					}
				}
			}
		}

		public static void ResetDownloaderState()
		{
			EnsureInited();
			// ResetState does nothing while a download is running, so calling this mid-download
			// leaves state and progress untouched.
			Downloader.ResetState();
		}

		public static UpdateDownloader.StateEnum DownloaderState
		{
			get {
				EnsureInited();
				return Downloader.State;
			}
		}

		/// <summary>
		/// Item1 is the total byte count from Content-Length and Item2 is the bytes written so far.
		/// </summary>
		public static Tuple<long, long> DownloaderProgress
		{
			get {
				EnsureInited();
				return Downloader.Progress;
			}
		}

		public static async Task DownloadUpdateTaskAsync(string[] urls, string filename, CancellationToken token)
		{
			EnsureInited();

			Random 				r 					= new Random();
			string 				url 				= String.Empty;
			// A null array makes the comparison null > 0, which is false, so null and empty arrays
			// both leave url as an empty string and pass it on unchanged.
			if (urls?.Count() > 0)
			{
				url 								= urls[r.Next(urls.Count())];
			}
			await Downloader.DownloadNewVersion(url, filename, token);
		}

		private static void StateChangedHandler(UpdateDownloader.StateEnum state, string Message)
		{
			StateChanged.Invoke(state, Message);
		}

		private static void DownloadProgressChangedHandler(long total, long completed)
		{
			DownloadProgressChanged.Invoke(total, completed);
		}

		public static async Task<GetUpdateInfoCompletedEventArgs> GetUpdateInfoTaskAsync(CancellationToken token, UpdateSource.AppType AppType, string LangIso3)
		{
			return await Core.DAL.UpdateManager.UpdateTask(token, AppType, LangIso3);
		}

		/// <summary>
		/// Runs one download at a time and keeps its state, last message and byte counts in
		/// instance fields that the static facade reads.
		/// </summary>
		public class UpdateDownloader
		{
			public delegate void StateChangedEventHandler(StateEnum state, string Message);
			public delegate void DownloadProgressChangedEventHandler(long total, long completed);

			private DownloadProgressChangedEventHandler								DownloadProgressChangedHandler;
			private StateChangedEventHandler											StateChangedHandler;
			private StateEnum															state = StateEnum.Idle;
			private string																stateMessage;
			private	long																progressTotal = 0;
			private long																progressCompleted = 0;

			/// <summary>
			/// Each accessor reads the current delegate, builds the combined (or reduced) one and
			/// stores it only if the field still holds what was read. Otherwise it retries, so
			/// concurrent subscribers are not lost and no lock is needed.
			/// </summary>
			public event DownloadProgressChangedEventHandler 							DownloadProgressChanged
			{
				add
				{
					DownloadProgressChangedEventHandler   handler = DownloadProgressChangedHandler;
					DownloadProgressChangedEventHandler   oldmyDel;
					do
					{
						oldmyDel = handler;
						DownloadProgressChangedEventHandler newHandler = (DownloadProgressChangedEventHandler)Delegate.Combine(oldmyDel, value);
						handler = System.Threading.Interlocked.CompareExchange(ref DownloadProgressChangedHandler, newHandler, oldmyDel);
					}
					while (handler != oldmyDel);
				}
				remove
				{
					DownloadProgressChangedEventHandler handler = DownloadProgressChangedHandler;
					DownloadProgressChangedEventHandler   oldmyDel;
					do
					{
						oldmyDel = handler;
						DownloadProgressChangedEventHandler newHandler = (DownloadProgressChangedEventHandler)Delegate.Remove(oldmyDel, value);
						handler = System.Threading.Interlocked.CompareExchange(ref DownloadProgressChangedHandler, newHandler, oldmyDel);
					} while (handler != oldmyDel);
				}
			}

			public event StateChangedEventHandler 										StateChanged
			{
				add
				{
					StateChangedEventHandler handler = StateChangedHandler;
					StateChangedEventHandler   oldmyDel;
					do
					{
						oldmyDel = handler;
						StateChangedEventHandler newHandler = (StateChangedEventHandler)Delegate.Combine(oldmyDel, value);
						handler = System.Threading.Interlocked.CompareExchange(ref StateChangedHandler, newHandler, oldmyDel);
					}
					while (handler != oldmyDel);
				}
				remove
				{
					StateChangedEventHandler handler = StateChangedHandler;
					StateChangedEventHandler   oldmyDel;
					do
					{
						oldmyDel = handler;
						StateChangedEventHandler newHandler = (StateChangedEventHandler)Delegate.Remove(oldmyDel, value);
						handler = System.Threading.Interlocked.CompareExchange(ref StateChangedHandler, newHandler, oldmyDel);
					} while (handler != oldmyDel);
				}
			}

			public UpdateDownloader()
			{
				// These non-null defaults let SetState and the download loop call Invoke without a
				// null check.
				DownloadProgressChangedHandler										= delegate(long total, long completed) { };
				StateChangedHandler 												= delegate(StateEnum stts, string message) { };
				stateMessage 														= String.Empty;
			}

			public StateEnum State
			{
				get {
					return state;
				}
			}

			public Tuple<long, long> Progress
			{
				get {
					return new Tuple<long, long>(progressTotal, progressCompleted);
				}
			}

			public string StateMessage
			{
				get {
					return stateMessage.ToString();
				}
			}

			/// <summary>
			/// State is assigned before the event fires, so handlers reading State see the new
			/// value. stateMessage is assigned after, so StateMessage read inside a handler still
			/// returns the previous message, and handlers should use the argument.
			/// </summary>
			protected void SetState(StateEnum state, string stateMessage)
			{
				this.state 		= state;
				StateChangedHandler.Invoke(state, stateMessage);
				this.stateMessage = stateMessage;
			}

			public void ResetState()
			{
				// Clearing counters during a download would corrupt the running progress, so the
				// reset is refused and no Idle event is raised.
				if (state != StateEnum.Downloading)
				{
					SetState(StateEnum.Idle, string.Empty);
					this.progressCompleted 	= 0;
					this.progressTotal 		= 0;
				}
			}

			public async Task DownloadNewVersion(string url, string filepath, CancellationToken token)
			{
				// A second call while downloading returns at once without raising any event.
				if (state == StateEnum.Downloading)
				{
					return;
				}
				// This default message survives to the finally block when no exception occurred.
				// An example is a stream that ends before Content-Length bytes arrive.
				string		mskedE												= i.a(27953);
				progressCompleted 												= 0;
				progressTotal 													= 0;
				SetState(StateEnum.Downloading, string.Empty);
				try
				{
					string fullURL;
					string changer;

					using (var handler = new HttpClientHandler { UseCookies = false })
					using (var httpClient = new HttpClient(handler))
					{
						httpClient.DefaultRequestHeaders.UserAgent.Clear();
						httpClient.DefaultRequestHeaders.UserAgent.Add(new System.Net.Http.Headers.ProductInfoHeaderValue(new System.Net.Http.Headers.ProductHeaderValue(Core.DL.BaseSource.UserAgent)));

						httpClient.DefaultRequestHeaders.Remove(i.a(17199));

						httpClient.DefaultRequestHeaders.Add(i.a(17199), Core.DL.BaseSource.ClientFamily);

						httpClient.DefaultRequestHeaders.Remove(i.a(17191));

						httpClient.DefaultRequestHeaders.Add(i.a(17191), Core.DL.BaseSource.ClientVersion);

						// A random number from 1 to 999 is formatted into an extra suffix. It is
						// joined to the URL with one of two separators, depending on whether the
						// URL already contains the i.a(20944) string.
						changer 												= String.Format(i.a(27951), new Random().Next(1, 1000));

						fullURL 												= String.Empty;

						if (url.Contains(i.a(20944)))
						{
							fullURL 											= url + i.a(21326) + changer;
						}
						else
						{
							fullURL 											= url + i.a(20944) + changer;
						}

						// ResponseHeadersRead returns as soon as headers arrive, so the body is
						// streamed chunk by chunk instead of buffered in memory. The status is
						// still checked before anything is written.
						using (var response 										= await httpClient.GetAsync(fullURL, HttpCompletionOption.ResponseHeadersRead, token))
						using (Stream contentStream 								= await response.Content.ReadAsStreamAsync())
						{
							response.EnsureSuccessStatusCode();
							// Content-Length is a nullable long, so a response without that header
							// throws InvalidOperationException here. The catch block turns it into
							// DownloadError.
							progressTotal 											= (long)response.Content.Headers.ContentLength;
							const int bufferSize 									= 4096; // 1024 * 4
							var buffer 												= new byte[bufferSize];
							// Deleting any old file first means OpenOrCreate always starts from an
							// empty file, so leftover bytes cannot trail the new content.
							if (File.Exists(filepath))
							{
								File.Delete(filepath);
							}
							using (FileStream fileStream 							= File.Open(filepath, FileMode.OpenOrCreate))
							{
								fileStream.Seek(0, SeekOrigin.Begin);
								// Cancellation is checked here, but ReadAsync also gets the token
								// and may throw instead. The catch block then reports
								// DownloadError, and the finally block follows with
								// DownloadCanceled.
								while (!token.IsCancellationRequested)
								{
									var bytesAvailable								= await contentStream.ReadAsync(buffer, 0, buffer.Length, token);
									if (bytesAvailable == 0)
									{
										// At end of stream the final counts are reported once
										// more, even though the last chunk was already reported.
										DownloadProgressChangedHandler.Invoke(progressTotal, progressCompleted);
										break;
									}
									progressCompleted							+= bytesAvailable;
									await fileStream.WriteAsync(buffer, 0, bytesAvailable);
									DownloadProgressChangedHandler.Invoke(progressTotal, progressCompleted);
								}
							}
						}
					}
				}
				catch (Exception E)
				{
					mskedE						= E.Message;
					// On any exception listeners first get DownloadError with the exception text,
					// and the finally block then raises a second, final state.
					SetState(StateEnum.DownloadError, mskedE);
				}
				finally
				{
					// Completion needs at least one byte and an exact match with Content-Length.
					// For 10000 bytes read as 4096+4096+1808, both counters equal 10000 and the
					// state is Completed. If the stream ends at 8192, the state is DownloadError
					// with the default message, or DownloadCanceled if the token was set. A
					// zero-length body always ends in an error or cancel state.
					if (progressCompleted > 0 && progressCompleted == progressTotal)
					{
						SetState(StateEnum.DownloadCompleted, string.Empty);
					}
					else
					{
						if (token.IsCancellationRequested)
						{
							SetState(StateEnum.DownloadCanceled, i.a(27941));
						}
						else
						{
							SetState(StateEnum.DownloadError, mskedE);
						}
					}
				}
			}

			public enum StateEnum
			{
				Idle,
				Downloading,
				DownloadError,
				DownloadCanceled,
				DownloadCompleted
			}
		}

		/// <summary>
		/// Holds the result of the update-info call, and its constructor starts both lists empty
		/// rather than null.
		/// </summary>
		public class GetUpdateInfoCompletedEventArgs : BaseApiCallCompletedEventArgs
		{
			private string															__Actual;
			private string															__Minimal;
			private string															__Hash;
			private string															__UpdateDownloadUrl;
			private List<string>													__Hashes;
			private List<string>													__Urls;

			public string Actual
			{
				get {
					return __Actual;
				}
				set {
					__Actual 														= value;
				}
			}

			public string Minimal
			{
				get {
					return __Minimal;
				}
				set {
					__Minimal 														= value;
				}
			}

			public string Hash
			{
				get {
					return __Hash;
				}
				set {
					__Hash 															= value;
				}
			}

			public string UpdateDownloadUrl
			{
				get {
					return __UpdateDownloadUrl;
				}
				set {
					__UpdateDownloadUrl 											= value;
				}
			}

			public List<string> Hashes
			{
				get {
					return __Hashes;
				}
				set {
					__Hashes 														= value;
				}
			}

			public List<string> Urls
			{
				get {
					return __Urls;
				}
				set {
					__Urls 															= value;
				}
			}

			public GetUpdateInfoCompletedEventArgs(CallError CallError) : base(CallError)
			{
				Hashes 																= new List<string>();
				Urls 																= new List<string>();
			}

		    /// <summary>
		    /// All three versions are parsed as long integers. With installed 100, actual 120 and
		    /// minimal 110 the result is Major, and with minimal 90 it is Minor. Installed 120 or
		    /// higher gives None.
		    /// </summary>
		    public UpdateAvailabilityEnum UpdateAvailability
		    {
			    get
			    {
				    try
				    {
					    // получаем версию текущую
					    var installedVersion 										= long.Parse(InstalledVersion);
					    // получаем версию обновы
					    var actualVersion 											= long.Parse(Actual);
					    // получаем минимальную версию
					    var minimalVersion 											= long.Parse(Minimal);
					    // если текущая версия ниже актуальной
					    if (installedVersion < actualVersion)
					    {
						    // если текущая ниже минимальной
						    if (installedVersion < minimalVersion)
							    return UpdateAvailabilityEnum.Major;
						    else
							    return UpdateAvailabilityEnum.Minor;
					    }
					    else
					    {
						    return UpdateAvailabilityEnum.None;
					    }
				    }
				    catch
				    {
					    // A null, non-numeric or overflowing version in any of the three strings
					    // lands here and reports no update.
					    return UpdateAvailabilityEnum.None;
				    }
			    }
		    }

		    public string GetUpdateDownloadUrl()
		    {
			    // When Urls is null or empty the single UpdateDownloadUrl is returned, which may
			    // itself be null. Otherwise each list entry is equally likely.
			    return (Urls == null || Urls.Count < 1) ? UpdateDownloadUrl : Urls[new Random().Next(Urls.Count)];
		    }
		    public bool CheckHash(string hash)
		    {
			    if (string.IsNullOrEmpty(hash))
			    {
				    return false;
			    }
			    // A non-empty Hashes list takes precedence and uses List.Contains, which is
			    // case-sensitive, so ["AB"] rejects "ab".
			    if (Hashes != null && Hashes.Count > 0)
			    {
				    return Hashes.Contains(hash);
			    }
			    // Only when the list is null or empty is the single Hash used, compared ignoring
			    // case, so Hash "AB" accepts "ab".
			    return !string.IsNullOrEmpty(Hash) && string.Equals(Hash, hash, StringComparison.OrdinalIgnoreCase);
		    }
		}

		/// <summary>
		/// Major means the installed version is below the minimal one, and Minor means it is at or
		/// above the minimum but below the actual version.
		/// </summary>
		public enum UpdateAvailabilityEnum
		{
			None,
			Minor,
			Major
		}
	}
}
