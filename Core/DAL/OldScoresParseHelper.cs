/*
 * Key names and message templates for reading a scores reply. The reply holds an array of sports,
 * each with championships, each with events that may carry an extra-scores array, plus a
 * removed-items array and a modify date. The description templates take positional arguments, so a
 * nested description is built by formatting the outer one into {0}. Where calendar and live
 * variants both exist, they hold the same key text.
 */
namespace Core.DAL
{
	/// <summary>
	/// JSON keys and error texts of the scores replies (calendar of a date and live scores):
	/// sports, their championships, their events with extra scores, removed items and the
	/// modify date.
	/// </summary>
	public static class OldScoresParseHelper
	{
		/// <summary>
		/// Item-type name for the scores reply.
		/// </summary>
		public const string DictionaryItemType = "scores";

		public const string BackendSportsArray = "Sports";
		/// <summary>
		/// A worked chain: "sport {0}" with 42 gives "sport 42", and that text fills {0} of the
		/// championship template with 7 as {1}, giving "sport 42 championship 7".
		/// </summary>
		public const string BackendOneSportDescription = "sport {0}";
		public const string BackendSportIdAttribute = "Id";
		public const string BackendSportNameAttribute = "Name";
		public const string BackendSportOrderAttribute = "Order";

		public const string BackendChampionshipsArray = "Championships";
		public const string BackendOneChampionshipDescription = "{0} championship {1}";
		/// <summary>
		/// The live variant has no outer {0}, so "championship 7" is its whole description.
		/// </summary>
		public const string BackendLiveChampionshipDescription = "championship {0}";
		public const string BackendChampionshipIdAttribute = "Id";
		public const string BackendChampionshipNameAttribute = "Name";
		public const string BackendChampionshipPopularityAttribute = "Popularity";

		public const string BackendSportEvents = "Events";
		/// <summary>
		/// {0} takes the championship description and {1} the event, giving e.g. "sport 42
		/// championship 7 event 9".
		/// </summary>
		public const string BackendSportEventDescription = "{0} event {1}";
		public const string BackendSportEventIdAttribute = "Id";
		public const string BackendSportEventT1Attribute = "T1";
		public const string BackendSportEventT2Attribute = "T2";
		public const string BackendSportEventScoreAttribute = "Score";
		public const string BackendSportEventAdditionalScoreAttribute = "AdditionalScore";
		public const string BackendSportEventCommentAttribute = "Comment";
		public const string BackendLiveSportEventCommentAttribute = "Comment";
		public const string BackendSportEventIntermediateScoresAttribute = "IntermediateScores";
		public const string BackendLiveSportEventIntermediateScoresAttribute = "IntermediateScores";
		public const string BackendSportEventBeginTimeAttribute = "BeginTime";
		public const string BackendLiveSportEventBeginTimeAttribute = "BeginTime";
		/// <summary>
		/// {0} is the event description and {1} the begin-time text that could not be read, e.g.
		/// "sport 42 championship 7 event 9: wrong begin time (abc)".
		/// </summary>
		public const string BackendSportEventBeginTimeError = "{0}: wrong begin time ({1})";
		public const string BackendLiveSportEventBeginTimeError = "{0}: wrong begin time ({1})";
		public const string BackendSportEventNumSortAttribute = "NumSort";
		public const string BackendSportEventStatLinkAttribute = "StatLink";
		public const string BackendSportEventStatusAttribute = "Status";

		public const string BackendSportEventExtraScoresArray = "ExtraScores";
		/// <summary>
		/// {0} is the owning event's description, e.g. "… event 9 extra scores".
		/// </summary>
		public const string BackendExtraScoresDescription = "{0} extra scores";
		public const string BackendExtraScoreIdAttribute = "Id";
		public const string BackendExtraScoreGroupAttribute = "Group";
		public const string BackendExtraScoreNameAttribute = "Name";
		public const string BackendExtraScoreValueAttribute = "Value";

		public const string BackendRemovedItemsArray = "Removed";
		/// <summary>
		/// Calendar and live replies both use "md" for the modify date.
		/// </summary>
		public const string BackendModifyDateAttribute = "md";
		public const string BackendLiveModifyDateAttribute = "md";
	}
}
