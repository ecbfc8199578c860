/*
 * SportType adds event counts, the closest event time and championships keyed by id. Its sort
 * methods build new dictionaries in sorted order and give each item its 0-based position in
 * LocalOrder. Equality is by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL
{
	[Serializable]
	public partial class SportType : SportEntity, ICloneable
	{
		public long EventsCount { get; set; }
		public Dictionary<string, long> EventsCountByPeriod { get; set; }
		public DateTime? ClosestEvent;

		public Dictionary<long, Championship> Championships { get; set; }

		/// <summary>
		/// Example: Tennis with Order 2 and Hockey and Football with Order 1 give Football 0,
		/// Hockey 1 and Tennis 2. The caller's dictionary is not replaced, but its items get the
		/// new LocalOrder values.
		/// </summary>
		public static Dictionary<long, SportType> SortSports(Dictionary<long, SportType> Sports)
		{
			Dictionary<long, SportType> tmp = Sports.Values.OrderBy(x => x.Order)
													.ThenBy(x => x.Name)
													.ToDictionary(x => x.Id);
			long localOrder = 0;
			foreach (SportType item in tmp.Values)
			{
				item.LocalOrder = localOrder;
				localOrder++;
			}

			return tmp;
		}

		public void SortChampionships()
		{
			// With fewer than two championships, the dictionary and every LocalOrder value stay as
			// they are.
			if (Championships == null || Championships.Count < 2)
				return;

			var tmp = Championships.Values.OrderBy(x => x.Order)
							 .OrderBy(x => x.Popularity)
							 .ThenBy(x => x.Name)
							 .ToDictionary(x => x.Id);
			Championships = tmp;
			long localOrder = 0;
			foreach (Championship item in Championships.Values)
			{
				item.LocalOrder = localOrder;
				localOrder++;
			}
		}

		/// <summary>
		/// The new dictionary keeps the clone's period counts apart from the original, and building
		/// it needs EventsCountByPeriod to be non-null. Championships, ClosestEvent, Parent and
		/// IsDeleted are not set here.
		/// </summary>
		public object Clone()
		{
			return new SportType(this.Id, this.Name)
			{
				Order = this.Order,
				Popularity = this.Popularity,
				EventsCount = this.EventsCount,
				EventsCountByPeriod = new Dictionary<string, long>(this.EventsCountByPeriod)
			};
		}

		public override bool Equals(object obj)
		{
			return (obj is SportType) && (obj as SportType).Id == this.Id;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
