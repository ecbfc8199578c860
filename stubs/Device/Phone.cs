// Stand-in for the phone: starts the app as Android would (the [Application] class, then the launcher activity) on
// the Android stand-in, and takes the user's actions one command a line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.StandIn;
using Android.Views;

namespace Device
{
	public sealed class Phone
	{
		/// <summary>
		/// How long the app must stay quiet (no work on its UI thread) before a command is taken as done.
		/// </summary>
		private const int QuietMs = 400;

		private readonly TextWriter _output;

		static Phone()
		{
			DiagnosticListener.AllListeners.Subscribe(new RequestWatch());
		}

		/// <summary>
		/// A phone whose storage is dataDirectory, that prints what the user sees to output.
		/// </summary>
		public Phone(string dataDirectory, TextWriter output)
		{
			_output = output;
			// The app's Personal folder (its settings file) is $HOME/Documents, the phone's own.
			Directory.CreateDirectory(Path.Combine(dataDirectory, "Documents"));
			Droid.DataDirectory = dataDirectory;
			Environment.SetEnvironmentVariable("HOME", dataDirectory);
			Droid.ToastShown += OnToast;
			Droid.DialogShown += OnDialog;
		}

		private void OnToast(string text)
		{
			_output.WriteLine("toast: " + text);
		}

		private void OnDialog(Android.App.Dialog dialog)
		{
			_output.WriteLine("dialog: " + Droid.Dump(dialog.Window.DecorView).Replace("\n", "\n  ").TrimEnd());
		}

		/// <summary>
		/// The current activity's options-menu items that are shown (id and title), each with the views of its action
		/// view (such as a cart icon with its counter).
		/// </summary>
		private static string Toolbar()
		{
			var shown = new System.Text.StringBuilder();
			foreach (var item in Droid.CurrentActivity?.OptionsMenu?.Items ?? new OptionsMenuItem[0])
			{
				if (!item.IsVisible)
				{
					continue;
				}
				shown.Append("MenuItem #").Append(ResourceTable.GetName("id", item.ItemId) ?? item.ItemId.ToString());
				shown.Append(item.Title != null ? " \"" + item.Title + "\"" : "").Append('\n');
				if (item.ActionView != null)
				{
					shown.Append(("  " + Droid.Dump(item.ActionView).TrimEnd().Replace("\n", "\n  ")).TrimEnd()).Append('\n');
				}
			}
			return shown.ToString();
		}

		/// <summary>
		/// Closes the app and forgets what the phone recorded.
		/// </summary>
		public void Stop()
		{
			Droid.ToastShown -= OnToast;
			Droid.DialogShown -= OnDialog;
			Droid.Reset();
		}

		/// <summary>
		/// Puts the server list in the app's files folder, where the app reads it at its start.
		/// </summary>
		public void UseServer(Uri server)
		{
			var file = Droid.FilesDirectory + Core.DL.BaseSource.CONST_COREIP_FNAME;
			File.WriteAllText(file, "[{\"I\":\"" + server.Host + "\",\"P\":" + server.Port + ",\"S\":\"" + server.Scheme + "\"}]");
		}

		/// <summary>
		/// Names the helpdesk host ("host:port") in the app's settings file, where the helpdesk source reads it (the
		/// file the app opens in its Personal folder).
		/// </summary>
		public void UseHelpdesk(string host)
		{
			var settings = new Core.BL.Managers.LocalSettings();
			settings.Initialize(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/.fmb30settings", true);
			settings.PutValue(Core.Constants.PrefKeyHostHelpdesk, host).Commit();
		}

		/// <summary>
		/// Starts the app: its [Application] class, then its launcher activity.
		/// </summary>
		public void Start()
		{
			UiThread.StartThread();
			Droid.StartApplication(typeof(GUIAndroid.GuiApp).Assembly);
			Droid.StartLauncher();
			Settle();
		}

		/// <summary>
		/// Runs one command: screen, tap ID, type ID TEXT, item LIST-ID POSITION (or a row's text), menu ID, back, open URL, home, return, quit.
		/// Gives false for quit.
		/// </summary>
		public bool Run(string line)
		{
			var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
			{
				return true;
			}
			bool done;
			switch (parts[0])
			{
				case "quit":
					return false;
				case "screen":
					_output.Write(UiThread.Invoke(() => (Droid.CurrentActivity?.GetType().FullName ?? "(no activity)") + "\n" + Droid.Dump(Droid.CurrentRootView)));
					return true;
				case "toolbar":
					_output.Write(UiThread.Invoke(Toolbar));
					return true;
				case "tap" when parts.Length > 1:
					done = UiThread.Invoke(() => Droid.Tap(Find(parts[1])));
					break;
				case "type" when parts.Length > 1:
					done = UiThread.Invoke(() => Droid.Type(Find(parts[1]), parts.Length > 2 ? parts[2] : ""));
					break;
				case "item" when parts.Length > 2:
					done = UiThread.Invoke(() => Find(parts[1]) is var list && PositionOf(list, parts[2]) is var position && position >= 0 && Droid.PickItem(list, position));
					break;
				case "menu" when parts.Length > 1:
					done = UiThread.Invoke(() => Droid.SelectMenuItem(parts[1] == "home" ? Android.Resource.Id.Home : IdOf(parts[1])));
					break;
				case "back":
					UiThread.Invoke(Droid.Back);
					done = true;
					break;
				case "open" when parts.Length > 1:
					Droid.OpenUrl(parts[1]);
					done = true;
					break;
				case "home":
					Droid.Home();
					done = true;
					break;
				case "return":
					Droid.Return();
					done = true;
					break;
				default:
					_output.WriteLine("unknown command: " + line);
					return true;
			}
			Settle();
			if (!done)
			{
				_output.WriteLine("nothing to " + parts[0] + ": " + string.Join(" ", parts.Skip(1)));
			}
			return true;
		}

		/// <summary>
		/// Waits until the app is quiet, and reports what crashed on its UI thread meanwhile.
		/// </summary>
		private void Settle()
		{
			var end = Environment.TickCount64 + 30000;
			do
			{
				UiThread.RunUntilIdle(QuietMs, 30000);
			}
			while (RequestWatch.WaitForReplies(end));
			lock (UiThread.Errors)
			{
				foreach (var error in UiThread.Errors)
				{
					_output.WriteLine("error: " + error);
				}
				UiThread.Errors.Clear();
			}
		}

		/// <summary>
		/// A view of the screen by its id's name or number, or a dialog button (button1 to button3).
		/// </summary>
		private static View Find(string id)
		{
			return Droid.Walk(null).FirstOrDefault(v => v.Id == IdOf(id) && v.Id != 0) ?? Droid.FindView(IdOf(id));
		}

		/// <summary>
		/// A position given as a number, or the position of the list's first shown row that holds a text view with that text.
		/// </summary>
		private static int PositionOf(View list, string position)
		{
			if (int.TryParse(position, out var number))
			{
				return number;
			}
			var rows = (list as ViewGroup)?.Children.ToList();
			return rows?.FindIndex(row => Droid.Walk(row).Any(v => v.IsShown && v is Android.Widget.TextView text && text.Text == position)) ?? -1;
		}

		private static int IdOf(string id)
		{
			if (int.TryParse(id, out var number))
			{
				return number;
			}
			var field = typeof(Android.Resource.Id).GetField(char.ToUpperInvariant(id[0]) + id.Substring(1), BindingFlags.Public | BindingFlags.Static);
			if (id.StartsWith("button", StringComparison.Ordinal) && field != null)
			{
				return (int)field.GetValue(null);
			}
			return ResourceTable.GetId("id", id);
		}

		/// <summary>
		/// Counts the app's HTTP requests in flight (the events .NET's HttpClient reports), so a command is done only
		/// once the replies it asked for have come back and the UI thread has handled them.
		/// </summary>
		private sealed class RequestWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
		{
			private static int _inFlight;

			/// <summary>
			/// Waits until no request is in flight or the time is up; gives whether there was one to wait for.
			/// </summary>
			public static bool WaitForReplies(long end)
			{
				var waited = false;
				while (Volatile.Read(ref _inFlight) > 0 && Environment.TickCount64 < end)
				{
					waited = true;
					Thread.Sleep(5);
				}
				return waited && Environment.TickCount64 < end;
			}

			public void OnNext(DiagnosticListener listener)
			{
				if (listener.Name == "HttpHandlerDiagnosticListener")
				{
					listener.Subscribe(this);
				}
			}

			public void OnNext(KeyValuePair<string, object> value)
			{
				if (value.Key == "System.Net.Http.HttpRequestOut.Start")
				{
					Interlocked.Increment(ref _inFlight);
				}
				else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
				{
					Interlocked.Decrement(ref _inFlight);
				}
			}

			public void OnCompleted()
			{
			}

			public void OnError(Exception error)
			{
			}
		}
	}
}
