namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
  using System;

  /// <summary>
  /// Managed form of the ADS_DN_WITH_BINARY value: the bytes and the DN they go with.
  /// </summary>
  [Serializable]
  internal class AdsDNWithBinaryStruct
  {
    public AdsDNWithBinaryStruct(byte[] binaryValue, string dnString)
    {
      this.BinaryValue = binaryValue;
      this.DnString = dnString;
    }

    public byte[] BinaryValue { get; private set; }

    public string DnString { get; private set; }
  }
}
