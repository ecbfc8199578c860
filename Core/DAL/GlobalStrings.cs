namespace Core.DAL
{
	/// <summary>
	/// Messages of the reply checks: {0} is the node described, then the key and types.
	/// </summary>
	public static class GlobalStrings
	{
		public const string ResponseStractureError = "{0}: expected an object, got {1}";
		public const string NoNodeWithName = "{0}: no node named '{1}'";
		public const string InvalidNodeType = "{0}: node '{1}' is {2}, expected {3}";
		public const string NodeValidationError = "{0}: node '{1}' is not valid: {2}";
	}
}
