using System.Collections.Generic;
using Core.BL;

namespace Core.DL
{
	/// <summary>
	/// Result of a completed API call, carrying either a reply with its URL or an error.
	/// </summary>
	public class ApiCallCompletedEventArgs : BaseApiCallCompletedEventArgs
	{
		private string _json;
		private byte[] _compressedJson;
		private List<long> _extrasToParse;

		private APIActionCodes _apiAction;

		public string Json { get { return _json; } set { _json = value; } }
		public byte[] CompressedJson { get { return _compressedJson; } set { _compressedJson = value; } }
		public List<long> ExtrasToParse { get { return _extrasToParse; } set { _extrasToParse = value; } }

		public APIActionCodes ApiAction { get { return _apiAction; } set { _apiAction = value; } }

		/// <summary>
		/// Whether the call was cancelled by its token (BL error 5).
		/// </summary>
		public bool IsCanceled
		{
			get { return Error != null && Error.ErrorType == CallError.ErrorTypes.BL && Error.Code == (long)BLErrorCodes.OperationCancelledByUser; }
		}

		/// <summary>
		/// The HTTP status the call ended with.
		/// </summary>
		public System.Net.HttpStatusCode HttpStatus { get; set; }

		/// <summary>
		/// A call that failed in transport, with the HTTP status it got.
		/// </summary>
		public static ApiCallCompletedEventArgs New(System.Net.HttpStatusCode status)
		{
			return new ApiCallCompletedEventArgs(null, new CallError(CallError.ErrorTypes.Network, (long)NetworkErrorCodes.HttpError, null, status.ToString())) { HttpStatus = status };
		}

		public ApiCallCompletedEventArgs(Dictionary<string, object> reply, string url, APIActionCodes apiAction = APIActionCodes.NoAction) : base(null)
		{
			Reply = reply;
			Url = url;
			ApiAction = apiAction;
		}

		/// <summary>
		/// In the error form Url is left unset, while Reply may still hold data.
		/// </summary>
		public ApiCallCompletedEventArgs(Dictionary<string, object> reply, CallError error, APIActionCodes apiAction = APIActionCodes.NoAction) : base(error)
		{
			Reply = reply;
			ApiAction = apiAction;
		}
	}
}
