// Stand-in for Android's main thread and its Looper/MessageQueue: one queue of work items (with due times)
// run on one thread, with a SynchronizationContext so that `await` in the app's code comes back to it.
// A driver either lets the stand-in run its own UI thread (StartThread + Invoke) or makes its own thread
// the UI thread (Attach + Pump / RunUntilIdle).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.StandIn
{
	public static class UiThread
	{
		sealed class Work
		{
			public long Due;
			public long Seq;
			public Action Action;
			public object Token;
		}

		sealed class Context : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => UiThread.Invoke(() => d(state));
			public override SynchronizationContext CreateCopy() => this;
		}

		static readonly object gate = new object();
		static readonly List<Work> queue = new List<Work>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static readonly Context context = new Context();
		static long seq;
		static Thread thread;
		static bool busy;
		static bool quit;

		/// <summary>Exceptions thrown by work run on the UI thread (Android would crash the app); also printed to stderr.</summary>
		public static readonly List<System.Exception> Errors = new List<System.Exception>();
		public static event Action<System.Exception> UnhandledException;
		public static SynchronizationContext SynchronizationContext => context;
		public static Thread Thread => thread;
		public static bool IsUiThread => thread != null && Thread.CurrentThread == thread;

		/// <summary>Milliseconds since the stand-in started (SystemClock.ElapsedRealtime).</summary>
		public static long Now => clock.ElapsedMilliseconds;

		/// <summary>Makes the calling thread the UI thread; the caller pumps with Pump/RunUntilIdle.</summary>
		public static void Attach()
		{
			thread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(context);
		}

		/// <summary>Starts a dedicated UI thread that runs the queue until Quit.</summary>
		public static void StartThread()
		{
			if (thread != null && thread.IsAlive && thread.Name == "UI")
				return;
			var started = new ManualResetEventSlim();
			quit = false;
			var t = new Thread(() =>
			{
				Attach();
				started.Set();
				while (!Volatile.Read(ref quit))
					RunOne(200);
			});
			t.Name = "UI";
			t.IsBackground = true;
			t.Start();
			started.Wait();
		}

		public static void Quit()
		{
			quit = true;
			lock (gate)
				Monitor.PulseAll(gate);
		}

		public static void Post(Action action) => PostAt(action, Now, null);
		public static void PostDelayed(Action action, long delayMs, object token = null) => PostAt(action, Now + System.Math.Max(0, delayMs), token);
		public static void PostAt(Action action, long due, object token)
		{
			lock (gate)
			{
				queue.Add(new Work { Due = due, Seq = seq++, Action = action, Token = token });
				Monitor.PulseAll(gate);
			}
		}

		/// <summary>Removes queued work posted with this token (Handler.RemoveCallbacks...).</summary>
		public static void Remove(Func<object, Action, bool> match)
		{
			lock (gate)
				queue.RemoveAll(w => match(w.Token, w.Action));
		}

		/// <summary>Drops all queued work and the recorded errors.</summary>
		public static void Clear()
		{
			lock (gate)
				queue.Clear();
			lock (Errors)
				Errors.Clear();
		}

		/// <summary>Runs the action on the UI thread and waits for it (inline when already on it).</summary>
		public static void Invoke(Action action)
		{
			Invoke<object>(() =>
			{
				action();
				return null;
			});
		}

		public static T Invoke<T>(Func<T> func)
		{
			if (thread == null || IsUiThread)
				return func();
			T result = default(T);
			System.Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try
					{
						result = func();
					}
					catch (System.Exception ex)
					{
						error = ex;
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}

		/// <summary>Runs at most one due work item, waiting up to maxWaitMs for one. Call on the UI thread.</summary>
		public static bool RunOne(int maxWaitMs)
		{
			Work work = null;
			var deadline = Now + System.Math.Max(0, maxWaitMs);
			lock (gate)
			{
				while (true)
				{
					var now = Now;
					Work first = null;
					foreach (var w in queue)
					{
						if (first == null || w.Due < first.Due || (w.Due == first.Due && w.Seq < first.Seq))
							first = w;
					}
					if (first != null && first.Due <= now)
					{
						queue.Remove(first);
						work = first;
						busy = true;
						break;
					}
					if (now >= deadline || quit)
						return false;
					var wait = deadline - now;
					if (first != null)
						wait = System.Math.Min(wait, first.Due - now);
					Monitor.Wait(gate, (int)System.Math.Max(1, wait));
				}
			}
			try
			{
				work.Action();
			}
			catch (System.Exception ex)
			{
				Report(ex);
			}
			finally
			{
				lock (gate)
				{
					busy = false;
					Monitor.PulseAll(gate);
				}
			}
			return true;
		}

		internal static void Report(System.Exception ex)
		{
			lock (Errors)
				Errors.Add(ex);
			Console.Error.WriteLine("[UI thread] unhandled: " + ex);
			UnhandledException?.Invoke(ex);
		}

		/// <summary>Runs every work item that is due now (and what they post), without waiting.</summary>
		public static int Pump()
		{
			var n = 0;
			while (RunOne(0))
				n++;
			return n;
		}

		/// <summary>True when nothing is running and nothing is due.</summary>
		public static bool IsIdle
		{
			get
			{
				lock (gate)
				{
					if (busy)
						return false;
					var now = Now;
					foreach (var w in queue)
						if (w.Due <= now)
							return false;
					return true;
				}
			}
		}

		/// <summary>
		/// Waits until the UI thread has had nothing to do for quietMs (or timeoutMs passed). On the UI thread
		/// (Attach mode) it pumps while it waits; from another thread it only watches the dedicated UI thread.
		/// Work delayed further than the quiet time (timers, autorefresh) does not keep it waiting.
		/// </summary>
		public static bool RunUntilIdle(int quietMs = 50, int timeoutMs = 10000)
		{
			if (thread == null)
				Attach();
			var end = Now + timeoutMs;
			var quietSince = Now;
			while (Now < end)
			{
				if (thread == null || IsUiThread)
				{
					if (RunOne(5))
					{
						quietSince = Now;
						continue;
					}
				}
				else
				{
					if (!IsIdle)
					{
						quietSince = Now;
						Thread.Sleep(2);
						continue;
					}
					Thread.Sleep(2);
				}
				if (Now - quietSince >= quietMs)
					return true;
			}
			return false;
		}
	}
}
