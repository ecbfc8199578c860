namespace Core.BL.HybridCart
{
	/// <summary>
	/// Возможные статусы приема ставок на событие от мимерки
	/// </summary>
	public enum EventBettingStatus
	{
		/// <summary>
		/// Ok means bets are taken; Suspended and Ended mean bets are refused.
		/// </summary>
		Ok,
		Suspended,
		Ended
	}
}
