// Stand-in for the Java.* bindings of Mono.Android (Java.Lang, Java.Util, Java.IO, Java.Interop):
// plain .NET objects with the members the app calls; a Java object wraps a .NET value where the app boxes one.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>The root of every bound class. Holds a .NET value when it boxes one (string, number, ...).</summary>
	public class Object : IJavaObject, IDisposable
	{
		internal object boxed;
		bool disposed;

		public Object() { }
		/// <summary>
		/// The handle and ownership arguments are ignored here, so no existing Java instance is
		/// wrapped, unlike Mono.Android, where this constructor binds to that instance.
		/// </summary>
		public Object(IntPtr handle, JniHandleOwnership transfer) { }
		internal Object(object value)
		{
			boxed = value;
		}

		/// <summary>
		/// The handle is a fixed non-zero value rather than a JNI reference. As in Mono.Android, it
		/// reads zero once the object is disposed.
		/// </summary>
		public IntPtr Handle => disposed ? IntPtr.Zero : (IntPtr)1;
		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) { }
		public override string ToString()
		{
			if (boxed != null)
				return Convert.ToString(boxed, System.Globalization.CultureInfo.InvariantCulture);
			return GetType().FullName + "@" + GetHashCode().ToString("x");
		}

		public override bool Equals(object obj)
		{
			if (boxed != null && obj is Object other && other.boxed != null)
				return boxed.Equals(other.boxed);
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return boxed != null ? boxed.GetHashCode() : base.GetHashCode();
		}

		/// <summary>The .NET value of a boxing object, or the object itself.</summary>
		public static object Unbox(Object o)
		{
			return o == null ? null : o.boxed ?? o;
		}

		public static Object Box(object value)
		{
			if (value == null)
				return null;
			if (value is Object o)
				return o;
			if (value is string s)
				return new String(s);
			return new Object(value);
		}

		public static Object[] FromArray<T>(T[] values)
		{
			if (values == null)
				return null;
			var result = new Object[values.Length];
			for (var i = 0; i < values.Length; i++)
				result[i] = Box(values[i]);
			return result;
		}

		public static implicit operator Object(string value) => value == null ? null : new String(value);
		public static implicit operator Object(int value) => new Object(value);
		public static implicit operator Object(long value) => new Object(value);
		public static implicit operator Object(bool value) => new Object(value);
		public static implicit operator Object(double value) => new Object(value);
		public static implicit operator Object(float value) => new Object(value);
		public static implicit operator Object(Object[] value) => new Object(value);
		public static explicit operator string(Object value) => value?.ToString();
		public static explicit operator int(Object value) => Convert.ToInt32(value.boxed);
		public static explicit operator long(Object value) => Convert.ToInt64(value.boxed);
		public static explicit operator bool(Object value) => Convert.ToBoolean(value.boxed);
		public static explicit operator double(Object value) => Convert.ToDouble(value.boxed);
		public static explicit operator float(Object value) => Convert.ToSingle(value.boxed);
	}

	public interface ICharSequence : IJavaObject, IDisposable, IEnumerable<char>
	{
		int Length();
		char CharAt(int index);
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;
		public String(string value) : base((object)value)
		{
			this.value = value ?? "";
		}

		public int Length() => value.Length;
		public char CharAt(int index) => value[index];
		public override string ToString() => value;
		public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => value.GetEnumerator();
	}

	public class Exception : System.Exception
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception cause) : base(message, cause) { }
	}

	public static class Math
	{
		public static int Max(int a, int b) => System.Math.Max(a, b);
		public static long Max(long a, long b) => System.Math.Max(a, b);
		public static double Max(double a, double b) => System.Math.Max(a, b);
		public static float Max(float a, float b) => System.Math.Max(a, b);
	}

	public class Integer : Object
	{
		public Integer(int value) : base((object)value) { }
		public int IntValue() => (int)boxed;
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		static Locale current = FromCulture(System.Globalization.CultureInfo.CurrentCulture);
		public Locale(string language) : this(language, "") { }
		public Locale(string language, string country)
		{
			Language = (language ?? "").ToLowerInvariant();
			Country = (country ?? "").ToUpperInvariant();
		}

		static Locale FromCulture(System.Globalization.CultureInfo culture)
		{
			var parts = culture.Name.Split('-');
			var lang = parts[0].Length == 0 ? "en" : parts[0];
			return new Locale(lang, parts.Length > 1 ? parts[parts.Length - 1] : "");
		}

		public static Locale Default
		{
			get => current;
			// Setting null keeps the current locale in this stub, whereas Java's Locale.setDefault
			// throws NullPointerException.
			set => current = value ?? current;
		}

		public string Language { get; }
		public string Country { get; }

		public string ISO3Language
		{
			get
			{
				try
				{
					return new System.Globalization.CultureInfo(Language).ThreeLetterISOLanguageName;
				}
				catch (System.Globalization.CultureNotFoundException)
				{
					// A language with no three-letter code returns the stored code unchanged,
					// whereas Java's getISO3Language throws MissingResourceException.
					return Language;
				}
			}
		}

		public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;
		public override bool Equals(object obj) => obj is Locale l && l.Language == Language && l.Country == Country;
		public override int GetHashCode() => ToString().GetHashCode();
	}

	public sealed class UUID : Java.Lang.Object
	{
		readonly Guid guid;
		public UUID(long mostSigBits, long leastSigBits)
		{
			var bytes = new byte[16];
			for (var i = 0; i < 8; i++)
			{
				bytes[i] = (byte)(mostSigBits >> (56 - 8 * i));
				bytes[8 + i] = (byte)(leastSigBits >> (56 - 8 * i));
			}
			guid = new Guid(bytes, true);
		}

		UUID(Guid guid)
		{
			this.guid = guid;
		}

		public override string ToString() => guid.ToString("D");
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public File(string parent, string child)
		{
			Path = System.IO.Path.Combine(parent ?? "", child);
		}

		public File(File parent, string child) : this(parent?.Path, child) { }
		public string Path { get; }
		public string AbsolutePath => System.IO.Path.GetFullPath(Path);
		public string Name => System.IO.Path.GetFileName(Path);
		public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
		public long Length() => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;
		/// <summary>
		/// Only files are deleted and directories give false, whereas Java's File.delete also
		/// removes an empty directory.
		/// </summary>
		public bool Delete()
		{
			if (System.IO.File.Exists(Path))
			{
				System.IO.File.Delete(Path);
				return true;
			}
			return false;
		}

		public override string ToString() => Path;
	}
}

namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
