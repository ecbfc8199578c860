namespace Core.DAL
{
	/// <summary>
	/// The log of caught call failures that AuthorizationManager writes to; it hands each message on
	/// to Logging.
	/// </summary>
	public class CustDataManager
	{
		private static readonly CustDataManager _me = new CustDataManager();

		protected CustDataManager()
		{
		}

		public static CustDataManager GetInstance()
		{
			return _me;
		}

		/// <summary>
		/// Writes "source: message", as an error when isError is set, otherwise as information.
		/// </summary>
		public void LogMessage(string source, string message, bool isError)
		{
			if (isError)
				Logging.Error("{0}: {1}", source, message);
			else
				Logging.Log("{0}: {1}", source, message);
		}
	}
}
