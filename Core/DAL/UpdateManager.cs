/*
 * Requests update information for an app type and hash, and parses the reply into version details.
 * The reply carries an encrypted "message" string. That string is decrypted with the shared config
 * cipher and parsed as JSON, and the result replaces the reply dictionary before any version field
 * is read. One instance, created in the static constructor, holds the source that UpdateTask uses.
 * Exceptions while parsing are logged and recorded on the call args as a Parse error, and the
 * method then returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.DL;

namespace Core.DAL
{
	public class UpdateManager
	{
		protected static UpdateManager _me;
		UpdateSource source;

		static UpdateManager() {
			_me = new UpdateManager();
		}

		protected UpdateManager() 
		{
			this.source = new UpdateSource();
		}

		internal static async Task<Core.BL.Managers.UpdateManager.GetUpdateInfoCompletedEventArgs> UpdateTask(CancellationToken cancellationToken, UpdateSource.AppType appType, string hash) 
		{
			var c = await _me.source.GetUpdateInfo(cancellationToken, appType, hash);
			return _me.GetUpdateInfoParser(c);
		}

		private Core.BL.Managers.UpdateManager.GetUpdateInfoCompletedEventArgs GetUpdateInfoParser(Core.DL.ApiCallCompletedEventArgs myobject)
		{
			// A null input yields null, the same result as a parse failure, so callers must check
			// for null.
			if (myobject == null)
				return null;
			// The args start out carrying the call's error, and when that error is set they are
			// returned with no fields filled.
			var e = new Core.BL.Managers.UpdateManager.GetUpdateInfoCompletedEventArgs(myobject.Error);
			if (myobject.Error == null)
			{
				const string METHOD_NAME = "UpdateSourceParser::GetUpdateInfoParser";
				try
				{
					BaseParser.CheckAttribute(myobject.Reply, "message", typeof (string), METHOD_NAME);
					string message;
					message = BaseSource.configCihper.Decrypt(myobject.Reply["message"].ToString());
					// The original reply is overwritten on the caller's args object, so the checks
					// below and any later reader see the decrypted fields.
					myobject.Reply = fastJSON.JSON.Parse(message) as Dictionary<string, object>;

					// Both version strings are checked with CheckAttribute, unlike the optional
					// fields below.
					BaseParser.CheckAttribute(myobject.Reply, "actual_version", typeof (string), METHOD_NAME);
					e.Actual = myobject.Reply["actual_version"].ToString();

					BaseParser.CheckAttribute(myobject.Reply, "minimal_version", typeof (string), METHOD_NAME);
					e.Minimal = myobject.Reply["minimal_version"].ToString();

					if(BaseParser.HasOptionalAttribute(myobject.Reply, "last_version_public", typeof (string),METHOD_NAME)) {
						e.Hash = myobject.Reply["last_version_public"].ToString();
					}
					// When both keys are present, "hash" wins because it is assigned after
					// "last_version_public".
					if(BaseParser.HasOptionalAttribute(myobject.Reply, "hash", typeof (string), METHOD_NAME)) {
						e.Hash = myobject.Reply["hash"].ToString();
					}

					if(BaseParser.HasOptionalAttribute(myobject.Reply, "hashes", typeof (List<object>), METHOD_NAME)) {
						// Each list element is turned into a string with ToString, so a numeric
						// entry becomes its text form.
						e.Hashes = (myobject.Reply["hashes"] as List<object>).Select<object, string>(p => p.ToString()).ToList<string>();
					}

					if(BaseParser.HasOptionalAttribute(myobject.Reply, "urls", typeof (List<object>), METHOD_NAME)) {
						e.Urls = (myobject.Reply["urls"] as List<object>).Select<object, string>(p => p.ToString()).ToList<string>();
					}
				}
				catch (Exception exception)
				{
					var exception1 = exception;
					Logging.Error(exception1.Message);
					// The error is replaced by a Parse error with code 2, the request URL and the
					// message, and e is set to null so no partly filled result is returned.
					myobject.Error = new CallError(CallError.ErrorTypes.Parse, 2L, myobject.Url, exception1.Message, null, null);
					e = null;
				}
			}
			return e;
		}
	}
}
