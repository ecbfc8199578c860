using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Core.DL;
using static Core.BL.Managers.AuthorizationManager;

namespace Core.DAL
{
	/// <summary>
	/// Authorization manager.
	/// </summary>
	public partial class AuthorizationManager
	{
		#region Private declarations
		/// <summary>
		/// Authorization source.
		/// </summary>
		AuthorizationSource _as;
		#endregion

		#region Constructor
		protected AuthorizationManager()
		{
			// Every static call goes through one shared AuthorizationSource held by the single
			// instance made in the static constructor.
			_as = new AuthorizationSource();
		}
		#endregion
		
		#region Static members
		#region Private static declarations
		/// <summary>
		/// Authorization manager instance.
		/// </summary>
		protected static AuthorizationManager _me;
		#endregion
		#endregion
		
		#region Static constructor
		/// <summary>
		/// Initializes static members of <see cref="Core.DAL.AuthorizationManager"/> class.
		/// </summary>
		static AuthorizationManager()
		{
			// The static constructor creates the shared instance before any static method can
			// reach _me.
			_me = new AuthorizationManager();
		}
		#endregion

		/// <summary>
		/// Resets the paypass task.
		/// </summary>
		/// <returns>The reset result.</returns>
		/// <param name="token">Token.</param>
		/// <param name="authToken">Auth token.</param>
		/// <param name="langIso3">Lang iso3.</param>
		public static async Task<ResetPaypassCompletedEventArgs> ResetPaypassTaskAsync(CancellationToken token, string authToken, string langIso3)
		{
			TaskCompletionSource<ResetPaypassCompletedEventArgs> taskResult = new TaskCompletionSource<ResetPaypassCompletedEventArgs>();
			ApiCallCompletedEventHandler handler = null;
			handler = (r, e) =>
			{
				// The parse step never throws; server and parse failures both come back inside the
				// result through e.Error, so callers check that field and not for exceptions.
				taskResult.TrySetResult(_me.ResetPaypassInstance(e));
			};
			// The source's task is awaited and its result handed to the handler, which completes
			// the task at once. TrySetResult lets a second completion pass without throwing.
			var call = await _me._as.ResetPaypassTask(token, authToken, langIso3);
			handler(_me, call);
			return await taskResult.Task;
		}
		
		/// <summary>
		/// Paypass reset handler.
		/// </summary>
		/// <returns>The reset instance.</returns>
		/// <param name="e">The e parameter.</param>
		private ResetPaypassCompletedEventArgs ResetPaypassInstance(ApiCallCompletedEventArgs e)
		{
			// These defaults are what the caller gets when the call itself failed, since no
			// parsing is done in that case.
			PaypassStatus myValue = default(PaypassStatus);
			string errorMessage = string.Empty;
			
			try
			{
				if (e.Error == null)
				{
					// CheckAttribute runs before each read so that a missing or wrongly typed
					// field goes to the catch block below as a parse error.
					BaseParser.CheckAttribute(e.Reply, LibraryStrings.Json_activity, typeof(long), this.GetType().Name);
					// A value that does not name a PaypassStatus member leaves myValue at its
					// default and raises nothing, so an unknown activity code reads as the default
					// status.
					Enum.TryParse<PaypassStatus>(Convert.ToString(e.Reply[LibraryStrings.Json_activity]), out myValue);
					
					BaseParser.CheckAttribute(e.Reply, LibraryStrings.Json_key, typeof(string), this.GetType().Name);
					errorMessage = Convert.ToString(e.Reply[LibraryStrings.Json_key]);
				}
			}
			catch (Exception ex)
			{
				Logging.Error(ex.Message);
				// A failed parse replaces any error on the call with a Parse error, code 2, and
				// the result still carries whatever fields were read before the failure.
				e.Error = new CallError(CallError.ErrorTypes.Parse, 2L, e.Url, ex.Message);
			}
			return new ResetPaypassCompletedEventArgs(myValue, errorMessage, e.Error);
		}
		
		/// <summary>
		/// Gets paypass procedure task.
		/// </summary>
		/// <returns>The status.</returns>
		/// <param name="token">Token.</param>
		/// <param name="authToken">Auth token.</param>
		/// <param name="langIso3">Lang iso3.</param>
		public static async Task<GetPaypassCompletedEventArgs> GetPaypassTaskAsync(CancellationToken token, string authToken, string langIso3)
		{
			TaskCompletionSource<GetPaypassCompletedEventArgs> taskResult = new TaskCompletionSource<GetPaypassCompletedEventArgs>();
			ApiCallCompletedEventHandler handler = null;
			handler = (r, e) =>
			{
				taskResult.TrySetResult(_me.GetPaypassInstance(e));
			};
			var call = await _me._as.GetPaypassTask(token, authToken, langIso3);
			handler(_me, call);
			return await taskResult.Task;
		}
		
		/// <summary>
		/// Paypass get handler.
		/// </summary>
		/// <returns>The get instance.</returns>
		/// <param name="e">The e parameter.</param>
		private GetPaypassCompletedEventArgs GetPaypassInstance(ApiCallCompletedEventArgs e)
		{
			PaypassStatus myValue = default(PaypassStatus);
			string errorMessage = string.Empty;
			
			try
			{
				if (e.Error == null)
				{
					BaseParser.CheckAttribute(e.Reply, LibraryStrings.Json_activity, typeof(long), this.GetType().Name);
					Enum.TryParse<PaypassStatus>(Convert.ToString(e.Reply[LibraryStrings.Json_activity]), out myValue);
					
					BaseParser.CheckAttribute(e.Reply, LibraryStrings.Json_key, typeof(string), this.GetType().Name);
					errorMessage = Convert.ToString(e.Reply[LibraryStrings.Json_key]);
				}
			}
			catch (Exception ex)
			{
				Logging.Error(ex.Message);
				e.Error = new CallError(CallError.ErrorTypes.Parse, 2L, e.Url, ex.Message);
			}
			return new GetPaypassCompletedEventArgs(myValue, errorMessage, e.Error);
		}
		
		/// <summary>
		/// Checks the paypass status task.
		/// </summary>
		/// <returns>The paypass status task.</returns>
		/// <param name="token">Token.</param>
		/// <param name="authToken">Auth token.</param>
		/// <param name="langIso3">Lang iso3.</param>
		public static async Task<CheckPaypassStatusCompletedEventArgs> CheckPaypassStatusTaskAsync(CancellationToken token, string authToken, string langIso3)
		{
			TaskCompletionSource<CheckPaypassStatusCompletedEventArgs> taskResult = new TaskCompletionSource<CheckPaypassStatusCompletedEventArgs>();
			ApiCallCompletedEventHandler handler = null;
			handler = (r, e) =>
			{
				taskResult.TrySetResult(_me.CheckPaypassStatusInstance(e));
			};
			var call = await _me._as.CheckPaypassStatusTask(token, authToken, langIso3);
			handler(_me, call);
			return await taskResult.Task;
		}
		
		/// <summary>
		/// Checks the paypass status instance.
		/// </summary>
		/// <returns>The paypass status instance.</returns>
		/// <param name="e">The e parameter.</param>
		private CheckPaypassStatusCompletedEventArgs CheckPaypassStatusInstance(ApiCallCompletedEventArgs e)
		{
			string dateFormat = LibraryStrings.TimeToStringFormat_ddMMyyyyHHmmss;
			CultureInfo cInvar = CultureInfo.InvariantCulture;
			
			PaypassStatus myValue = default(PaypassStatus);
			// DateTime.MinValue is returned as the timestamp whenever the call failed or the date
			// could not be read.
			DateTime timeStamp = DateTime.MinValue;
			
			try
			{
				if (e.Error == null)
				{
					BaseParser.CheckAttribute(e.Reply, LibraryStrings.Json_activity, typeof(long), this.GetType().Name);
					Enum.TryParse<PaypassStatus>(Convert.ToString(e.Reply[LibraryStrings.Json_activity]), out myValue);
					
					BaseParser.CheckAttribute(e.Reply, LibraryStrings.Json_date, typeof(string), this.GetType().Name);
					// ParseExact with the invariant culture makes the date read the same whatever
					// the device locale is; text in any other layout throws and becomes a parse
					// error.
					timeStamp = DateTime.ParseExact(Convert.ToString(e.Reply[LibraryStrings.Json_date]), dateFormat, cInvar);
				}
			}
			catch (Exception ex)
			{
				Logging.Error(ex.Message);
				e.Error = new CallError(CallError.ErrorTypes.Parse, 2L, e.Url, ex.Message);
			}
			return new CheckPaypassStatusCompletedEventArgs(myValue, timeStamp, e.Error);
		}
		
		/// <summary>
		/// Gets optional additional menu content handler.
		/// </summary>
		/// <returns>The additional menu content instance.</returns>
		/// <param name="e">The e parameter.</param>
		private GetAdditionalMenuContentCompletedEventArgs AdditionalMenuContentInstance(ApiCallCompletedEventArgs e)
		{
			//  initialize new list of the additional menu items
			List<GetAdditionalMenuContentCompletedEventArgs.AdditionalMenuItem> mylist = new List<GetAdditionalMenuContentCompletedEventArgs.AdditionalMenuItem>();
			
			try
			{
				if (e.Error == null)
				{
					int i = 0;
					// i counts every reply entry, skipped ones too, so the label "element-2"
					// always names the third entry in the reply and not the third item kept.
					foreach (KeyValuePair<string, object> keyValuePair in e.Reply)
					{
						string dynamicAttribute = string.Format("element-{0}", i);
						i++;
						try
						{
							BaseParser.CheckAttribute(keyValuePair.Value, "name", typeof(string), dynamicAttribute);
							BaseParser.CheckAttribute(keyValuePair.Value, "order", typeof(long), dynamicAttribute);
						}
						catch (Exception)
						{
							// An entry without a string "name" or a long "order" is dropped on its
							// own; the rest of the menu still loads and no error is set.
							continue;
						}
						GetAdditionalMenuContentCompletedEventArgs.AdditionalMenuItem myInstance = new GetAdditionalMenuContentCompletedEventArgs.AdditionalMenuItem();
						myInstance.Key = keyValuePair.Key;
						myInstance.Name = Convert.ToString((keyValuePair.Value as Dictionary<string, object>)["name"]);
						// The direct cast needs the JSON number to be stored as a long; the check
						// above tests for that type, and an empty reply gives an empty list.
						myInstance.Order = (long)(keyValuePair.Value as Dictionary<string, object>)["order"];
						// Items are kept in reply order; the Order value is copied as it is and
						// nothing here sorts by it.
						mylist.Add(myInstance);
					}
				}
			}
			catch (Exception ex)
			{
				Logging.Error(ex.Message);
				e.Error = new CallError(CallError.ErrorTypes.Parse, 2L, e.Url, ex.Message);
			}
			return new GetAdditionalMenuContentCompletedEventArgs(mylist, e.Error);
		}

		/// <summary>
		/// Gets the additional menu content task.
		/// </summary>
		/// <returns>List of the additional menu items.</returns>
		/// <param name="token">Cancellation token.</param>
		/// <param name="langIso3">Language iso3.</param>
		public static async Task<GetAdditionalMenuContentCompletedEventArgs> GetAdditionalMenuContentTaskAsync(CancellationToken token, string langIso3)
		{
			TaskCompletionSource<GetAdditionalMenuContentCompletedEventArgs> taskResult = new TaskCompletionSource<GetAdditionalMenuContentCompletedEventArgs>();
			ApiCallCompletedEventHandler handler = null;
			handler = (r, e) =>
			{
				taskResult.TrySetResult(_me.AdditionalMenuContentInstance(e));
			};
			var call = await _me._as.GetAdditionalMenuContentTask(token, langIso3);
			handler(_me, call);
			return await taskResult.Task;
		}
		
		/// <summary>
		/// Gets optional additional menu page handler.
		/// </summary>
		/// <returns>The additional menu page instance.</returns>
		/// <param name="e">The e parameter.</param>
		private GetAdditionalMenuPageCompletedEventArgs AdditionalMenuPageInstance(ApiCallCompletedEventArgs e)
		{
			// Both values start as null here, not empty strings as in the paypass parsers, so
			// callers must allow null.
			string myValue = null;
			string errorMessage = null;
			
			try
			{
				if (e.Error == null)
				{
					BaseParser.CheckAttribute(e.Reply, LibraryStrings.Json_id, typeof(string), this.GetType().Name);
					myValue = Convert.ToString(e.Reply[LibraryStrings.Json_id]);
					
					// The description is optional, so when it is absent errorMessage stays null
					// while the page id is still returned.
					if (BaseParser.HasOptionalAttribute(e.Reply, LibraryStrings.Json_description, typeof(string), this.GetType().Name))
					{
						errorMessage = Convert.ToString(e.Reply[LibraryStrings.Json_description]);
					}
				}
			}
			catch (Exception ex)
			{
				Logging.Error(ex.Message);
				e.Error = new CallError(CallError.ErrorTypes.Parse, 2L, e.Url, ex.Message);
			}
			return new GetAdditionalMenuPageCompletedEventArgs(myValue, errorMessage, e.Error);
		}
		
		/// <summary>
		/// Gets the additional menu page task.
		/// </summary>
		/// <returns>The additional menu page task.</returns>
		/// <param name="param">Details of menu request.</param>
		/// <param name="token">Token.</param>
		/// <param name="langIso3">Lang iso3.</param>
		public static async Task<GetAdditionalMenuPageCompletedEventArgs> GetAdditionaMenuPageTaskAsync(CancellationToken token, string param, string langIso3)
		{
			TaskCompletionSource<GetAdditionalMenuPageCompletedEventArgs> taskResult = new TaskCompletionSource<GetAdditionalMenuPageCompletedEventArgs>();
			ApiCallCompletedEventHandler handler = null;
			handler = (r, e) =>
			{
				taskResult.TrySetResult(_me.AdditionalMenuPageInstance(e));
			};
			var call = await _me._as.GetAdditionaMenuPageTask(token, param, langIso3);
			handler(_me, call);
			return await taskResult.Task;
		}
	}
}
