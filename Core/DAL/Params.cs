namespace Core.DAL
{
	/// <summary>
	/// JSON keys of the sport list (line and live): the list, and per sport its id, name, events
	/// count, closest event, events count by period and order.
	/// </summary>
	public static class Params
	{
		public const string S = "S";
		public const string I = "I";
		public const string N = "N";
		public const string EC = "EC";
		public const string CE = "CE";
		public const string ECP = "ECP";
		public const string A = "A";
	}
}
