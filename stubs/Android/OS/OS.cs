// Stand-in for Android.OS of Mono.Android: Bundle (a key/value map), Handler and Looper (on the stand-in's one
// UI thread), Build (a fixed device description), Environment, SystemClock.
using System;
using System.Collections.Generic;
using Android.StandIn;

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<string, object> map = new Dictionary<string, object>();
		public Bundle() { }
		public Bundle(Bundle other)
		{
			if (other != null)
				PutAll(other);
		}

		/// <summary>
		/// Empty is a plain mutable Bundle in this stub, so a Put on it is kept and seen by every
		/// later reader, unlike Android, where putting into Bundle.EMPTY throws
		/// UnsupportedOperationException.
		/// </summary>
		public static readonly Bundle Empty = new Bundle();
		public int Size() => map.Count;
		public bool IsEmpty => map.Count == 0;
		public bool ContainsKey(string key) => map.ContainsKey(key);
		public void Remove(string key) => map.Remove(key);
		public void Clear() => map.Clear();
		public void PutAll(Bundle other)
		{
			foreach (var kv in other.map)
				map[kv.Key] = kv.Value;
		}

		internal void PutObject(string key, object value) => map[key] = value;
		public object Get(string key) => map.TryGetValue(key, out var v) ? v : null;

		T GetValue<T>(string key, T defaultValue)
		{
			if (key != null && map.TryGetValue(key, out var v) && v is T t)
				return t;
			return defaultValue;
		}

		/// <summary>
		/// A null key makes every Put here throw ArgumentNullException from the dictionary, whereas
		/// Android's Bundle stores a value under a null key.
		/// </summary>
		public void PutString(string key, string value) => map[key] = value;
		public void PutInt(string key, int value) => map[key] = value;
		public void PutLong(string key, long value) => map[key] = value;
		public void PutBoolean(string key, bool value) => map[key] = value;
		public void PutDouble(string key, double value) => map[key] = value;
		public void PutFloat(string key, float value) => map[key] = value;
		public void PutByteArray(string key, byte[] value) => map[key] = value;
		public void PutIntArray(string key, int[] value) => map[key] = value;
		public void PutLongArray(string key, long[] value) => map[key] = value;
		public void PutStringArray(string key, string[] value) => map[key] = value;
		public string GetString(string key) => GetValue<string>(key, null);
		public string GetString(string key, string defaultValue) => GetValue(key, defaultValue);
		public int GetInt(string key) => GetValue(key, 0);
		public int GetInt(string key, int defaultValue) => GetValue(key, defaultValue);
		/// <summary>
		/// An int stored under the key is widened to long here, whereas Android's Bundle returns
		/// the default when the value is not a Long.
		/// </summary>
		public long GetLong(string key) => map.TryGetValue(key, out var v) && v is int i ? i : GetValue(key, 0L);
		public long GetLong(string key, long defaultValue) => map.TryGetValue(key, out var v) && v is int i ? i : GetValue(key, defaultValue);
		public bool GetBoolean(string key) => GetValue(key, false);
		public bool GetBoolean(string key, bool defaultValue) => GetValue(key, defaultValue);
		public double GetDouble(string key) => GetValue(key, 0.0);
		public double GetDouble(string key, double defaultValue) => GetValue(key, defaultValue);
		public float GetFloat(string key) => GetValue(key, 0f);
		public byte[] GetByteArray(string key) => GetValue<byte[]>(key, null);
		public int[] GetIntArray(string key) => GetValue<int[]>(key, null);
		public long[] GetLongArray(string key) => GetValue<long[]>(key, null);
		public string[] GetStringArray(string key) => GetValue<string[]>(key, null);
		public override string ToString() => "Bundle[" + string.Join(", ", map.Keys) + "]";
	}

	public interface IParcelable : Android.Runtime.IJavaObject { }
	public interface IBinder : Android.Runtime.IJavaObject { }
	internal sealed class Binder : Java.Lang.Object, IBinder { }
	public sealed class Looper : Java.Lang.Object
	{
		static readonly Looper main = new Looper();

		Looper() { }
		public static Looper MainLooper => main;
	}

	/// <summary>Posts to the stand-in's UI thread (the only looper there is).</summary>
	public class Handler : Java.Lang.Object
	{
		public Handler() { }
		public Handler(Looper looper) { }
		public bool Post(Action action)
		{
			UiThread.PostDelayed(action, 0, this);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			UiThread.PostDelayed(action, delayMillis, this);
			return true;
		}

		public void RemoveCallbacks(Action action) => UiThread.Remove((token, a) => token == this && a == action);
	}

	public enum BuildVersionCodes
	{
		Base = 1,
		Donut = 4,
		Eclair = 5,
		Froyo = 8,
		Gingerbread = 9,
		GingerbreadMr1 = 10,
		Honeycomb = 11,
		HoneycombMr1 = 12,
		HoneycombMr2 = 13,
		IceCreamSandwich = 14,
		JellyBean = 16,
		JellyBeanMr1 = 17,
		JellyBeanMr2 = 18,
		Kitkat = 19,
		Lollipop = 21,
		LollipopMr1 = 22,
		M = 23,
		N = 24,
		NMr1 = 25,
		O = 26,
		OMr1 = 27,
		P = 28,
	}

	/// <summary>A fixed description of the stand-in device.</summary>
	public static class Build
	{
		public static string Manufacturer => "StandIn";
		public static string Model => "StandIn Device";
		public static string CpuAbi => "x86_64";
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
			public static string Release => "9";
		}
	}

	public static class Environment
	{
		/// <summary>A folder of the stand-in's own under the temp folder.</summary>
		public static Java.IO.File ExternalStorageDirectory
		{
			get
			{
				var dir = System.IO.Path.Combine(Droid.DataDirectory, "sdcard");
				System.IO.Directory.CreateDirectory(dir);
				return new Java.IO.File(dir);
			}
		}
	}

	public static class SystemClock
	{
		public static long ElapsedRealtime() => UiThread.Now;
	}

}

namespace Java.Lang
{
	public class Thread : Object { }
}
