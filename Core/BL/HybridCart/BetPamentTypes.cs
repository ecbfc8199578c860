namespace Core.BL.HybridCart
{
	/// <summary>
	/// What a payment line in the cart stands for.
	/// </summary>
	public enum BetPamentTypes
	{
		/// <summary>
		/// Ставка
		/// </summary>
		Bet,
		/// <summary>
		/// Выигрыш
		/// </summary>
		Won,
		/// <summary>
		/// Бонус
		/// </summary>
		Bonus
	}
}
