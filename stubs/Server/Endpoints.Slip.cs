// Part of the backend stand-in: what the bet slip's screens need beyond the cart's routes (the names
// of a slip's selections, from the line, and of placed bets).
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

		/// <summary>
		/// The name the bets lists give a placed bet: its own, or its type's (Express, System).
		/// </summary>
		private static string BetName(JToken bet)
		{
			return (string)bet["name"] ?? ((Core.BL.CommonBet.BetTypes)(long)bet["type"]).ToString();
		}
	}
}
