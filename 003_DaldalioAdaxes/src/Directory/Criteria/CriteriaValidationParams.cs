using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Directory.Criteria
{
  /// <summary>
  /// Specifies criteria validation parameters.
  /// </summary>
  [ComVisible(true)]
  [Guid("A060ECF1-BF82-44AD-849B-62756F31E26C")]
  public class CriteriaValidationParams : IAdmCriteriaValidationParams
  {
    #region IAdmCriteriaValidationParams Members

    /// <summary>
    /// Gets or sets the object type name. This parameter could be <see langword="null"/>.
    /// In this case the object type will not be checked during criteria validation.
    /// </summary>
    public string ItemObjectType { get; set; }

    /// <summary>
    /// Gets or sets a array of domains of the context of object.
    /// The array is a copy of snapshot taken from the service context.
    /// Could be <see langword="null"/>.
    /// </summary>
    public string[] ContextDomains { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating to use default values instead of syntax validated ones.
    /// </summary>
    public bool IgnoreValues { get; set; }

    #endregion
  }
}
