/*
 * Holds one betting outcome. It stores the outcome's key, name, position and odds value, how the
 * value changed, and a link back to its BetsGroup. Setting Key also fills ColName from the text
 * after the first '@'. CoefStatus turns the IsDeleted flag into an on or off CoefficientStatus.
 */
namespace Core.BL
{
  using System;
   
  using System.Linq;
  

  [Serializable]
  public class BetCoefficient
  {
    string key;
    public string Key
    {
      get { return key; }
      set
      {
        key = value;
        if (string.IsNullOrEmpty(value))
          return;
        // A key without '@' leaves ColName as it was rather than clearing it.
        if (!value.Contains("@"))
          return;
        // For "win@P1" the '@' is at index 3, so the start is 4 and the substring of length 6 - 4
        // = 2 gives ColName "P1".
        int indexOfDogSign = value.IndexOf("@") + 1;
        ColName = value.Substring(indexOfDogSign, value.Length - indexOfDogSign);
      }
    }
    public string ColName { get; set; }
    public long Position { get; set; }
    public long? IdBet { get; set; }
    public long? IdEvent { get; set; }
    public string Name { get; set; }

    public decimal Value { get; set; }

    public decimal? LabelValue { get; set; }

    public enum ValueType { Common = -1, Fora = 0, Total = 1, Team = 2 }

    public ValueType CoefficientType { get; set; }

    /// <summary>
    /// None is numbered 0 and Up 1, following on from Down = -1.
    /// </summary>
    public enum ChangeDirection { Down = -1, None, Up }

    public ChangeDirection IsChanged { get; set; }

    public BetsGroup Parent { get; set; }
    public decimal? LinkedValue1 { get; set; }
    public decimal? LinkedValue2 { get; set; }
    public decimal? LinkedValue { get; set; }
    public long ModifyDate { get; set; }

    public bool IsDeleted { get; set; }

    /// <summary> A deleted outcome can no longer be bet on. </summary>
    public CoefficientStatus CoefStatus => IsDeleted ? CoefficientStatus.CS_OFF : CoefficientStatus.CS_ON;

    public long? NumPer { get; set; }

    public DateTime HighlightTimestamp { get; set; }


    /// <summary>
    /// Key is assigned through its property, so ColName is derived from the key here. The
    /// coefficient starts as Common with no change direction.
    /// </summary>
    public BetCoefficient(string key, string name, long pos, decimal value, long modifyDate)
    {
      this.Key = key;
      this.Position = pos;
      this.CoefficientType = ValueType.Common;
      this.IsChanged = ChangeDirection.None;
      this.Name = name;
      this.Order = 0;
      this.LabelValue = null;
      this.ModifyDate = modifyDate;
      this.Value = value;

    }

    public int Order { get; set; }

  }

  public enum CoefficientStatus { CS_ON, CS_OFF }
}
