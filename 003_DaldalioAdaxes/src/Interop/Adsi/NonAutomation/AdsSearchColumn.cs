/*
 * Holds one search result column as plain data: an attribute name, its ADSI value type and an
 * array of values, each behind a get/set property with no checks. The class is serializable, so
 * all three fields travel with it.
 */
namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
  using System;
  using Daldalio.Adaxes.Interop.Adsi.Cache;

  [Serializable]
  internal class AdsSearchColumn
  {
    private string attributeName;

    /// <remarks>
    /// The attribute name.
    /// </remarks>
    public string AttributeName
    {
      get
      {
        return this.attributeName;
      }
      set
      {
        this.attributeName = value;
      }
    }

    private ADSTYPEENUM adsType;

    /// <remarks>
    /// The attribute type.
    /// </remarks>
    public ADSTYPEENUM AdsType
    {
      get
      {
        return this.adsType;
      }
      set
      {
        this.adsType = value;
      }
    }

    /// <summary>
    /// The getter returns and the setter stores this same array, so a change made through either
    /// one changes this column's values. The field stays null until it is set.
    /// </summary>
    private AdsValue[] values;

    /// <remarks>
    /// The attribute values.
    /// </remarks>
    public AdsValue[] Values
    {
      get
      {
        return this.values;
      }
      set
      {
        this.values = value;
      }
    }
  }
}
