/*
 * Gives scripts run for a report access to that report's arguments, on top of the generic script
 * context built from a client context and run-as credentials. Parameter lookups all read the
 * arguments stored at construction. Other helpers turn security descriptors, network paths and
 * property values into forms a report can show or compare. Both descriptors pass through one
 * private converter that accepts three input shapes.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net;
using System.Security.AccessControl;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Scripting;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Reports;

public abstract class ReportScriptContextBase : ExecuteScriptContextBase
{
    /// <summary>
    /// These are the report arguments given to the constructor. The field is never reassigned, so
    /// every parameter lookup on this context reads the same report run.
    /// </summary>
    readonly IAdmReportArguments args;

    protected ReportScriptContextBase(ClientContext clientContext, NetworkCredential runAs, IAdmReportArguments arguments)
        : base(clientContext, runAs)
    {
        args = arguments;
    }

    public IAdmReportArguments ReportArguments
    {
        get { return args; }
    }

    public string GetParameterValue(string paramName)
    {
        return GetParameterValue(paramName, false);
    }

    /// <summary>
    /// The flag only selects the value target. True asks for text fit for an LDAP search filter,
    /// and false asks for the regular form.
    /// </summary>
    public string GetParameterValue(string paramName, bool valueForLdapFilter)
    {
        return ReportArguments.GetParameterValue(paramName,
            valueForLdapFilter ? ADM_VALUETARGET_ENUM.ADM_VALUETARGET_SEARCHFILTER : ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
    }

    public bool IsProtectedFromDeletion(object securityDescriptor, object parentSecurityDescriptor)
    {
        // If either descriptor is missing, the object is reported as not protected instead of
        // raising an error.
        if (securityDescriptor == null || parentSecurityDescriptor == null)
        {
            return false;
        }

        var descriptor = GetRawSecurityDescriptor(securityDescriptor);
        var parentDescriptor = GetRawSecurityDescriptor(parentSecurityDescriptor);

        return AdmProtectedFromDeletionAttributeHelper.GetAttributeValue(descriptor, parentDescriptor);
    }

    public string GetHostNameFromNetworkPath(string networkPath)
    {
        try
        {
            var uri = new Uri(networkPath);
            string hostName = uri.Host;

            if (!string.IsNullOrEmpty(hostName))
            {
                // A dotted host is kept as given. A single-label host is uppercased, so
                // \\fs01\share yields "FS01".
                return hostName.IndexOf(".", StringComparison.OrdinalIgnoreCase) >= 0
                    ? hostName :
                    hostName.ToUpper(CultureInfo.InvariantCulture);
            }
        }
        catch
        {
        }
        // This is reached when the path has no host, as with a local drive path, or when it cannot
        // be parsed as a URI, because the catch discards the exception.
        return Strings.NotAvailable;
    }

    public IEqualityComparer CreatePropertyValueComparer(string propertyName)
    {
        return AdmReportHelper.GetColumnSyntax(propertyName).AdsType.EqualityComparer;
    }

    public string GetPropertyValueDisplayText(string propertyName, object value)
    {
        return ColumnValueProcessor.
            GetValueDisplayText(new ColumnInfo(propertyName, ServiceDirectorySchemaProvider.Schema), value, ServiceContext.Instance);
    }

    public void SendSms(string mobileNumber, string smsText)
    {
        SendSms(mobileNumber, smsText, null);
    }

    /// <summary>
    /// Accepts an already parsed descriptor, its binary form, or an IAdmSecurityDescriptor whose
    /// RawData is cast to bytes. Bytes are read from offset 0, and any other type throws
    /// ArgumentException.
    /// </summary>
    RawSecurityDescriptor GetRawSecurityDescriptor(object securityDescriptorObj)
    {
        var descriptor = securityDescriptorObj as RawSecurityDescriptor;
        if (descriptor != null)
        {
            return descriptor;
        }

        var bytes = securityDescriptorObj as byte[];
        if (bytes != null)
        {
            return new RawSecurityDescriptor(bytes, 0);
        }
        
        var iDescriptor = securityDescriptorObj as IAdmSecurityDescriptor;
        if (iDescriptor != null)
        {
            return new RawSecurityDescriptor((byte[])iDescriptor.RawData, 0);
        }

        throw new ArgumentException(ReportStrings.ErrorSecurityDescriptorInvalidType,
            nameof(securityDescriptorObj));
    }
}
