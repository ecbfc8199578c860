namespace Core.BL.Lines
{
	/// <summary>
	/// Where an event's coefficients are shown: the live line, the top live events, the event's own
	/// bets, the live bets list or the slider.
	/// </summary>
	public enum InteriorType
	{
		InPlay,
		TopLive,
		EventBets,
		LiveBets,
		SliderBets
	}
}

namespace Core.BL.Lines.Lines
{
	/// <summary>
	/// A node of a line tree: sport and region at the top, events at the leaves.
	/// </summary>
	public class Line
	{
		public Line Parent { get; set; }
		public long SportTypeId { get; set; }
		public long RegionId { get; set; }
	}

	/// <summary>
	/// The leaf of a line tree that stands for one event; LinkId is the event's id.
	/// </summary>
	public class SportEventLine : Line
	{
		public long LinkId { get; set; }
	}
}
