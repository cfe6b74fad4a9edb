namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
  using System;

  /// <summary>
  /// Managed form of the ADS_VLV search preference value (virtual list view). ContextID is null
  /// when there is no server context.
  /// </summary>
  [Serializable]
  internal class AdsVlv
  {
    public int BeforeCount { get; set; }

    public int AfterCount { get; set; }

    public int Offset { get; set; }

    public int ContentCount { get; set; }

    public string Target { get; set; }

    public byte[] ContextID { get; set; }
  }
}
