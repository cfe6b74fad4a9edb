using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Contains helper methods to work with object names for displaying.
/// </summary>
public static class ObjectNameHelper
{
    /// <summary>
    /// A Win32 error code, turned into an HRESULT with ComHresult.FromWin32 before it is compared
    /// with COM error codes.
    /// </summary>
    private const int ErrorDsNoSuchObject = 8240;
    /// <summary>
    /// The unchecked cast keeps the HRESULT bit pattern as a negative int, so it matches
    /// COMException.ErrorCode directly.
    /// </summary>
    private const int EAdsPropertyNotFound = unchecked((int)0x8000500D);

    /// <summary>
    /// Gets the display name of the configuration object.
    /// May be used to form error messages where a configuration object is used.
    /// </summary>
    /// <param name="obj">The IADs-interface implemented object.</param>
    /// <returns>The name of the object formatted for use in error messages.</returns>
    public static string GetConfigObjectNameForErrorMessage(IADs obj)
    {
        if (obj == null)
            return Strings.NotAvailable;

        return GetObjectName(
            AdsiHelper.GetPipelined(obj),
            ObjectNameFormattingOptions.SurroundWithEnclosingSymbols);
    }

    /// <summary>
    /// Gets the display name of the configuration object from its ADs path.
    /// May be used to form error messages where a configuration object is used.
    /// </summary>
    /// <param name="path">The ADs-path of the object.</param>
    /// <returns>The name of the object formatted for use in error messages.</returns>
    public static string GetConfigObjectNameForErrorMessage(AdsPath path)
    {
        if (path == null)
            return Strings.NotAvailable;

        return GetObjectName(
            path,
            ObjectNameFormattingOptions.SurroundWithEnclosingSymbols);
    }

    /// <summary>
    /// Gets a user's display name from its security identifier.
    /// </summary>
    /// <param name="sid">The security identifier of the user.</param>
    /// <returns>The display name combined with the user principal name.</returns>
    public static string GetUserDisplayName(Sid sid)
    {
        // Unlike the error-message helpers, this method requires a SID and throws on null. Binding
        // and COM failures, however, return the SID text instead of throwing.
        if (sid == null)
            throw new ArgumentNullException(nameof(sid));

        try
        {
            var admObject = AdmObjectBinder.BindToObject(sid, null, false,
                "displayName", "userPrincipalName");

            var itemList = (Interop.Adsi.Cache.IAdmPropertyList)admObject;

            // Names are built only for objects that resolve to an LDAP path. Any other path type
            // falls back to the SID string.
            if (admObject.ObjectInfo.Path.PathType != AdsPathType.DN)
                return sid.ToString();

            // Without the userPrincipalName there is nothing to pair with the display name, so the
            // SID string is returned instead.
            if (!AdmPropertyList.IsEntryInCache(itemList, "userPrincipalName"))
                return sid.ToString();

            var sAMAccountName = (string)((IADs)admObject).Get("userPrincipalName");
            var dn = admObject.ObjectInfo.DN;

            string displayName;

            if (AdmPropertyList.IsEntryInCache(itemList, "displayName"))
                displayName = (string)((IADs)admObject).Get("displayName");
            else
                displayName = dn.Leaf.Value;

            return DisplayNameBuilder.GetUserDisplayName(displayName, sAMAccountName);
        }
        catch (COMException)
        {
            return sid.ToString();
        }
    }

    /// <summary>
    /// Gets a short user name which can be used by user to login.
    /// </summary>
    /// <param name="sid">The security identifier of the user.</param>
    /// <returns>The user name returned from the <c>sAMAccountName</c> attribute.</returns>
    public static string GetUserAccountName(Sid sid)
    {
        if (sid == null)
            throw new ArgumentNullException(nameof(sid));

        try
        {
            var admObject = AdmObjectBinder.BindToObject(sid, null, false,
                "userPrincipalName");

            // Only userPrincipalName was requested in the bind, yet sAMAccountName is read.
            // Whether that property is loaded depends on the binder.
            if (!AdmPropertyList.IsEntryInCache((Interop.Adsi.Cache.IAdmPropertyList)admObject, "userPrincipalName"))
                return sid.ToString();

            return (string)((IADs)admObject).Get("sAMAccountName");
        }
        catch (COMException)
        {
            return sid.ToString();
        }
    }

    /// <summary>
    /// Gets the display name of the object that can be used
    /// in other formatted error messages.
    /// The name of the object will enclosed in the single quote characters,
    /// unless a special markup is used by this object. In the latter case the name is
    /// not enclosed.
    /// </summary>
    /// <param name="obj">The IADs-interface implemented object.</param>
    /// <returns>The name of the object formatted for use in error messages.</returns>
    public static string GetObjectNameForErrorMessage(IADs obj)
    {
        if (obj == null)
            return Strings.NotAvailable;

        return GetObjectName(
            AdsiHelper.GetPipelined(obj),
            ObjectNameFormattingOptions.SurroundWithEnclosingSymbols |
            ObjectNameFormattingOptions.IncludeParentPath);
    }

    /// <summary>
    /// Gets the name of the domain that can be used in error messages.
    /// </summary>
    /// <param name="domainName">
    /// Name of the domain. This name will be returned only if <paramref name="domainDisplayName"/>
    /// is empty.
    /// </param>
    /// <param name="domainDisplayName">
    /// Full name of the domain.
    /// </param>
    /// <returns>The name of the object formatted for use in error messages.</returns>
    public static string GetDomainNameForErrorMessage(string domainName, string domainDisplayName)
    {
        if (!string.IsNullOrEmpty(domainDisplayName))
        {
            // The display name is quoted only when it contains whitespace. A single-word name is
            // returned as is.
            return domainDisplayName.Any(char.IsWhiteSpace)
                       ? FormattedMessageUtils.EncloseObjectName(domainDisplayName, false)
                       : domainDisplayName;
        }

        if (!string.IsNullOrEmpty(domainName))
            return domainName;

        return Strings.NotAvailable;
    }

    /// <summary>
    /// Gets the display name of the object that can be used in error messages.
    /// The name of the object will enclosed in the single quote characters,
    /// unless a special markup is used by this object. In the latter case the name is
    /// not enclosed.
    /// </summary>
    /// <param name="dn">The distinguished name of the object.</param>
    /// <returns>The name of the object formatted for use in error messages.</returns>
    public static string GetObjectNameForErrorMessage(string dn)
    {
        if (string.IsNullOrEmpty(dn))
            return Strings.NotAvailable;

        // A special-form DN is converted to a regular one before parsing. If the conversion yields
        // nothing, the original string is parsed unchanged.
        if (DN.IsSpecial(dn))
        {
            var regularDn = Adsi.Utils.AdsiHelper.ConvertToRegularDN(dn);
            if (!string.IsNullOrEmpty(regularDn))
                dn = regularDn;
        }

        return GetObjectName(
            new DN(dn),
            ObjectNameFormattingOptions.SurroundWithEnclosingSymbols |
            ObjectNameFormattingOptions.IncludeParentPath);
    }

    /// <summary>
    /// Gets the display name of the object that can be used in data for error messages.
    /// The name of the object will enclosed in the single quote characters,
    /// unless a special markup is used by this object. In the latter case the name is
    /// not enclosed.
    /// </summary>
    /// <param name="objectPath">
    /// The ADsPath of the object
    /// </param>
    public static string GetObjectNameForErrorMessage(AdsPath objectPath)
    {
        if (objectPath == null)
            return Strings.NotAvailable;

        return GetObjectName(
            objectPath,
            ObjectNameFormattingOptions.SurroundWithEnclosingSymbols |
            ObjectNameFormattingOptions.IncludeParentPath);
    }

    /// <summary>
    /// Gets the display name of the object, with no formatting options.
    /// </summary>
    /// <param name="obj">The IADs-interface implemented object.</param>
    /// <returns>The name of the object.</returns>
    public static string GetObjectName(IADs obj)
    {
        return GetObjectName(obj, ObjectNameFormattingOptions.None);
    }

    /// <summary>
    /// Gets the display name of the object
    /// </summary>
    /// <param name="obj">The IADs-interface implemented object.</param>
    /// <param name="options">Options that define the object name formatting rules.</param>
    /// <returns>The name of the object formatted according to the specified options.</returns>
    /// <exception cref="ArgumentNullException">The value of <paramref name="obj"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentException">
    /// The specified option values are mutually exclusive.
    /// See the <see cref="ObjectNameFormattingOptions"/> for more details.
    /// </exception>
    public static string GetObjectName(IADs obj, ObjectNameFormattingOptions options)
    {
        if (obj == null)
            throw new ArgumentNullException(nameof(obj));

        // Every failure, including the ArgumentException for invalid options, is caught and turned
        // into a "not available (message)" string. The documented ArgumentException therefore
        // never reaches the caller from here; only the null check throws.
        try
        {
            return GetObjectNameImpl(new ObjectNamesAccessor(obj), options, null);
        }
        catch (Exception e)
        {
            return HandleGetObjectNameException(e);
        }
    }

    /// <summary>
    /// Gets the display name of the object.
    /// </summary>
    /// <param name="objectPath">ADs-path of the object.</param>
    /// <param name="options">Options that define the object name formatting rules.</param>
    /// <returns>The name of the object formatted according to the specified options.</returns>
    /// <exception cref="ArgumentNullException">The value of <paramref name="objectPath"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentException">
    /// The specified option values are mutually exclusive.
    /// See the <see cref="ObjectNameFormattingOptions"/> for more details.
    /// </exception>
    public static string GetObjectName(AdsPath objectPath, ObjectNameFormattingOptions options)
    {
        if (objectPath == null)
            throw new ArgumentNullException(nameof(objectPath));

        try
        {
            return GetObjectNameImpl(new ObjectNamesAccessor(objectPath), options, null);
        }
        catch (Exception e)
        {
            var comException = e as COMException;
            // For WinNT paths, the generic "no such object" COM error is replaced with a clearer
            // "object doesn't exist" message before it is formatted.
            if (comException != null && comException.HResult == ComHresult.FromWin32(ErrorDsNoSuchObject)
                && objectPath.PathType == AdsPathType.Guid)
            {
                e = new DirectoryComException(AdsiStrings.ErrorObjectDoesntExist, comException.HResult);
            }

            return HandleGetObjectNameException(e);
        }
    }

    /// <summary>
    /// Gets the display name of the object
    /// </summary>
    /// <param name="dn">The distinguished name of the object</param>
    /// <param name="options">Options that define the object name formatting rules.</param>
    /// <returns>The name of the object formatted according to the specified options.</returns>
    /// <exception cref="ArgumentNullException">The value of <paramref name="dn"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentException">
    /// The specified option values are mutually exclusive.
    /// See the <see cref="ObjectNameFormattingOptions"/> for more details.
    /// </exception>
    public static string GetObjectName(DN dn, ObjectNameFormattingOptions options)
    {
        if (dn == null)
            throw new ArgumentNullException(nameof(dn));

        try
        {
            return GetObjectNameImpl(new ObjectNamesAccessor(dn), options, null);
        }
        catch (Exception e)
        {
            return HandleGetObjectNameException(e);
        }
    }

    /// <summary>
    /// Gets the display name of the configuration object
    /// </summary>
    /// <param name="obj">The IADs-interface implemented object.</param>
    /// <param name="options">Options that define the object name formatting rules.</param>
    /// <param name="backendContainerAlias">Alias of the container that is the base container for the backend.</param>
    /// <returns>The name of the object formatted according to the specified options.</returns>
    /// <exception cref="ArgumentNullException">The value of <paramref name="obj"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentException">
    /// The specified option values are mutually exclusive.
    /// See the <see cref="ObjectNameFormattingOptions"/> for more details.
    /// </exception>
    public static string GetConfigObjectName(IADs obj,
        ObjectNameFormattingOptions options, string backendContainerAlias)
    {
        if (obj == null)
            throw new ArgumentNullException(nameof(obj));

        try
        {
            return GetObjectNameImpl(new ObjectNamesAccessor(obj), options, backendContainerAlias);
        }
        catch (Exception e)
        {
            return HandleGetObjectNameException(e);
        }
    }

    /// <summary>
    /// Gets the display name of the configuration object
    /// </summary>
    /// <param name="objectPath">The ADsPath of the object</param>
    /// <param name="options">Options that define the object name formatting rules.</param>
    /// <param name="backendContainerAlias">Alias of the container that is the base container for the backend.</param>
    /// <returns>The name of the object formatted according to the specified options.</returns>
    /// <exception cref="ArgumentNullException">The value of <paramref name="objectPath"/> is <c>null</c>.</exception>
    /// <exception cref="ArgumentException">
    /// The specified option values are mutually exclusive.
    /// See the <see cref="ObjectNameFormattingOptions"/> for more details.
    /// </exception>
    public static string GetConfigObjectName(AdsPath objectPath,
        ObjectNameFormattingOptions options, string backendContainerAlias)
    {
        if (objectPath == null)
            throw new ArgumentNullException(nameof(objectPath));

        try
        {
            return GetObjectNameImpl(new ObjectNamesAccessor(objectPath), options, backendContainerAlias);
        }
        catch (Exception e)
        {
            return HandleGetObjectNameException(e);
        }
    }

    /// <summary>
    /// Option rules: WithPath and WithType cannot be combined, and WithSpecificType requires
    /// WithType. With WithType the result is the object's type name filled into a template, not the
    /// object's own name.
    /// </summary>
    private static string GetObjectNameImpl(ObjectNamesAccessor objectNamesAccessor,
        ObjectNameFormattingOptions options, string backendContainerAlias)
    {
        if (objectNamesAccessor == null)
            throw new ArgumentNullException(nameof(objectNamesAccessor));

        if ((options & ObjectNameFormattingOptions.IncludeParentPath) != 0 &&
            (options & ObjectNameFormattingOptions.UseObjectTypeName) != 0)
        {
            throw new ArgumentException(Strings.ErrorGetObjectNameInvalidFormattingOptions, nameof(options));
        }

        if ((options & ObjectNameFormattingOptions.TypeNameOfSpecificObject) != 0 &&
            (options & ObjectNameFormattingOptions.UseObjectTypeName) == 0)
        {
            throw new ArgumentException(Strings.ErrorGetObjectNameInvalidFormattingOptions, nameof(options));
        }

        var objectName = GetObjectRawName(objectNamesAccessor, options, backendContainerAlias);

        // build node-set
        if ((options & ObjectNameFormattingOptions.FormattedMessageXml) != 0)
        {
            // In XmlNodeSet mode the apostrophes are dropped; the encoded name is wrapped in an
            // XML element instead.
            if ((options & ObjectNameFormattingOptions.SurroundWithEnclosingSymbols) != 0)
                options &= ~ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;

            var encoder = new XmlEncoder();
            // The name is XML-encoded before it is placed inside the element markup, so characters
            // such as < or & in the name cannot break the node-set.
            objectName = encoder.XmlElementTextEncode(objectName);
            encoder.Close();

            if ((options & ObjectNameFormattingOptions.UseObjectTypeName) != 0)
            {
                var typeNode = $"<objectType>{objectName}</objectType>";
                var format = (options & ObjectNameFormattingOptions.TypeNameOfSpecificObject) != 0
                                 ? Strings.GetObjectNameSpecificTypeNameTemplate
                                 : Strings.GetObjectNameTypeNameTemplate;

                return string.Format(CultureInfo.CurrentCulture, format, typeNode);
            }

            return "<objectName>" + objectName + "</objectName>";
        }

        var enclosedInApostrophes = (options & ObjectNameFormattingOptions.SurroundWithEnclosingSymbols) != 0;

        if ((options & ObjectNameFormattingOptions.UseObjectTypeName) != 0)
        {
            var openingApostrophe = enclosedInApostrophes ? "'" : string.Empty;
            var closingApostrophe = enclosedInApostrophes ? "'" : string.Empty;

            var nameWithType = openingApostrophe + objectName + closingApostrophe;
            var format = (options & ObjectNameFormattingOptions.TypeNameOfSpecificObject) != 0
                             ? Strings.GetObjectNameSpecificTypeNameTemplate
                             : Strings.GetObjectNameTypeNameTemplate;

            return string.Format(CultureInfo.CurrentCulture, format, nameWithType);
        }

        // Example: a name of Sales with EnclosedInApostrophes becomes 'Sales', and without the
        // option it stays Sales.
        var openAposherer = enclosedInApostrophes ? "'" : string.Empty;
        var closeAposherer = enclosedInApostrophes ? "'" : string.Empty;

        return openAposherer + objectName + closeAposherer;
    }

    private static string GetObjectRawName(ObjectNamesAccessor objectNamesAccessor,
        ObjectNameFormattingOptions options, string backendContainerAlias)
    {
        if (objectNamesAccessor == null)
            throw new ArgumentNullException(nameof(objectNamesAccessor));

        // WithType takes priority over every other naming rule. The class display name comes from
        // the service schema.
        if ((options & ObjectNameFormattingOptions.UseObjectTypeName) != 0)
        {
            return ObjectClassNameHelper.GetObjectClassDisplayName(
                objectNamesAccessor.ObjectType,
                ServiceDirectorySchemaProvider.Schema, true);
        }

        // A backend container alias makes the name relative to that container's DN. This check
        // comes before the RootDSE and path checks.
        if (!string.IsNullOrEmpty(backendContainerAlias))
        {
            AdsPath backendBase = null;
            try
            {
                backendBase = BackendInfo.GetContainerPath(backendContainerAlias);
            }
            catch (ArgumentException)
            {
            }

            return DisplayNameBuilder.GetConfigObjectName(objectNamesAccessor.DN, new DN(backendBase.DN));
        }

        // RootDSE has no DN of its own, so a fixed name is returned before any DN is read.
        if (objectNamesAccessor.IsRootDse)
            return "RootDSE";

        if ((options & ObjectNameFormattingOptions.IncludeParentPath) == 0)
        {
            return DisplayNameBuilder.GetNameOnly(objectNamesAccessor.DN, Adsi.Utils.ServiceContext.Instance);
        }

        // If the DN cannot be parsed, the raw DN string is returned when there is one. Otherwise
        // the InvalidDNException is rethrown and reported by the caller's handler.
        DN objDn;
        try
        {
            objDn = objectNamesAccessor.DN;
        }
        catch (InvalidDNException)
        {
            var objDnString = objectNamesAccessor.DnString;
            if (!string.IsNullOrEmpty(objDnString))
                return objDnString;

            throw;
        }
        return DisplayNameBuilder.GetNameWithPath(objDn, Adsi.Utils.ServiceContext.Instance);
    }

    /// <summary>
    /// Produces "&lt;not available text&gt; (&lt;exception message&gt;)". The format uses the
    /// invariant culture because it only joins two strings that are already localized.
    /// </summary>
    private static string HandleGetObjectNameException(Exception e)
    {
        var message = e != null ? e.Message.Trim() : Strings.NotAvailable;
        return string.Format(CultureInfo.InvariantCulture, "{0} ({1})",
                             Strings.NotAvailable, message);
    }

    /// <summary>
    /// Resolves names lazily from whichever single source it was built with — a bound object, an
    /// ADs path, or a DN — and binds or parses only when a property needs it. It caches the DN, the
    /// bound object and the name once computed.
    /// </summary>
    private class ObjectNamesAccessor
    {
        private DN dn;
        private AdsPath path;

        private IAdmObject obj; // bound object

        private string objectName;

        private readonly bool isDeleted;

        #region Constructors

        public ObjectNamesAccessor(IADs adsObject)
        {
            if (adsObject == null)
                throw new ArgumentNullException(nameof(adsObject));

            obj = (IAdmObject) AdsiHelper.GetPipelined(adsObject);
            // The deleted flag is taken once at construction, and Name relies on it to pick the
            // last-known-name lookup.
            isDeleted = obj.ObjectInfo.IsDeleted;
        }

        public ObjectNamesAccessor(AdsPath objectPath)
        {
            if (objectPath == null)
                throw new ArgumentNullException(nameof(objectPath));

            path = objectPath;
        }

        public ObjectNamesAccessor(DN dn)
        {
            this.dn = dn ?? throw new ArgumentNullException(nameof(dn));
        }

        #endregion

        public DN DN
        {
            get
            {
                if (dn == null)
                {
                    if (obj != null)
                    {
                        // For a deleted object, the DN it had before deletion is tried first. Any
                        // failure there falls back silently to the object's current DN.
                        if (obj.ObjectInfo.IsDeleted)
                        {
                            // try to build old DN
                            try
                            {
                                dn = new DN(DeletedObjectsHelper.BuildObjectDnBeforeItWasDeleted(obj));
                            }
                            catch (Exception)
                            {
                                //  do nothing
                            }
                        }

                        if (dn == null)
                        {
                            // A non-LDAP path is refreshed to an LDAP path first, so that
                            // ObjectInfo.DN describes a directory DN.
                            if (obj.ObjectInfo.Path.PathType != AdsPathType.DN)
                                ((IAdmTop)obj).UpdateAdsPath();

                            dn = obj.ObjectInfo.DN;
                        }
                    }
                    else if (path != null)
                    {
                        if (path.PathType == AdsPathType.DN)
                        {
                            dn = new DN(path.DN);
                        }
                        else
                        {
                            // A non-LDAP path has to be bound to find its DN. If the bound object
                            // is neither LDAP nor RootDSE, dn stays null and is returned as null.
                            obj = AdmObjectBinder.BindToObject(path, null);
                            if (obj.ObjectInfo.Path.PathType == AdsPathType.DN)
                            {
                                dn = obj.ObjectInfo.DN;
                            }
                            else if (IsRootDse)
                            {
                                dn = new DN();
                            }
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException(Strings.ErrorObjectAndAdsPathAreNull);
                    }
                }

                return dn;
            }
        }

        /// <summary>
        /// Reads a DN text without parsing it. It is used as a fallback when the DN property throws
        /// InvalidDNException, and returns null when no textual DN is available.
        /// </summary>
        public string DnString
        {
            get
            {
                if (dn != null)
                    return dn.ToString();

                if (obj != null)
                {
                    var objDN = obj.ObjectInfo.Path.DN;
                    if (!string.IsNullOrEmpty(objDN))
                        return objDN;
                }
                else if (path != null && path.PathType == AdsPathType.DN)
                {
                    return path.DN;
                }

                return null;
            }
        }

        public string ObjectType
        {
            get
            {
                if (IsRootDse)
                    return "RootDSE";

                try
                {
                    return ((IADs)Object).Class;
                }
                catch (COMException e)
                {
                    // A missing object or a missing class property yields a placeholder type name.
                    // Any other COM error propagates.
                    if (e.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject) ||
                        e.ErrorCode == EAdsPropertyNotFound)
                    {
                        return Strings.GetObjectNameObjectTypeIfNoClass;
                    }

                    throw;
                }
            }
        }

        public string Name
        {
            get
            {
                if (objectName == null)
                {
                    if (isDeleted && obj != null)
                    {
                        objectName = DeletedObjectsHelper.GetLastKnownNameOfDeletedObject(obj);
                    }
                    else
                    {
                        objectName = IsRootDse
                                         ? "RootDSE"
                                         : DisplayNameBuilder.GetNameOnly(DN,
                                                                             Adsi.Utils.ServiceContext.Instance);
                    }
                }

                return objectName;
            }
        }

        public bool IsRootDse
        {
            get
            {
                var adsPath = path ?? obj?.ObjectInfo?.Path;

                return adsPath != null && adsPath.PathType == AdsPathType.RootDse;
            }
        }

        /// <summary>
        /// Binds on first use. An object known only by DN is bound through an "Adaxes:" path built
        /// from that DN, and the path field is set as a side effect.
        /// </summary>
        private IAdmObject Object
        {
            get
            {
                if (obj == null)
                {
                    if (path != null)
                    {
                        obj = AdmObjectBinder.BindToObject(path, null);
                    }
                    else if (dn != null)
                    {
                        path = new AdsPath("Adaxes:", null, dn.ToString());
                        obj = AdmObjectBinder.BindToObject(path, null);
                    }
                    else
                    {
                        throw new InvalidOperationException(Strings.ErrorObjectAndAdsPathAreNull);
                    }
                }

                return obj;
            }
        }
    }
}
