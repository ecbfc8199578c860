using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Core.Utils
{
	public static class ObjectUtils
	{
		private static readonly ConcurrentDictionary<string, string> Guids = new ConcurrentDictionary<string, string>();

		/// <summary>
		/// A GUID made from a text, the same for the same text; kept once made.
		/// </summary>
		public static string GuidCached(string text)
		{
			return Guids.GetOrAdd(text, t => new Guid(MD5.HashData(Encoding.UTF8.GetBytes(t))).ToString());
		}
	}
}

namespace Core
{
	public static class ObjectJsonExtensions
	{
		/// <summary>
		/// The object as JSON text.
		/// </summary>
		public static string ToJson(this object value)
		{
			return JsonConvert.SerializeObject(value);
		}
	}
}
