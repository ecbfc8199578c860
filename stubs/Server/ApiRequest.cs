// Part of the backend stand-in: one request as the app sends it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Server
{
	/// <summary>
	/// A request: its path, and its parameters from the query and the form. The app builds some URLs
	/// with '&amp;' or a second '?' where a query starts, so every '?' and '&amp;' after the path starts a
	/// parameter.
	/// </summary>
	public sealed class ApiRequest
	{
		private static readonly string[] TokenNames = { "token", "access_token", "AccessToken", "accessToken", "authToken", "af_huid" };

		public string Path { get; private set; }
		public string Method { get; private set; }
		public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();
		public List<IFormFile> Files { get; } = new List<IFormFile>();

		public string this[string name]
		{
			get { return Parameters.TryGetValue(name, out var value) ? value : null; }
		}

		/// <summary>
		/// The session token, under whichever name the request carries it.
		/// </summary>
		public string Token
		{
			get { return TokenNames.Select(n => this[n]).FirstOrDefault(v => !string.IsNullOrEmpty(v)); }
		}

		public long Long(string name, long fallback = 0)
		{
			return long.TryParse(this[name], out var value) ? value : fallback;
		}

		public static async Task<ApiRequest> ReadAsync(HttpContext context, string target, string[] hiddenFragments)
		{
			var request = new ApiRequest { Method = context.Request.Method };
			int start = target.IndexOfAny(new[] { '?', '&' });
			request.Path = StripHidden(start < 0 ? target : target.Substring(0, start), hiddenFragments);
			if (start >= 0)
			{
				foreach (var part in target.Substring(start).Split('?', '&'))
				{
					request.Add(part, hiddenFragments);
				}
			}
			if (context.Request.HasFormContentType)
			{
				var form = await context.Request.ReadFormAsync();
				foreach (var field in form)
				{
					request.Parameters[field.Key] = field.Value.ToString();
				}
				request.Files.AddRange(form.Files);
			}
			return request;
		}

		private void Add(string part, string[] hiddenFragments)
		{
			if (part.Length == 0)
			{
				return;
			}
			int equals = part.IndexOf('=');
			string name = WebUtility.UrlDecode(equals < 0 ? part : part.Substring(0, equals));
			string value = equals < 0 ? "" : WebUtility.UrlDecode(part.Substring(equals + 1));
			if (!hiddenFragments.Contains(name))
			{
				Parameters[name] = StripHidden(value, hiddenFragments);
			}
		}

		/// <summary>
		/// A text without the hidden fragments the app appended to it.
		/// </summary>
		private static string StripHidden(string text, string[] hiddenFragments)
		{
			bool stripped;
			do
			{
				stripped = false;
				foreach (var fragment in hiddenFragments)
				{
					if (text.EndsWith(fragment, StringComparison.Ordinal))
					{
						text = text.Substring(0, text.Length - fragment.Length);
						stripped = true;
					}
				}
			}
			while (stripped);
			return text;
		}
	}
}
