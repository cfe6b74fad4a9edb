/*
 * Holds optional retention-hold and managed-folder settings for COM callers. Every field is
 * nullable or a reference, and every getter goes through AdmExchangeParametersHelper. As a result,
 * any property read before it is assigned throws a COM error instead of yielding a default such as
 * DateTime.MinValue or false.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Exchange;


namespace Daldalio.Adaxes.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("1A2CF7CC-6A63-4EFD-90E6-139557DD7F94")]
  [ProgId("Adaxes.AdmExchangeMessagingRecordsManagement")]
  [Serializable]
  public class AdmExchangeMessagingRecordsManagement : IAdmExchangeMessagingRecordsManagement {

    public DateTime EndDateForRetentionHold {
      get {
        return AdmExchangeParametersHelper.GetValue (endDateForRetentionHold);
      }
      set {
        endDateForRetentionHold = Convert.ToDateTime (value, CultureInfo.CurrentCulture);
      }
    }

    public string ManagedFolderMailboxPolicy {
      get {
        return AdmExchangeParametersHelper.GetValue (managedFolderMailboxPolicy);
      }
      set {
        managedFolderMailboxPolicy = value;
      }
    }

    public bool RetentionHoldEnabled {
      get {
        return AdmExchangeParametersHelper.GetValue (retentionHoldEnabled);
      }
      set {
        retentionHoldEnabled = value;
      }
    }

    public DateTime StartDateForRetentionHold {
      get {
        return AdmExchangeParametersHelper.GetValue (startDateForRetentionHold);
      }
      set {
        startDateForRetentionHold = Convert.ToDateTime (value, CultureInfo.CurrentCulture);
      }
    }

    /// <summary>
    /// The start and end dates are stored and read independently of each other and of
    /// RetentionHoldEnabled.
    /// </summary>
    private DateTime? endDateForRetentionHold;
    private string managedFolderMailboxPolicy;
    /// <summary>
    /// Null until assigned, so a false result from the getter always means false was set
    /// explicitly.
    /// </summary>
    private bool? retentionHoldEnabled;
    private DateTime? startDateForRetentionHold;

  }

}
