using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
  /// <summary>
  /// Specifies operations on dates in generated values.
  /// </summary>
  /// <csdk-class-id>53DFFE0D-2A00-41AB-AF61-A065099C6710</csdk-class-id>
  [ComVisible(true)]
  public struct ValueReferenceDateModifications {
    /// <summary>
    /// Number of years to add to the date.
    /// </summary>
    public int AddYears;
    /// <summary>
    /// Number of months to add to the date.
    /// </summary>
    public int AddMonths;
    /// <summary>
    /// Number of days to add to the date.
    /// </summary>
    public int AddDays;
    /// <summary>
    /// Number of hours to add to the date.
    /// </summary>
    public int AddHours;
    /// <summary>
    /// Number of minutes to add to the date.
    /// </summary>
    public int AddMinutes;
    /// <summary>
    /// Number of seconds to add to the date.
    /// </summary>
    public int AddSeconds;
    /// <summary>
    /// Specifies whether time in the date should be overwritten.
    /// </summary>
    [MarshalAs(UnmanagedType.VariantBool)]
    public bool SetTime;
    /// <summary>
    /// Number of hours to overwrite the time's hours with.
    /// </summary>
    public int SetTimeHours;
    /// <summary>
    /// Number of minutes to overwrite the time's minutes with.
    /// </summary>
    public int SetTimeMinutes;
  }
}
