// Part of the backend stand-in: what the bet slip's screens need beyond the cart's routes (the names
// of a slip's selections, from the line).
using System.Linq;
using Core.BL.HybridCart;
using Newtonsoft.Json.Linq;

namespace Server
{
	public sealed partial class BackendServer
	{
		/// <summary>
		/// Names a slip item after its event, championship and outcome in the line.
		/// </summary>
		private void NameItem(HybridCartItem item)
		{
			foreach (var found in Events().Where(e => (long)e.Event["id"] == item.EventId))
			{
				item.EventName = found.Event["team1"] + " - " + found.Event["team2"];
				item.ChampName = (string)found.Championship["name"];
				var outcome = found.Event["groups"].Concat(found.Event["extras"] ?? new JArray())
					.SelectMany(g => ((JObject)g["outcomes"]).Properties())
					.FirstOrDefault(o => (long)o.Value["id"] == item.PosId);
				item.Symbol = outcome?.Name;
			}
		}
	}
}
