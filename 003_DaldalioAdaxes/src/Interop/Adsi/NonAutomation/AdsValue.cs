namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
  using System;
  using Daldalio.Adaxes.Interop.Adsi.Cache;

  /// <summary>
  /// One managed ADSVALUE: the ADSI type and the value. For the structured types the value is an
  /// AdsDNWithBinaryStruct, AdsDNWithStringStruct, AdsSortKey or AdsVlv. Serializable, so the value
  /// must be serializable too.
  /// </summary>
  [Serializable]
  internal class AdsValue
  {
    public AdsValue()
    {
    }

    public AdsValue(ADSTYPEENUM type, object value)
    {
      this.type = type;
      this.value = value;
    }

    public ADSTYPEENUM Type
    {
      get { return this.type; }
      set { this.type = value; }
    }

    public object Value
    {
      get { return this.value; }
      set { this.value = value; }
    }

    private ADSTYPEENUM type;
    private object value;
  }
}
