namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
  using System;

  /// <summary>
  /// Managed form of the ADS_SORTKEY search preference value.
  /// </summary>
  [Serializable]
  internal class AdsSortKey
  {
    public string AttributeType { get; set; }

    public string Reserved { get; set; }

    public bool ReverseOrder { get; set; }
  }
}
