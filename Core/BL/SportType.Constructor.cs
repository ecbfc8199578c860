using System.Collections.Generic;

namespace Core.BL
{
	public partial class SportType
	{
		/// <summary>
		/// A sport with empty championships and period counts, as the parsers, the merge and
		/// Clone build it.
		/// </summary>
		public SportType(long sportIdd, string sportName)
			: base(sportIdd)
		{
			Name = sportName;
			Championships = new Dictionary<long, Championship>();
			EventsCountByPeriod = new Dictionary<string, long>();
		}
	}
}
