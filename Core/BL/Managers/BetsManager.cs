using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;

using Core.DAL;
using System.Linq;

namespace Core.BL.Managers
{
	public static partial class BetsManager
	{
		#region public static EventHandlings

		/// <summary>
		/// Starts with an empty handler so raising it needs no subscribers.
		/// </summary>
		public static event Core.DAL.BetsManager.WebSocketMessageReceivedEventHandler WebSocketMessageReceivedEvent = delegate { };

		#endregion

		/// <summary>
		/// Seconds the local clock runs ahead of the server's; live clocks subtract it from the local time.
		/// </summary>
		public static double TimeShift { get; set; }

		#region private static EventHandlings

		/// <summary>
		/// Subscribes once, on first use of this class, so messages from the data-layer manager are
		/// passed on to this class's own subscribers. The subscription is never removed.
		/// </summary>
		static BetsManager()
		{
			Core.DAL.BetsManager.WebSocketMessageReceivedEvent += RaiseWebSocketMessageReceivedEvent;
		}

		#endregion

		/// <summary>
		/// Builds the readable description of an outcome from its own name, the nearest preceding
		/// value coefficient in its group and up to two ancestor names, ordered from the outermost
		/// down. Blank names are skipped.
		/// </summary>
		public static List<string> GetSymbolicRepresentation(BetCoefficient coefficient)
		{
			List<BetCoefficient> parentCoefficients = null;
			List<string> symbolicRepresentation = new List<string>();

			if (!String.IsNullOrWhiteSpace(coefficient.Name))
				symbolicRepresentation.Add(coefficient.Name);

			BetsGroup bg = coefficient.Parent;
			if (bg != null)
			{
				parentCoefficients = coefficient.Parent.Coefficients.Values.ToList();
				// Drops the chosen coefficient and every one after it in the group's order,
				// keeping only its predecessors. IndexOf is computed twice on the same list, so it
				// must find the coefficient: a -1 there makes RemoveRange throw. The list is a
				// copy, so the group itself stays untouched.
				parentCoefficients.RemoveRange(parentCoefficients.IndexOf(coefficient), parentCoefficients.Count - parentCoefficients.IndexOf(coefficient));
				// Reversed so the nearest preceding coefficient comes first; with [A, B, C,
				// chosen], FirstOrDefault then checks C before B and A.
				parentCoefficients.Reverse();

				// The value coefficient is the closest earlier non-Normal entry in the group. If
				// none precedes the chosen one, only names are added.
				BetCoefficient valueCoefficient = parentCoefficients.Where(c => c.CoefficientType != BetCoefficient.ValueType.Common).FirstOrDefault();
				if (valueCoefficient != null)
				{
					BetCoefficient.ValueType valueType = valueCoefficient.CoefficientType;
					if (valueType == BetCoefficient.ValueType.Fora)
					{
						// For a handicap the outcome's own name is replaced by the formatted
						// handicap entry. If the name was blank nothing was added at line 39, so
						// there is nothing to remove.
						if (symbolicRepresentation.Count > 0)
							symbolicRepresentation.RemoveAt(0);
						if (valueCoefficient.Value > 0)
							symbolicRepresentation.Add(String.Format("", valueCoefficient.Name, valueCoefficient.Value.ToString()));
						else
							symbolicRepresentation.Add(String.Format("", valueCoefficient.Name, valueCoefficient.Value.ToString()));
					}
					else if (valueType == BetCoefficient.ValueType.Total)
						symbolicRepresentation.Add(valueCoefficient.Name + "" + valueCoefficient.Value.ToString());
					else
						symbolicRepresentation.Add(valueCoefficient.Name);
				}

				// Climbs at most two levels above the group, adding each ancestor name that is not
				// blank.
				if (coefficient.Parent.Parent != null)
				{
					if (!String.IsNullOrWhiteSpace(coefficient.Parent.Parent.Name))
						symbolicRepresentation.Add(coefficient.Parent.Parent.Name);
					if (coefficient.Parent.Parent.Parent != null && !String.IsNullOrWhiteSpace(coefficient.Parent.Parent.Parent.Name))
						symbolicRepresentation.Add(coefficient.Parent.Parent.Parent.Name);
				}
			}
			// Parts were collected from the most specific to the most general; reversing puts the
			// outermost ancestor first. With a group parent "Match", its parent "Football",
			// outcome "1" and no value entry, the result is ["Football", "Match", "1"].
			symbolicRepresentation.Reverse();
			return symbolicRepresentation;
		}

		/// <summary>
		/// Runs on whatever thread the data layer raises its event on; subscribers must marshal to
		/// the UI thread themselves.
		/// </summary>
		static void RaiseWebSocketMessageReceivedEvent(WebSocketMessageReceivedEventArgs e)
		{
			// Because of the empty default delegate this is non-null unless every handler, the
			// default one included, has been removed.
			if (WebSocketMessageReceivedEvent != null)
				WebSocketMessageReceivedEvent(e);
		}

		#region Public Methods

		/// <summary>
		/// Gets the offline sports task.
		/// </summary>
		/// <returns>The offline sports task.</returns>
		/// <param name="token">Token.</param>
		/// <param name="LangIso3">Lang iso3.</param>
		public static async Task<GetSportsCompletedEventArgs> GetOfflineSportsTaskAsync(CancellationToken token, string LangIso3)
		{
			// Runs the blocking data-layer call on a pool thread. If the token is already
			// cancelled, the task is cancelled before the call starts and the await throws
			// OperationCanceledException. Once running, cancellation depends only on the callee
			// observing the token. The other methods below follow the same pattern.
			var t = Task.Run(() =>
			{
				return Core.DAL.BetsManager.GetOfflineSportsTaskAsync(token, LangIso3);
			}, token);

			return await t;
		}

		/// <summary>
		/// Gets the offline championships task async.
		/// </summary>
		/// <returns>The offline championships task async.</returns>
		/// <param name="token">Token.</param>
		/// <param name="sportIds">Sport identifiers.</param>
		/// <param name="LangIso3">Lang iso3.</param>
		public static async Task<GetSportsCompletedEventArgs> GetOfflineChampionshipsTaskAsync(CancellationToken token, long[] sportIds, string LangIso3)
		{
			var t = Task.Run(() =>
			{
				return Core.DAL.BetsManager.GetOfflineChampionshipsTaskAsync(token, sportIds, LangIso3);
			}, token);
			return await t;
		}

		/// <summary>
		/// Gets the offline events by champ task async.
		/// </summary>
		/// <returns>The offline events by champ task async.</returns>
		/// <param name="token">Token.</param>
		/// <param name="championshipsIds">Championships identifiers.</param>
		/// <param name="withExtras">If set to <c>true</c> with extras.</param>
		/// <param name="LangIso3">Lang iso3.</param>
		public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsByChampTaskAsync(CancellationToken token, long[] championshipsIds, bool withExtras, string LangIso3)
		{
			var t = Task.Run(() =>
			{
				return Core.DAL.BetsManager.GetOfflineEventsByChampTaskAsync(token, championshipsIds, withExtras, LangIso3);
			}, token);
			return await t;
		}

		/// <summary>
		/// Gets the offline events by sport task async.
		/// </summary>
		/// <returns>The offline events by sport task async.</returns>
		/// <param name="token">Token.</param>
		/// <param name="sportIds">Sport identifiers.</param>
		/// <param name="withExtras">If set to <c>true</c> with extras.</param>
		/// <param name="LangIso3">Lang iso3.</param>
		public static async Task<GetSportsCompletedEventArgs> GetOfflineEventsBySportTaskAsync(CancellationToken token, long[] sportIds, bool withExtras, string LangIso3)
		{
			var t = Task.Run(() =>
			{
				return Core.DAL.BetsManager.GetOfflineEventsBySportTaskAsync(token, sportIds, withExtras, LangIso3);
			}, token);
			return await t;
		}

		#endregion
	}
}
