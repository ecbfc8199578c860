/*
 * Merges incoming coefficient groups, keyed by event id, into the events of the new or modified
 * sport types, or parks them in UnknownCoeffsBufferDictionary when no such event is present.
 * FillMainCoefs and FillExtraCoefs each index events by id and merge matches into MainCoefficients
 * or ExtraCoefficients through MargeGroupContainer. Unmatched entries are pruned by
 * FormatMainCoeffsGroupContainerValues and then buffered by AddUnknCoeffs. If either fill throws,
 * it calls ResetSocketState and OnGetChangesNeeded and sets HttpModifyDate to 0.
 */
namespace Core.BL
{
	#region

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Core.BL.Managers;

	#endregion

	[Serializable]
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
		private void FillMainCoefs(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> newCoeffsDictionary)
		{
			try
			{
				// ToDictionary throws if two championships hold the same event id, which sends
				// control to the catch below.
				var newModifEvents = NewOrModifiedItems.Values
				                                       .SelectMany(x => x.Championships.Values)
				                                       .SelectMany(x => x.Events.Values)
				                                       .ToDictionary(x => x.Id);

				foreach (var item in newCoeffsDictionary)
				{
					//if container doesn't exist for current newCoeff, then container is created then filled
					if (newModifEvents.ContainsKey(item.Key) == false)
					{
						// Only buffered entries are pruned of deleted coefficients here; entries
						// for known events are merged as they arrive.
						FormatMainCoeffsGroupContainerValues(newCoeffsDictionary[item.Key]);
						// Mains go in the first slot and the extras slot stays null.
						var unknLine = new UnknownCoeffsBuffer(newCoeffsDictionary[item.Key], null);
						AddUnknCoeffs(item.Key, unknLine);
						continue;
					}

					// If MainCoefficients is null, ??= stores a new empty dictionary on the event
					// before the merge.
					var mainCoefs = newModifEvents[item.Key].MainCoefficients ??= new Dictionary<long, SportEvent.GroupsContainer>();
					MargeGroupContainer(mainCoefs, item.Value);
				}
			}
			catch (Exception x)
			{
				ResetSocketState();
				OnGetChangesNeeded();
				HttpModifyDate = 0;
			}
		}

		private void FillExtraCoefs(Dictionary<long, Dictionary<long, SportEvent.GroupsContainer>> newCoeffsDictionary)
		{
			try
			{
				var sportEvents = NewOrModifiedItems.Values
				                                    .SelectMany(x => x.Championships.Values)
				                                    .SelectMany(x => x.Events.Values)
				                                    .ToDictionary(x => x.Id);

				foreach (var kvp in newCoeffsDictionary)
				{
					if (sportEvents.ContainsKey(kvp.Key))
					{
						var extrasCoefs = sportEvents[kvp.Key].ExtraCoefficients ??= new Dictionary<long, SportEvent.GroupsContainer>();
						MargeGroupContainer(extrasCoefs, kvp.Value);

						// This counts group containers after the merge, not individual
						// coefficients.
						sportEvents[kvp.Key].ExtrasCount = sportEvents[kvp.Key].ExtraCoefficients.Count;
					}
					else
					{
						FormatMainCoeffsGroupContainerValues(newCoeffsDictionary[kvp.Key]);
						// Extras go in the second slot, after the same pruning that main
						// coefficients get.
						var unknLine = new UnknownCoeffsBuffer(null, newCoeffsDictionary[kvp.Key]);
						AddUnknCoeffs(kvp.Key, unknLine);
					}
				}
			}
			catch (Exception x)
			{
                Console.WriteLine(x.StackTrace);
                ResetSocketState();
				OnGetChangesNeeded();
                HttpModifyDate = 0;
			}
		}

		/// <summary>
		/// Prunes in place from the innermost level outward: deleted coefficients, then groups left
		/// empty, then empty rows, then containers with no rows. A null argument is ignored.
		/// Example: if both coefficients of a row's only group are deleted, the group is dropped,
		/// then the row.
		/// </summary>
		private void FormatMainCoeffsGroupContainerValues(Dictionary<long, SportEvent.GroupsContainer> mainCoefs)
		{
			if (mainCoefs != null)
			{
                foreach (var groupContainer in mainCoefs.Values)
                {
                                    foreach (var groupsRow in groupContainer.Rows.Values)
                                    {
                                        foreach (var group in groupsRow.Groups.Values)
                                        {
                                            group.Coefficients = group.Coefficients.Values
                                                                      .Where(y => y.IsDeleted == false)
                                                                      .ToDictionary(y => y.Key);
                                        }

                                        groupsRow.Groups = groupsRow.Groups.Values
                                                                    .Where(z => z.Coefficients.Count > 0)
                                                                    .ToDictionary(z => z.Key);
                                    }

                                    groupContainer.Rows = groupContainer.Rows.Values
                                                                        .Where(q => q.Groups.Count > 0)
                                                                        .ToDictionary(q => q.Id);
                                }

				// Keys are copied to a list first because removing entries while enumerating the
				// dictionary would throw.
				var emptyKeys = mainCoefs.Where(x => x.Value.Rows.Count == 0)
				                         .Select(x => x.Key)
				                         .ToList();
				foreach (var emptyKey in emptyKeys)
				{
					mainCoefs.Remove(emptyKey);
				}
			}
		}

		private void AddUnknCoeffs(long key, UnknownCoeffsBuffer r)
		{
			// An existing buffer for the event absorbs both halves of r; otherwise r itself is
			// stored.
			if (UnknownCoeffsBufferDictionary.ContainsKey(key))
			{
				var val = UnknownCoeffsBufferDictionary[key];

				MargeGroupContainer(val.Mains, r.Mains);
				MargeGroupContainer(val.Extras, r.Extras);
				return;
			}

			UnknownCoeffsBufferDictionary.Add(key, r);
		}
    }
}
