/*
 * Serializable record of a failed request with its URL, message and creation time. It is
 * identified by an MD5 hash of URL and message, so duplicate reports compare equal.
 */
using System;
using System.Security.Cryptography;
using Core.Utils;
using Newtonsoft.Json;

namespace Core.BL
{
	[Serializable]
	public class PayloadErrorReport
	{
		public DateTime Date { get; protected set; }

		public string Url { get; protected set; }

		public string Message { get; protected set; }

		public string Hash { get; protected set; }

		public bool IsSent { get; set; }

		public PayloadErrorReport(string Url, string Message)
		{
			Date = DateTime.Now;
			this.Url = Url;
			this.Message = Message;
			IsSent = false;
			// Hash is computed once, from the values present at construction; later changes to Url
			// or Message made through subclasses do not update it.
			Hash = Getmd5Hash();
		}

		string Getmd5Hash()
		{
			using (MD5 md5Hash = MD5.Create()) {
				// URL and message are concatenated with no separator, so "a"+"bc" and "ab"+"c"
				// produce the same hash.
				return Core.Utils.Utils.GetMd5Hash(md5Hash, Url + Message);
			}
		}

		public override bool Equals(object obj)
		{
			// Only Hash is compared, so reports with the same URL and message are equal even when
			// Date or IsSent differ.
			if (obj != null && obj is PayloadErrorReport && (obj as PayloadErrorReport).Hash == Hash)
				return true;

			return false;
		}

		public override int GetHashCode()
		{
			return Hash.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format(CommonLibrary.Instance.GetMessage(Messages.PAYLOAD_TO_STRING), Date.ToString(), Url, Message);
		}
	}
}
