/*
 * Collects a market's coefficients in a dictionary keyed by coefficient key. The constructor
 * creates it empty. Whether the group counts as deleted is computed from those coefficients rather
 * than stored.
 */
namespace Core.BL
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  [Serializable]
  public class BetsGroup
  {
    public long Id { get; set; }
    public string Name { get; set; }
    public long Order { get; set; }
    public string Key { get; set; }
     
    public SportEvent.GroupsRow Parent { get; set; }
    public Dictionary<string, BetCoefficient> Coefficients
    {
      get;
      set;
    }
    /// <summary>
    /// True when no undeleted Common coefficient remains. A group that is empty, or holds only
    /// Fora, Total or Team coefficients, therefore also counts as deleted.
    /// </summary>
    public bool IsDeleted { get { return this.Coefficients.Values.Count(c => c.CoefficientType == BetCoefficient.ValueType.Common && !c.IsDeleted) < 1; } }

    public long VisualGroupId { get; set; }

    public BetsGroup(long id, string name, string key, SportEvent.GroupsRow parent = null)
    {
      Id = id;
      Name = name;
      Key = key;
      Coefficients = new Dictionary<string, BetCoefficient>();
      Parent = parent;
    }
  }
}
