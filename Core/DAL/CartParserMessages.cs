namespace Core.DAL
{
	/// <summary>
	/// Context texts that DAL CartManager hands to BaseParser checks; they name the part of the
	/// reply that failed.
	/// </summary>
	public static class CartParserMessages
	{
		public const string TYPE_ERROR_MESSAGE = "cart reply";
		public const string TYPE_ERROR_MESSAGE_CONTENT = "cart reply item";
	}
}
