// Stand-in for Android.Runtime of Mono.Android: the JNI plumbing names the app's code and designer files use.
using System;
using System.Linq;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	/// <summary>Marks a class or member bound to a Java name; here only a label.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Constructor)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public RegisterAttribute(string name, string signature, string connector)
		{
			Name = name;
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; }
		public string Signature { get; set; }
		public string Connector { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }

	/// <summary>In Xamarin this rewrites library resource ids to the app's; here the ids stay as they are.</summary>
	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}

	public static class Extensions
	{
		/// <summary>A cast between bound types; the stand-in's objects are already of their .NET type.</summary>
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			if (instance == null)
				return null;
			if (instance is TResult r)
				return r;
			throw new InvalidCastException(instance.GetType().FullName + " is not " + typeof(TResult).FullName);
		}

		/// <summary>The elements of a Java array made by Java.Lang.Object.FromArray.</summary>
		public static T[] ToArray<T>(this Java.Lang.Object value)
		{
			return ((System.Collections.IEnumerable)Java.Lang.Object.Unbox(value)).Cast<object>().Select(o => o is T t ? t : (T)(object)Java.Lang.Object.Box(o)).ToArray();
		}
	}
}
