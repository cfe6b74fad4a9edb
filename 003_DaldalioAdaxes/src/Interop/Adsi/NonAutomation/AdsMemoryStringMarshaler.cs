namespace Daldalio.Adaxes.Interop.Adsi.NonAutomation
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Custom marshaler for UTF-16 strings that ADSI allocates with AllocADsMem (for example the
  /// column names of IDirectorySearch.GetNextColumnName): the string is copied into a managed one
  /// and the native memory is released with FreeADsMem.
  /// </summary>
  internal sealed class AdsMemoryStringMarshaler : ICustomMarshaler
  {
    private static readonly AdsMemoryStringMarshaler instance = new AdsMemoryStringMarshaler();

    /// <summary>
    /// Called by the runtime for MarshalTypeRef; the cookie is not used.
    /// </summary>
    public static ICustomMarshaler GetInstance(string cookie)
    {
      return instance;
    }

    public object MarshalNativeToManaged(IntPtr pNativeData)
    {
      return pNativeData == IntPtr.Zero ? null : Marshal.PtrToStringUni(pNativeData);
    }

    public IntPtr MarshalManagedToNative(object managedObj)
    {
      // Only used for strings coming out of ADSI.
      throw new NotSupportedException();
    }

    public void CleanUpNativeData(IntPtr pNativeData)
    {
      if (pNativeData != IntPtr.Zero)
      {
        FreeADsMem(pNativeData);
      }
    }

    public void CleanUpManagedData(object managedObj)
    {
    }

    public int GetNativeDataSize()
    {
      return -1;
    }

    [DllImport("activeds.dll", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool FreeADsMem(IntPtr pMem);
  }
}
