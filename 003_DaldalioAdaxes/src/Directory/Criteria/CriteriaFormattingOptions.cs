using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// These are bit flags, so options combine with |.
    /// </summary>
    [ComVisible( true )]
    [Flags]
    public enum CriteriaFormattingOptions
    {
        None                    = 0,

        // Expression is returned in XML format, instead of Adaxes extended LDAP format. Ignored when argument is CriteriaXmlDocument
        XmlFormat               = 1,

        // @varname and %var-name% reference are returned as is. Otherwise @varname will be escaped and %var-name% will be replaced with its value
        // when argument is CriteriaXmlDocument, property GetExpression( false ) is invoked (see ValueReferencesAllowed parameter)
        ValueReferencesAllowed  = 0x0002,

        // UID attribute will be omitted for compound filters.
        // Ignored when argument is CriteriaXmlDocument
        WithoutXmlDocument  = 0x0004,
        ApplyConversionExpressionsForDlgSign = 0x0008,
        IsDlgSignPositive = 0x0010,
    }
}
