using System.Collections.Generic;
using Core.BL.Lines.Lines;

namespace Core.BL.Lines.LinesManager
{
	/// <summary>
	/// The lines known for events, one instance per line type, kept apart for the live line and
	/// the pre-match line and looked up by event id.
	/// </summary>
	public class LineManager<T> where T : Line
	{
		static readonly LineManager<T> instance = new LineManager<T>();

		readonly Dictionary<long, T> inPlayLines = new Dictionary<long, T>();
		readonly Dictionary<long, T> betLines = new Dictionary<long, T>();

		public static LineManager<T> GetInstance()
		{
			return instance;
		}

		public bool TryGetInPlayLine(long eventId, out T line)
		{
			return inPlayLines.TryGetValue(eventId, out line);
		}

		public bool TryGetBetLine(long eventId, out T line)
		{
			return betLines.TryGetValue(eventId, out line);
		}
	}
}
