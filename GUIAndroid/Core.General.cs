namespace Core.General
{
	/// <summary>
	/// Commands the bet slip screens take from their receivers.
	/// </summary>
	public static class ReceiverCommand
	{
		public const string RateChanged = "Core.General.RateChanged";
	}

	/// <summary>
	/// Messages the bet slip screens take from their receivers.
	/// </summary>
	public static class MessageReceiver
	{
		public const string BET_COUNT_OVERBET = "Core.General.BetCountOverbet";
	}
}
