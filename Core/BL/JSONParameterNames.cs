namespace Core.BL
{
	/// <summary>
	/// Property names raised by the toto items' change notifications, and the statistics link
	/// template of a toto event (championship id, first team id, second team id, match id).
	/// </summary>
	public static class JSONParameterNames
	{
		public const string TotoTypeId_JSON = "TotoTypeId";
		public const string TypeId_JSON = "TypeId";
		public const string IdSport_JSON = "IdSport";
		public const string SportName_JSON = "SportName";
		public const string MinBet_JSON = "MinBet";
		public const string BetSum_JSON = "BetSum";
		public const string SelectedVariantsCount_JSON = "SelectedVariantsCount";
		public const string BaseMinBet_JSON = "BaseMinBet";
		public const string IsFirstChecked_JSON = "IsFirstChecked";
		public const string IsSecondChecked_JSON = "IsSecondChecked";
		public const string IsDrawChecked_JSON = "IsDrawChecked";
		public const string TotoStatLink_JSON = "{0}/{1}/{2}/{3}";
	}
}
