namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// The ADS_DN_WITH_STRING value. A formatted class, so the marshaller copies it to and from the
  /// native layout: the string value first, then the DN, both as UTF-16 pointers.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  internal class AdsDNWithStringStruct
  {
    public AdsDNWithStringStruct()
    {
    }

    public AdsDNWithStringStruct(string stringValue, string dnString)
    {
      this.stringValue = stringValue;
      this.dnString = dnString;
    }

    public string StringValue
    {
      get { return this.stringValue; }
    }

    public string DnString
    {
      get { return this.dnString; }
    }

    [MarshalAs(UnmanagedType.LPWStr)]
    private string stringValue;

    [MarshalAs(UnmanagedType.LPWStr)]
    private string dnString;
  }
}
