using System;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

using WebInterfaceConfigurationType = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// All members are static; the only state that changes after type initialisation is the cached
    /// LDAP path of this computer.
    /// </summary>
    class AuthSettingIISHelper
    {
        /// <summary>
        /// Ordinal, case-insensitive comparison used when matching metabase schema class names.
        /// </summary>
        const StringComparison oic = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// Prefix that GetAdaxesVDirName puts before a recognised configuration type name to form a
        /// default virtual directory name.
        /// </summary>
        internal static readonly string AdaxesPrefix = "Adaxes";

        /// <summary>
        /// Invariant culture for formatting site ids into metabase paths and parsing them back, so
        /// the results don't depend on regional settings.
        /// </summary>
        private static readonly CultureInfo ic = CultureInfo.InvariantCulture;
        /// <summary>
        /// Case-insensitive comparer used for names, schema classes and physical paths, so 'C:\Web'
        /// and 'c:\web' compare equal.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Built once at type initialisation from the ADSI provider subkeys in the registry, each
        /// with ':' appended, so a subkey 'IIS' becomes 'IIS:'; if the registry key is missing, the
        /// set is empty and IsIISAdsAvailable reports false.
        /// </summary>
        private static readonly HashSet<string> AdsiProviderSchemas = new HashSet<string>(GetAdsiProviders(), cmp);
        /// <summary>
        /// Member names of WebInterfaceConfigurationType, searched by GetAdaxesVDirName.
        /// </summary>
        private static readonly string[] standardNames = Enum.GetNames(typeof(WebInterfaceConfigurationType));

        private const string rootMetabasePathTemplate = "{0}/{1}/ROOT";
        #region Adsi consts

        /// <summary>
        /// The IIS ADSI provider in the same 'NAME:' form that AdsiProviderSchemas stores.
        /// </summary>
        private const string IISAdsSchema = "IIS:";

        /// <summary>
        /// ADsPath of the IIS web service in the local metabase; the schema class names below
        /// identify virtual directories, web sites, the service itself and application pools while
        /// the metabase is walked.
        /// </summary>
        private const string IISW3SvcPath = "IIS://localhost/W3SVC";
        private const string IISVirtDirSchemaName = "IIsWebVirtualDir";
        private const string IISWebServerSchemaName = "IIsWebServer";
        private const string IISWebSvcSchemaName = "IIsWebService";
        private const string IISAppPoolSchemaName = "IIsApplicationPool";

        /// <summary>
        /// Section of web.config whose impersonate attribute SetImpersonationInWebConfig sets.
        /// </summary>
        private const string IdentitySectionPath = "system.web/identity";

        /// <summary>
        /// applicationHost.config sections whose enabled attribute the IIS 7 code switches between
        /// anonymous and Windows authentication.
        /// </summary>
        private const string anonAuthPath = @"system.webServer/security/authentication/anonymousAuthentication";
        private const string winAuthPath = @"system.webServer/security/authentication/windowsAuthentication";

        /// <summary>
        /// Registry key whose subkeys name the installed ADSI providers.
        /// </summary>
        private const string AdsProvidersKeyName = @"Software\Microsoft\ADs\Providers";

        /// <summary>
        /// True only when the IIS ADSI provider is registered and the W3SVC object can be bound and
        /// its Guid read. This decides, on each call, whether the metabase code or the
        /// ServerManager code runs; the result is not cached, so every dispatch binds to the
        /// metabase again.
        /// </summary>
        internal static bool IsIISAdsAvailable
        {
            get
            {
                if (!AdsiProviderSchemas.Contains(IISAdsSchema))
                {
                    return false;
                }

                // Constructing a DirectoryEntry does not bind it; reading Guid forces the bind, so
                // an unreachable or unsupported metabase shows up here as an exception and gives
                // false.
                try
                {
                    using (var dirEntry = new DirectoryEntry(IISW3SvcPath))
                    {
                        //throws exception for IIS7
                        var guid = dirEntry.Guid;
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Lowest IIS major version that SetAuthSetting accepts; IsIisInstalled returns false below
        /// it.
        /// </summary>
        const int minIisMajor = 5;
        #endregion

        #region Trusted for delegation

        /// <summary>
        /// The TRUSTED_FOR_DELEGATION bit of the Active Directory userAccountControl attribute,
        /// 524288 in decimal.
        /// </summary>
        const int TrustedForDelegationFlag = 0x00080000;

        /// <summary>
        /// uacPropName is the Active Directory attribute on the computer account; the remaining
        /// names are IIS 6 metabase properties and the AppCreate method used when virtual
        /// directories are searched, read and created.
        /// </summary>
        const string uacPropName = @"userAccountControl";
        const string serverBindingsPropName = @"ServerBindings";
        const string serverCommentPropName = @"ServerComment";
        const string managedRuntimeVersionPropName = @"managedRuntimeVersion";
        const string appPoolIdPropName = @"AppPoolId";
        const string pathPropName = @"Path";
        const string appFriendlyNamePropName = @"AppFriendlyName";
        const string enableDirBrowsingPropName = @"EnableDirBrowsing";
        const string accessReadPropName = @"AccessRead";
        const string accessExecutePropName = @"AccessExecute";
        const string accessWritePropName = @"AccessWrite";
        const string accessScriptPropName = @"AccessScript";
        const string authNTLMPropName = @"AuthNTLM";
        const string enableDefaultDocPropName = @"EnableDefaultDoc";
        const string defaultDocPropName = @"DefaultDoc";
        const string aspEnableParentPathsPropName = @"AspEnableParentPaths";
        const string appIsolatedPropName = @"AppIsolated";
        const string appCreateMethodName = @"AppCreate";

        /// <summary>
        /// Backing field for CurrentMachineFullPath; it stays null until the first read.
        /// </summary>
        static string currentMachineFullPath;

        /// <summary>
        /// enabledAttrName is the attribute toggled in the IIS 7 sections; fwVersion is the managed
        /// runtime version used to pick an application pool in both IIS code paths.
        /// </summary>
        const string enabledAttrName = @"enabled";
        const string fwVersion = @"v2.0";
        #endregion

        #region Get metabase path of LDAP object

        /// <summary>
        /// Computes the LDAP ADsPath of this computer's account once and reuses it afterwards; a
        /// null or empty result is not kept, so it is computed again on the next read.
        /// </summary>
        private static string CurrentMachineFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(currentMachineFullPath))
                {
                    return currentMachineFullPath = GetCurrentMachineFullPath();
                }

                return currentMachineFullPath;
            }
        }

        /// <summary>
        /// Yields one name per subkey under HKLM\Software\Microsoft\ADs\Providers with ':'
        /// appended, to match ADsPath prefixes such as 'IIS:' or 'LDAP:'. Being an iterator, it
        /// opens the key only when the HashSet constructor enumerates it and disposes the key when
        /// enumeration ends; a missing key yields nothing.
        /// </summary>
        private static IEnumerable<string> GetAdsiProviders()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(AdsProvidersKeyName, RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (key == null)
                {
                    yield break;
                }

                foreach (var name in key.GetSubKeyNames())
                {
                    yield return name + ':';
                }
            }
        }

        /// <summary>
        /// Requests this computer's name from SafeNativeMethods.GetComputerName in the
        /// FullyQualifiedDN format, wraps it in an AdsPath for the LDAP provider and returns that
        /// path's string form, which CreateCurrentMachineEntry binds to.
        /// </summary>
        private static string GetCurrentMachineFullPath()
        {
            string computerName = SafeNativeMethods.GetComputerName(Daldalio.Adaxes.Interop.ExtendedNameFormat.FullyQualifiedDN);
            Daldalio.Adaxes.Adsi.AdsPath adsPath = new Daldalio.Adaxes.Adsi.AdsPath("LDAP", null, computerName);
            computerName = adsPath.ToString();
            return computerName;
        }
        #endregion

        #region Info static methods

        /// <summary>
        /// If configType equals a WebInterfaceConfigurationType member name, ignoring case, the
        /// result is AdaxesPrefix followed by the member name in the enum's own casing. Any other
        /// input, null included, is returned unchanged.
        /// </summary>
        internal static string GetAdaxesVDirName(string configType)
        {
            var name = standardNames.FirstOrDefault(n => n.Equals(configType, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                return configType;
            }

            return AdaxesPrefix + name;
        }
        #endregion

        #region Checks and Retrieval

        /// <summary>
        /// Checks the registry for IIS of at least minMajorVersion and its required components,
        /// listing absent ones in missedComponents. That list is created first, so it is empty but
        /// not null when the check fails early. A missing MajorVersion value or a version below the
        /// minimum gives false. A component counts as present only when its DWORD value is exactly
        /// 1.
        /// </summary>
        private static bool IsIisInstalled(int minMajorVersion, bool useWinAuth, out List<string> missedComponents)
        {
            missedComponents = new List<string>();

            var result = TryGetHklmDWord(@"Software\Microsoft\InetStp", "MajorVersion");
            if (!result.HasValue)
            {
                return false;
            }

            if (result < minMajorVersion)
            {
                return false;
            }

            // Example: MajorVersion 6 takes this branch and checks iis_common and iis_www under Oc
            // Manager; MajorVersion 10 takes the else branch and checks the InetStp Components
            // key.
            if (result < 7)
            {
                var names = new[] { "iis_common", "iis_www" };

                foreach (var name in names)
                {
                    result = TryGetHklmDWord(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\Oc Manager\Subcomponents", name);
                    if (result.HasValue && result.Value == 1)
                    {
                        continue;
                    }

                    missedComponents.Add(name);
                }

                return (0 == missedComponents.Count);
            }
            else
            {
                var names = new[] { "CoreWebEngine", "ASPNET", "W3SVC" };

                foreach (var name in names)
                {
                    result = TryGetHklmDWord(@"SOFTWARE\Microsoft\InetStp\Components", name);
                    if (result.HasValue && result.Value == 1)
                    {
                        continue;
                    }

                    missedComponents.Add(name);
                }

                // When any core component is absent, WindowsAuthentication is added to the list as
                // well and the check fails without reading that component's own value.
                if (missedComponents.Count > 0)
                {
                    missedComponents.Add("WindowsAuthentication");
                    return false;
                }

                // When Windows authentication is not requested, its IIS component is not needed.
                if (!useWinAuth)
                {
                    return true;
                }

                // Unlike the other failures, an absent Windows authentication component is
                // reported by throwing rather than by returning false, so the caller gets the
                // specific resource message.
                result = TryGetHklmDWord(@"SOFTWARE\Microsoft\InetStp\Components", "WindowsAuthentication");
                if (result.HasValue && result.Value == 1)
                {
                    return true;
                }

                throw new InvalidOperationException(Strings.IIS7WinAuthComponentNotInstalled);
            }

        }

        /// <summary>
        /// Reads a DWORD value from HKEY_LOCAL_MACHINE through native registry calls and returns
        /// null when the key can't be opened or the value can't be queried. The finally block
        /// closes the opened handle whenever it is non-zero, so the handle is released whether or
        /// not the query succeeds.
        /// </summary>
        private static uint? TryGetHklmDWord(string keyName, string valueName)
        {
            // 0x80000002 is the predefined HKEY_LOCAL_MACHINE handle; the access mask is KEY_READ,
            // as the inline note says.
            var hklm = new UIntPtr(0x80000002);
            var zero = UIntPtr.Zero;
            var result = SafeNativeMethods.RegOpenKeyEx(hklm, keyName, 0, 0x00020019 /*KEY_READ*/, out zero);
            // A true result from the wrapper is handled as a failed open; the query below uses the
            // same convention.
            if (result)
            {
                return null;
            }

            try
            {
                var regValueKind = RegistryValueKind.DWord;
                uint resval = 0;
                // The buffer size passed in is the 4 bytes of a uint, which matches a REG_DWORD
                // value.
                var size = Marshal.SizeOf(resval);
                result = SafeNativeMethods.RegQueryValueEx(zero, valueName, IntPtr.Zero, ref regValueKind, ref resval, ref size);
                if (result)
                {
                    return null;
                }

                return resval;
            }
            finally
            {
                if (zero.ToUInt32() != 0)
                {
                    SafeNativeMethods.RegCloseKey(zero);
                }
            }
        }
        #endregion

        #region Set/Unset

        /// <summary>
        /// Calls the IIS 6 metabase or the IIS 7 ServerManager implementation for every virtual
        /// directory mapped to path.
        /// </summary>
        private static void SetWinAuthIIS(string path)
        {
            if (IsIISAdsAvailable)
            {
                SetWinAuthIIS6(path);
            }
            else
            {
                SetWinAuthIIS7(path);
            }
        }

        /// <summary>
        /// Same choice between implementations as SetWinAuthIIS, for the anonymous plus basic
        /// setting.
        /// </summary>
        private static void SetFormsAuthIIS(string path)
        {
            if (IsIISAdsAvailable)
            {
                SetFormsAuthIIS6(path);
            }
            else
            {
                SetFormsAuthIIS7(path);
            }
        }

        /// <summary>
        /// Sets AuthFlags to NTLM only (value 4) on each IIS 6 virtual directory whose Path
        /// matches, then commits that entry and the W3SVC root. RefreshCache binds and loads W3SVC
        /// before the lazy search reads it.
        /// </summary>
        private static void SetWinAuthIIS6(string path)
        {
            using (var w3svc = new DirectoryEntry(IISW3SvcPath))
            {
                w3svc.RefreshCache();
                foreach (var dirEntry in EnumVDirsIIS6(w3svc, path))
                {
                    dirEntry.Properties["AuthFlags"][0] = AuthFlags.AuthNTLM;
                    dirEntry.CommitChanges();
                    dirEntry.Close();
                    w3svc.CommitChanges();
                }
            }
        }

        /// <summary>
        /// Sets AuthFlags to AuthAnonymous | AuthBasic, that is 0x1 | 0x2 = 3, on each matching IIS
        /// 6 virtual directory, which turns NTLM off there.
        /// </summary>
        private static void SetFormsAuthIIS6(string path)
        {
            using (var w3svc = new DirectoryEntry(IISW3SvcPath))
            {
                w3svc.RefreshCache();
                foreach (var dirEntry in EnumVDirsIIS6(w3svc, path))
                {
                    dirEntry.Properties["AuthFlags"][0] = AuthFlags.AuthAnonymous | AuthFlags.AuthBasic;
                    dirEntry.CommitChanges();
                    dirEntry.Close();
                    w3svc.CommitChanges();
                }
            }
        }

        /// <summary>
        /// Reads the delegation bit first and writes only when it is not set, so an account that is
        /// already trusted is not modified; a failed read counts as not set and leads to a write
        /// attempt.
        /// </summary>
        internal static void TrySetTrustedForDelegation()
        {
            if (GetTrustedForDelegation())
            {
                return;
            }

            SetTrustedForDelegation();
        }

        /// <summary>
        /// ORs TrustedForDelegationFlag into the computer account's userAccountControl and commits
        /// it; for example 4096 becomes 4096 + 524288 = 528384. Any failure, including an account
        /// without the attribute, is rethrown as an InvalidOperationException whose message holds
        /// AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName and the inner error text.
        /// </summary>
        internal static void SetTrustedForDelegation()
        {
            try
            {
                using (var currentMachineEntry = CreateCurrentMachineEntry())
                {
                    if (!currentMachineEntry.Properties.Contains(uacPropName))
                    {
                        throw new InvalidOperationException();
                    }

                    var uacValue = (int)currentMachineEntry.Properties[uacPropName].Value;
                    currentMachineEntry.Properties[uacPropName].Value = uacValue | TrustedForDelegationFlag;
                    currentMachineEntry.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                string message = String.Format(CultureInfo.CurrentCulture,
                    Strings.FailedToEnableTrustDelegationForThisComputerTemplate,
                    AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName, ex.Message);
                throw new InvalidOperationException(message);
            }
        }

        /// <summary>
        /// Returns whether the delegation bit is set on this computer's account; for example 528384
        /// &amp; 524288 is non-zero, so the result is true. A missing attribute or any exception
        /// while binding or reading gives false.
        /// </summary>
        internal static bool GetTrustedForDelegation()
        {
            try
            {
                using (var currentMachineEntry = CreateCurrentMachineEntry())
                {
                    if (!currentMachineEntry.Properties.Contains(uacPropName))
                    {
                        return false;
                    }

                    var uacValue = (int)currentMachineEntry.Properties[uacPropName].Value;
                    return !((uacValue & TrustedForDelegationFlag) == 0);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each call creates a new entry that the caller must dispose; the path comes from the
        /// cached CurrentMachineFullPath.
        /// </summary>
        private static DirectoryEntry CreateCurrentMachineEntry()
        {
            return new DirectoryEntry(CurrentMachineFullPath);
        }

        /// <summary>
        /// Sets identity impersonation in the configuration object that currentConfig carries,
        /// saves that configuration, and then has the manager persist the configuration settings.
        /// ConfigurationObject must be a System.Configuration.Configuration that contains the
        /// system.web/identity section; otherwise the cast or the assignment throws.
        /// </summary>
        private static void SetImpersonationInWebConfig(WebInterfaceConfigurationManager manager, WebInterfaceConfiguration currentConfig, bool value)
        {
            System.Configuration.Configuration Config = (System.Configuration.Configuration)currentConfig.ConfigurationObject;
            System.Web.Configuration.IdentitySection identity = (System.Web.Configuration.IdentitySection)Config.GetSection(IdentitySectionPath);
            identity.Impersonate = value;
            Config.Save();
            manager.SaveConfigurationSettings(currentConfig,null);
        }

        #endregion

        #region IIS7 Implementation

        /// <summary>
        /// For each application in each site that has a virtual directory at path, disables
        /// anonymous and enables Windows authentication in applicationHost.config at the location
        /// made of site name plus application path, e.g. 'Site1' and '/Portal' give 'Site1/Portal'.
        /// Every match in every site is updated, with one commit per matching application.
        /// </summary>
        private static void SetWinAuthIIS7(string path)
        {

            using (var serverManager = new Microsoft.Web.Administration.ServerManager())
            {
                foreach (var site in serverManager.Sites)
                {
                    foreach (var app in site.Applications)
                    {
                        // Only the first iteration changes path; PhysPathEquals trims trailing
                        // separators from both sides in any case.
                        path = path.TrimEnd(Path.DirectorySeparatorChar);
                        var found = app.VirtualDirectories.Any(v => PhysPathEquals(path, v.PhysicalPath));
                        if (found)
                        {
                            var config = serverManager.GetApplicationHostConfiguration();

                            var sectionPath = site.Name + app.Path;

                            var anonSection = config.GetSection(anonAuthPath, sectionPath);
                            anonSection[enabledAttrName] = false;

                            var winSection = config.GetSection(winAuthPath, sectionPath);
                            winSection[enabledAttrName] = true;

                            serverManager.CommitChanges();
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of SetWinAuthIIS7: turns anonymous authentication on and Windows
        /// authentication off at each matching application's location, the IIS setting used when
        /// forms authentication is chosen.
        /// </summary>
        private static void SetFormsAuthIIS7(string path)
        {

            using (var serverManager = new Microsoft.Web.Administration.ServerManager())
            {
                foreach (var site in serverManager.Sites)
                {
                    foreach (var app in site.Applications)
                    {
                        path = path.TrimEnd(Path.DirectorySeparatorChar);
                        var found = app.VirtualDirectories.Any(v => PhysPathEquals(path, v.PhysicalPath));
                        if (found)
                        {
                            var config = serverManager.GetApplicationHostConfiguration();

                            var sectionPath = site.Name + app.Path;

                            var anonSection = config.GetSection(anonAuthPath, sectionPath);
                            anonSection[enabledAttrName] = true;

                            var winSection = config.GetSection(winAuthPath, sectionPath);
                            winSection[enabledAttrName] = false;
                            serverManager.CommitChanges();
                        }

                    }
                }
            }
        }

        #endregion

        #region Iterating functions

        /// <summary>
        /// Depth-first, pre-order walk of a metabase subtree: it yields entry itself and then each
        /// child's whole subtree in turn. Each child's subtree is collected into an array before
        /// its items are yielded, but siblings are still visited lazily, so the root entry has to
        /// stay open while the sequence is being enumerated.
        /// </summary>
        private static IEnumerable<DirectoryEntry> EnumEntries(DirectoryEntry entry)
        {
            yield return entry;
            var items = from e in entry.Children.OfType<DirectoryEntry>()
                        select EnumEntries(e) into entries
                        from e in entries as DirectoryEntry[] ?? entries.ToArray()
                        select e;
            foreach (var item in items)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Keeps only the virtual directory objects of the walk (schema class IIsWebVirtualDir,
        /// compared ignoring case), entry itself included when it is one.
        /// </summary>
        private static IEnumerable<DirectoryEntry> EnumVDirsIIS6(DirectoryEntry entry)
        {
            foreach (var entryItem in EnumEntries(entry))
            {
                if (cmp.Equals(IISVirtDirSchemaName, entryItem.SchemaClassName))
                {
                    yield return entryItem;
                }
            }
        }

        /// <summary>
        /// Finds IIS 6 virtual directories whose Path property equals the physical path. The search
        /// starts from the web servers under entry when entry is the W3SVC service, or from the
        /// parent server when entry is a virtual directory such as a site's ROOT; any other start,
        /// or an empty path, finds nothing. The result is a lazy query, so callers enumerate it
        /// while entry is still open.
        /// </summary>
        private static IEnumerable<DirectoryEntry> EnumVDirsIIS6(DirectoryEntry entry, string path)
        {
            var entries = new List<DirectoryEntry>();

            if (string.IsNullOrEmpty(path))
            {
                return entries;
            }

            if (IISWebSvcSchemaName.Equals(entry.SchemaClassName, oic))
            {
                entries = (from e in entry.Children.OfType<DirectoryEntry>()
                           where IISWebServerSchemaName.Equals(e.SchemaClassName, oic)
                           select e).ToList();
            }
            else if (IISVirtDirSchemaName.Equals(entry.SchemaClassName, oic))
            {
                entries.Add(entry.Parent);
            }

            // The whole subtree of each server is walked, and only entries whose Path is a string
            // matching the physical path are kept.
            var qwe = from e in entries
                      where IISWebServerSchemaName.Equals(e.SchemaClassName, oic)
                      select EnumVDirsIIS6(e) into vdirs
                      from vdir in vdirs
                      where vdir.Properties.Contains(pathPropName)
                      let vdirPath = vdir.Properties[pathPropName].Value as string
                      where vdirPath != null && PhysPathEquals(path, vdirPath)
                      select vdir;

            return qwe;
        }

        #endregion

        /// <summary>
        /// Counts IIS 7 virtual directories in all sites whose physical path, with a trailing
        /// separator removed, equals path ignoring case; an empty path gives 0.
        /// </summary>
        private static int VDirsIIS7Count(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return 0;
            }

            var result = 0;
            using (var serverManager = new Microsoft.Web.Administration.ServerManager())
            {
                result = (from app in serverManager.Sites.SelectMany(site => site.Applications)
                          let vdirsCount = app.VirtualDirectories.Count(v => cmp.Equals((path = path.TrimEnd(Path.DirectorySeparatorChar)), v.PhysicalPath.TrimEnd(Path.DirectorySeparatorChar)))
                          select vdirsCount).Sum();
            }


            return result;
        }

        #region Collecting Info

        /// <summary>
        /// Returns the id of the site that holds the virtual directory mapped to vdirPath, using
        /// the metabase lookup or IIS7Helper.
        /// </summary>
        internal static long GetSiteId(string vdirPath)
        {
            if (!IsIISAdsAvailable)
            {
                return GetSiteIdIIS7(vdirPath);
            }

            return GetSiteIdIIS6(vdirPath);
        }

        private static long GetSiteIdIIS6(string path)
        {
            using (var w3svc = new DirectoryEntry(IISW3SvcPath))
            {
                var result = -1L;
                var entry = EnumVDirsIIS6(w3svc, path).FirstOrDefault();
                if (entry == null)
                {
                    return result;
                }

                var kuku = entry.Parent.Path.Split('/');
                if (!long.TryParse(kuku[4], NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    result = -1;
                }

                return result;
            }
        }

        /// <summary>
        /// Returns -1 without querying when IIS7Helper.CheckIIS7 returns anything non-null;
        /// otherwise the lookup is left to IIS7Helper.GetSiteIdIIS7.
        /// </summary>
        private static long GetSiteIdIIS7(string path)
        {
            var iisResult = IIS7Helper.CheckIIS7();
            if (iisResult != null)
            {
                return -1L;
            }

            var siteId = IIS7Helper.GetSiteIdIIS7(path);
            return siteId;
        }

        /// <summary>
        /// True when some virtual directory in any site maps to the physical path.
        /// </summary>
        internal static bool IsVDirPathExists(string path)
        {
            if (!IsIISAdsAvailable)
            {
                return IsVDirPathExistsIIS7(path);
            }

            return IsVDirPathExistsIIS6(path);
        }

        /// <summary>
        /// IIS 6: searches every web server under W3SVC for a virtual directory at path.
        /// </summary>
        private static bool IsVDirPathExistsIIS6(string path)
        {
            using (var w3svc = new DirectoryEntry(IISW3SvcPath))
            {
                var entry = EnumVDirsIIS6(w3svc, path).Any();
                return entry;
            }
        }

        /// <summary>
        /// IIS 7: any matching virtual directory in any application of any site counts.
        /// </summary>
        private static bool IsVDirPathExistsIIS7(string path)
        {
            var count = VDirsIIS7Count(path);
            return count > 0;

        }

        /// <summary>
        /// Checks whether the site with siteId already uses vdirName.
        /// </summary>
        internal static bool IsVDirNameExists(long siteId, string vdirName)
        {
            if (!IsIISAdsAvailable)
            {
                return IsVDirNameExistsIIS7(siteId, vdirName);
            }

            return IsVDirNameExistsIIS6(siteId, vdirName);
        }

        /// <summary>
        /// Compares vdirName, ignoring case, with the Name of each virtual directory anywhere under
        /// the site's ROOT, the ROOT entry included; a site whose ROOT is not in the metabase gives
        /// false.
        /// </summary>
        private static bool IsVDirNameExistsIIS6(long siteId, string vdirName)
        {
            var metabasePath = string.Format(ic, rootMetabasePathTemplate, IISW3SvcPath, siteId.ToString(ic));

            if (!DirectoryEntry.Exists(metabasePath))
            {
                return false;
            }

            using (var entry = new DirectoryEntry(metabasePath))
            {
                foreach (var virtDir in EnumVDirsIIS6(entry))
                {
                    if (cmp.Equals(vdirName, virtDir.Name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares only application paths in the site with siteId: 'Portal' matches an application
        /// at '/Portal' in any letter case. Virtual directories that are not applications, and
        /// nested paths such as '/a/Portal', do not match.
        /// </summary>
        private static bool IsVDirNameExistsIIS7(long siteId, string vdirName)
        {
            using (var serverManager = new Microsoft.Web.Administration.ServerManager())
            {
                var path = @"/" + vdirName;
                var app = serverManager.Sites.Where(s => s.Id == siteId)
                    .SelectMany(site => site.Applications)
                    .Where(a => cmp.Equals(path, a.Path))
                    .FirstOrDefault();
                if (app != null)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Standalone Set/Unset Auth Settings

        /// <summary>
        /// Function specific to setup/config interface.
        /// Wraps SetWinAuthIIS function.
        /// </summary>
        /// <param name="config">Configuration settings.</param>
        internal static void SetAuthSetting(WebInterfaceConfigurationManager manager, WebInterfaceConfiguration config, bool useWinAuth)
        {

            string vdirPath;
            try
            {
                // The folder of the file that defines the configuration section is taken as the
                // virtual directory's physical path, e.g. 'C:\Web\Portal\web.config' gives
                // 'C:\Web\Portal'.
                var Dummy = ((WebInterfaceSection)config.ConfigurationSettings.ConfigurationObject);
                vdirPath = Dummy.ElementInformation.Source;
                vdirPath = Path.GetDirectoryName(vdirPath);

                List<string> missedComponents;
                // IIS must be version minIisMajor or later with its core components present; the
                // names of absent components are added to the message after a blank line.
                if (!IsIisInstalled(minIisMajor, useWinAuth, out missedComponents))
                {
                    var message = Strings.IisNotInstalled;
                    if (missedComponents.Count > 0)
                    {
                        message += Environment.NewLine + Environment.NewLine + string.Join(", ", missedComponents.ToArray());
                    }

                    throw new InvalidOperationException(message);
                }

                // The configuration folder must already be served by a virtual directory; this
                // method does not create one.
                if (!IsVDirPathExists(vdirPath))
                {
                    throw new InvalidOperationException(
                        string.Format(ic, Strings.FailedToFindIisVDirTemplate, config.Title));
                }

                // Windows authentication is applied only when it is requested and the computer
                // account is trusted for delegation; otherwise, including when the delegation
                // check fails, the anonymous plus basic setting is applied.
                if (useWinAuth && GetTrustedForDelegation())
                {
                    SetWinAuthIIS(vdirPath);
                }
                else
                {
                    SetFormsAuthIIS(vdirPath);
                }

                // Autologon and impersonation follow useWinAuth as passed in, whichever IIS
                // setting was applied above.
                SetAutologonInWebConfig(manager, config, useWinAuth);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Saves the autologon flag first, then sets impersonation in web.config and persists the
        /// settings through the manager, so both values end up equal to useWinAuth.
        /// </summary>
        internal static void SetAutologonInWebConfig(WebInterfaceConfigurationManager manager,
            WebInterfaceConfiguration currentConfig, bool useWinAuth)
        {
            currentConfig.ConfigurationSettings.AutoLogon.Enabled = useWinAuth;
            currentConfig.ConfigurationSettings.AutoLogon.Save();
            SetImpersonationInWebConfig(manager, currentConfig, useWinAuth);
        }
        #endregion

        /// <summary>
        /// Compares two physical paths ignoring case and trailing Path.DirectorySeparatorChar
        /// characters: 'C:\Web\Portal\' equals 'c:\web\portal'. A null or empty argument gives
        /// false, even when both are empty.
        /// </summary>
        internal static bool PhysPathEquals(string first, string second)
        {
            if (string.IsNullOrEmpty(first))
            {
                return false;
            }

            if (string.IsNullOrEmpty(second))
            {
                return false;
            }

            first = first.TrimEnd(Path.DirectorySeparatorChar);
            second = second.TrimEnd(Path.DirectorySeparatorChar);

            return cmp.Equals(first, second);
        }

        #region Creating/Deleting/Copying

        /// <summary>
        /// Lists the websites as id and display text pairs, read from the metabase or from
        /// IIS7Helper.
        /// </summary>
        internal static WebsiteInfoItem[] GetSiteInfos()
        {
            if (IsIISAdsAvailable)
            {
                return GetSiteInfosIIS6();
            }
            else
            {
                return GetSiteInfosIIS7();
            }

        }

        private static WebsiteInfoItem[] GetSiteInfosIIS6()
        {
            var siteInfos = new List<WebsiteInfoItem>();
            using (var iis = new DirectoryEntry(IISW3SvcPath))
            {
                foreach (var webSite in EnumEntries(iis))
                {
                    long webSiteId;
                    if (!cmp.Equals(IISWebServerSchemaName, webSite.SchemaClassName)
                        || !long.TryParse(webSite.Name, NumberStyles.Any, ic, out webSiteId))
                    {
                        continue;
                    }

                    var comment = webSite.Path;
                    if (webSite.Properties.Contains(serverCommentPropName))
                    {
                        var propComment = webSite.Properties[serverCommentPropName].Value as string;
                        propComment = (propComment ?? string.Empty).Trim();
                        if (propComment.Length > 0)
                        {
                            comment = propComment;
                        }
                    }

                    siteInfos.Add(new WebsiteInfoItem { Id = webSiteId, Text = comment });
                }
            }

            return siteInfos.ToArray();
        }

        /// <summary>
        /// Returns an empty array when IIS7Helper.CheckIIS7 returns non-null; otherwise it returns
        /// the helper's list.
        /// </summary>
        private static WebsiteInfoItem[] GetSiteInfosIIS7()
        {
            var iisResult = IIS7Helper.CheckIIS7();
            if (iisResult != null)
            {
                return new WebsiteInfoItem[0];
            }

            var siteInfos = IIS7Helper.GetSiteInfosIIS7();
            return siteInfos;
        }
        #endregion

        #region Creating/Deleting/Copying VDirs

        /// <summary>
        /// Removes the virtual directories or applications mapped to path, leaving site roots in
        /// place.
        /// </summary>
        internal static void RemoveVDir(string path)
        {
            if (IsIISAdsAvailable)
            {
                RemoveVDirIIS6(path);
            }
            else
            {
                RemoveVDirIIS7(path);
            }
        }

        /// <summary>
        /// Each match is deleted with its subtree unless its parent is an IIsWebServer whose
        /// ADsPath has a numeric element 4, which is how a site's ROOT appears. W3SVC is committed
        /// once, after the loop.
        /// </summary>
        private static void RemoveVDirIIS6(string path)
        {
            using (var w3svc = new DirectoryEntry(IISW3SvcPath))
            {
                foreach (var entry in EnumVDirsIIS6(w3svc, path))
                {
                    var parebt = entry.Parent;
                    var kuku = parebt.Path.Split('/');
                    long siteId;
                    if (!long.TryParse(kuku[4], NumberStyles.Any, ic, out siteId) || !IISWebServerSchemaName.Equals(parebt.SchemaClassName, oic))
                    {
                        entry.DeleteTree();
                    }
                }

                w3svc.CommitChanges();
            }
        }

        /// <summary>
        /// Root applications are skipped. Matching applications are collected first and removed
        /// after the inner loop, so site.Applications is not changed while it is being enumerated.
        /// All sites are saved with a single CommitChanges.
        /// </summary>
        private static void RemoveVDirIIS7(string path)
        {

            using (var serverManager = new Microsoft.Web.Administration.ServerManager())
            {
                foreach (var site in serverManager.Sites)
                {
                    var applicationsToRemove = new List<Microsoft.Web.Administration.Application>();
                    foreach (var app in site.Applications)
                    {
                        if (IsAppInSiteRootIIS7(app))
                        {
                            continue;
                        }

                        path = path.TrimEnd(Path.DirectorySeparatorChar);
                        var found = app.VirtualDirectories.Any(v => PhysPathEquals(path, v.PhysicalPath));
                        if (found)
                        {
                            applicationsToRemove.Add(app);
                        }
                    }

                    foreach (var app in applicationsToRemove)
                    {
                        site.Applications.Remove(app);
                    }
                }

                serverManager.CommitChanges();

            }
        }

        /// <summary>
        /// Function specific to setup/config interface
        /// </summary>
        internal static void CreateVDir(long siteId, string physPath, string configName, string vdirNameOverride, string basePhysPath)
        {

            // Without an override, configName must be non-empty because its first character is
            // upper-cased and then passed through GetAdaxesVDirName. Upper-casing changes only
            // names that match no enum member, because a match ignores case and is replaced by the
            // enum's spelling: 'portal' becomes 'Portal' unless it is a member name.
            var iisVDirName = vdirNameOverride;
            if (string.IsNullOrEmpty(iisVDirName))
            {
                var iisVDirNameChars = configName.ToCharArray();
                iisVDirNameChars[0] = char.ToUpperInvariant(iisVDirNameChars[0]);
                iisVDirName = GetAdaxesVDirName(new string(iisVDirNameChars));
            }
            CreateVDirRaw(siteId, physPath, iisVDirName, basePhysPath);

        }

        /// <summary>
        /// Creates a virtual directory named exactly vdirName in site siteId that points at
        /// physPath; basePhysPath identifies an existing virtual directory whose application pool
        /// or settings are reused.
        /// </summary>
        internal static void CreateVDirRaw(long siteId, string physPath, string vdirName, string basePhysPath)
        {
            if (IsIISAdsAvailable)
            {
                CreateVDirIIS6(siteId, physPath, vdirName, basePhysPath);
            }
            else
            {
                CreateVDirIIS7(siteId, physPath, vdirName, basePhysPath);
            }
        }

        /// <summary>
        /// Uses the application pool of the first application with a virtual directory at
        /// basePhysPath, else the first pool whose managed runtime is v2.0, and throws when neither
        /// exists. In the site with siteId it then replaces any application at '/'+name with a new
        /// one at physPath in that pool, commits, writes the authentication, handler and directory
        /// browsing settings for its location, and commits again.
        /// </summary>
        private static void CreateVDirIIS7(long siteId, string physPath, string iisVDirName, string basePhysPath)
        {
            var aspPoolName = string.Empty;

            using (var serverManager = new Microsoft.Web.Administration.ServerManager())
            {

                var sites = serverManager.Sites;
                var application = (from s in sites
                                   from a in s.Applications
                                   where a.VirtualDirectories.Any(v => PhysPathEquals(v.PhysicalPath, basePhysPath))
                                   select a).FirstOrDefault();

                if (application != null)
                {
                    aspPoolName = application.ApplicationPoolName;
                }

                if (string.IsNullOrEmpty(aspPoolName))
                {
                    aspPoolName = serverManager.ApplicationPools.Where(pool => cmp.Equals(fwVersion, pool.ManagedRuntimeVersion))
                        .Select(pool => pool.Name).FirstOrDefault();
                }

                if (string.IsNullOrEmpty(aspPoolName))
                {
                    throw new InvalidOperationException(Strings.IISApplicationPoolNotFound);
                }

                var site = sites.Where(s => s.Id == siteId).FirstOrDefault();
                if (site == null)
                {
                    throw new InvalidOperationException(string.Format(ic, Strings.IISTargetSiteNotFoundTemplate, siteId));
                }

                var apps = site.Applications;

                // IIS 7 application paths begin with '/': 'Portal' becomes '/Portal'.
                var appPath = @"/" + iisVDirName;

                // An existing application at the same path, compared ignoring case, is removed
                // first, so Add creates it anew.
                application = apps.Where(a => cmp.Equals(appPath, a.Path)).FirstOrDefault();
                if (application != null)
                {
                    apps.Remove(application);
                }


                application = apps.Add(appPath, physPath);
                application.ApplicationPoolName = aspPoolName;
                serverManager.CommitChanges();

                var config = serverManager.GetApplicationHostConfiguration();
                var containerName = site.Name + application.Path;

                var section = config.GetSection(anonAuthPath, containerName);
                section[enabledAttrName] = true;

                section = config.GetSection(winAuthPath, containerName);
                section[enabledAttrName] = false;

                // Handlers get Read, Script and Execute access and directory browsing is turned
                // off, the same access the IIS 6 template sets.
                section = config.GetSection(@"system.webServer/handlers", containerName);
                section["accessPolicy"] = @"Read, Script, Execute";

                section = config.GetSection(@"system.webServer/directoryBrowse", containerName);
                section[enabledAttrName] = false;

                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// Looks first for a virtual directory of this site that is already mapped to basePhysPath;
        /// the first one found is copied under the site's ROOT with the new name, only its Path is
        /// changed to physPath, and the method returns. Otherwise a new virtual directory is built
        /// from a fixed set of properties. The site's ROOT must exist, or an
        /// InvalidOperationException is thrown.
        /// </summary>
        private static void CreateVDirIIS6(long siteId, string physPath, string iisVDirName, string basePhysPath)
        {
            var metabasePath = string.Format(ic, rootMetabasePathTemplate, IISW3SvcPath, siteId.ToString(ic));

            if (!DirectoryEntry.Exists(metabasePath))
            {
                throw new InvalidOperationException(string.Format(ic,
                    Strings.IISObjectNotFoundTemplate, metabasePath));
            }

            using (var siteEntry = new DirectoryEntry(metabasePath))
            {
                foreach (var vdir in EnumVDirsIIS6(siteEntry, basePhysPath))
                {
                    var newVDir = vdir.CopyTo(siteEntry, iisVDirName);
                    // With the property cache off, the new object's Path is read and written
                    // directly rather than through a local copy.
                    newVDir.UsePropertyCache = false;
                    newVDir.Properties[pathPropName][0] = physPath;
                    newVDir.CommitChanges();
                    siteEntry.CommitChanges();
                    return;
                }

                // Creating from template
                var appPoolValue = (from pool in EnumEntries(siteEntry.Parent.Parent)
                                    where cmp.Equals(IISAppPoolSchemaName, pool.SchemaClassName)
                                    select new { pool, p = pool.Properties } into a
                                    where a.p.Contains(managedRuntimeVersionPropName)
                                    select new { a, value = a.p[managedRuntimeVersionPropName].Value } into a
                                    where cmp.Equals(fwVersion, a.value)
                                    select new { a, pool = a.a.pool })
                                    .FirstOrDefault();

                // appPool stays null when no pool under W3SVC, reached as ROOT's parent's parent,
                // reports managedRuntimeVersion v2.0; AppPoolId is then not written.
                string appPool = null;
                if (appPoolValue != null)
                {
                    appPool = appPoolValue.pool.Name;
                }

                // A child of ROOT with the same name is removed only when it is itself a virtual
                // directory; any other kind of object with that name stops the creation with an
                // exception.
                var existingEntry = (from e in siteEntry.Children.OfType<DirectoryEntry>()
                                     where cmp.Equals(iisVDirName, e.Name)
                                     select e).FirstOrDefault();
                if (existingEntry != null)
                {
                    if (!cmp.Equals(existingEntry.SchemaClassName, IISVirtDirSchemaName))
                    {
                        throw new InvalidOperationException(
                            string.Format(ic, Strings.IISObjectAlreadyExistsTemplate, existingEntry.Name));
                    }

                    siteEntry.Children.Remove(existingEntry);
                    siteEntry.CommitChanges();
                }

                var vdirEntry = siteEntry.Children.Add(iisVDirName, IISVirtDirSchemaName);
                var props = vdirEntry.Properties;

                // Template settings: read, script and execute allowed, write and directory
                // browsing off, AuthNTLM on, default documents on, parent paths off; AppIsolated
                // is written as the literal value shown.
                props[pathPropName][0] = physPath;
                props[appFriendlyNamePropName][0] = iisVDirName;
                props[enableDirBrowsingPropName][0] = false;
                props[accessReadPropName][0] = true;
                props[accessExecutePropName][0] = true;
                props[accessWritePropName][0] = false;
                props[accessScriptPropName][0] = true;
                props[authNTLMPropName][0] = true;
                props[enableDefaultDocPropName][0] = true;
                props[defaultDocPropName][0] = @"default.aspx,default.htm,default.html,index.html";
                props[aspEnableParentPathsPropName][0] = false;
                props[appIsolatedPropName][0] = 2;

                if (!string.IsNullOrEmpty(appPool))
                {
                    props[appPoolIdPropName][0] = appPool;
                }

                // The new entry is committed before AppCreate is invoked on it, and the site is
                // committed last.
                vdirEntry.CommitChanges();
                vdirEntry.Invoke(appCreateMethodName, 1);
                siteEntry.CommitChanges();
            }
        }

        /// <summary>
        /// True when the virtual directory mapped to vdirPath is the root of the site with siteId.
        /// </summary>
        internal static bool IsSiteRoot(string vdirPath, long siteId)
        {
            if (IsIISAdsAvailable)
            {
                return IsSiteRootIIS6(vdirPath, siteId);
            }
            else
            {
                return IsSiteRootIIS7(vdirPath, siteId);
            }
        }

        /// <summary>
        /// Uses the first match across all sites: it counts as the root when its parent is an
        /// IIsWebServer whose ADsPath element 4 parses to siteId.
        /// </summary>
        private static bool IsSiteRootIIS6(string vdirPath, long siteId)
        {
            using (var w3svc = new DirectoryEntry(IISW3SvcPath))
            {
                var entry = EnumVDirsIIS6(w3svc, vdirPath).FirstOrDefault();
                if (entry == null)
                {
                    return false;
                }

                var parrent = entry.Parent;

                if (IISWebServerSchemaName.Equals(parrent.SchemaClassName, StringComparison.OrdinalIgnoreCase))
                {
                    var kuku = entry.Parent.Path.Split('/');
                    long electedSiteId;
                    if (long.TryParse(kuku[4], NumberStyles.Any, CultureInfo.InvariantCulture, out electedSiteId)
                        && siteId == electedSiteId)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Finds the first application in site siteId that has a virtual directory at vdirPath, and
        /// treats it as the root when its path is '/'.
        /// </summary>
        private static bool IsSiteRootIIS7(string vdirPath, long siteId)
        {

            using (var serverManager = new Microsoft.Web.Administration.ServerManager())
            {
                var app = serverManager.Sites.Where(aSite => aSite.Id == siteId)
                    .SelectMany(aSite => aSite.Applications,
                        (aSite, siteApp) => new { aSite, app = siteApp })
                    .SelectMany(a => a.app.VirtualDirectories, (a, vdir) => new { a, vdir })
                    .Where(a => PhysPathEquals(vdirPath, a.vdir.PhysicalPath))
                    .Select(a => a.a.app)
                    .FirstOrDefault();

                if (app == null)
                {
                    return false;
                }

                if (IsAppInSiteRootIIS7(app))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// An application path that is empty after trimming slashes and backslashes is the site
        /// root: '/' gives true, '/Portal' gives false, and null counts as empty.
        /// </summary>
        private static bool IsAppInSiteRootIIS7(Microsoft.Web.Administration.Application application)
        {
            return string.IsNullOrEmpty((application.Path ?? string.Empty).Trim('/', '\\'));
        }

        #endregion

        /// <summary>
        /// Returns the IIS name under which vdirPath is published, or an empty string for a site
        /// root or when nothing matches.
        /// </summary>
        internal static string GetVDirName(string vdirPath)
        {
            if (IsIISAdsAvailable)
            {
                return GetVDirNameIIS6(vdirPath);
            }

            return GetVDirNameIIS7(vdirPath);
        }

        /// <summary>
        /// IIS 6: the metabase Name of the first matching virtual directory, or empty when none
        /// matches or when the match is a site's ROOT.
        /// </summary>
        private static string GetVDirNameIIS6(string path)
        {
            using (var w3svc = new DirectoryEntry(IISW3SvcPath))
            {
                var entry = EnumVDirsIIS6(w3svc, path).FirstOrDefault();
                if (entry == null)
                {
                    return string.Empty;
                }

                if (IISWebServerSchemaName.Equals(entry.Parent.SchemaClassName, StringComparison.OrdinalIgnoreCase))
                {
                    return string.Empty;
                }

                return entry.Name;
            }
        }

        /// <summary>
        /// IIS 7: the path of the first matching application with slashes trimmed, so '/Portal'
        /// gives 'Portal' and the root '/' gives an empty string.
        /// </summary>
        private static string GetVDirNameIIS7(string path)
        {

            using (var serverManager = new Microsoft.Web.Administration.ServerManager())
            {
                var app = serverManager.Sites
                    .SelectMany(site => site.Applications,
                        (site, siteApp) => new { site, app = siteApp })
                    .SelectMany(a => a.app.VirtualDirectories, (a, vdir) => new { a, vdir })
                    .Where(a => PhysPathEquals(path, a.vdir.PhysicalPath))
                    .Select(a => a.a.app).FirstOrDefault();

                if (app == null)
                {
                    return string.Empty;
                }

                return app.Path.Trim('/', '\\');
            }


        }


        #region Combining Urls

        /// <summary>
        /// Builds the default.aspx URL at which vdirPath is served.
        /// </summary>
        internal static string GetUrl(string vdirPath)
        {
            if (IsIISAdsAvailable)
            {
                return GetUrlIIS6(vdirPath);
            }

            return GetUrlIIS7(vdirPath);
        }

        private static string GetUrlIIS6(string vdirPath)
        {
            var siteId = GetSiteIdIIS6(vdirPath);
            var metabasePath = string.Format(ic, rootMetabasePathTemplate, IISW3SvcPath, siteId.ToString(ic));
            if (!DirectoryEntry.Exists(metabasePath))
            {
                return null;
            }

            using (var entry = new DirectoryEntry(IISW3SvcPath))
            {
                var vdir = EnumVDirsIIS6(entry, vdirPath).FirstOrDefault();
                if (vdir == null)
                {
                    return null;
                }

                var vdirName = vdir.Name;
                var parent = vdir.Parent;

                if (IISWebServerSchemaName.Equals(parent.SchemaClassName, StringComparison.OrdinalIgnoreCase))
                {
                    vdirName = string.Empty;
                }
                else
                {
                    parent = parent.Parent;
                }

                var iisProperties = parent.Properties;
                if (!iisProperties.Contains(serverBindingsPropName))
                {
                    return null;
                }

                var serverBindingsObject = iisProperties[serverBindingsPropName].Value;
                var serverBinding = serverBindingsObject as string;
                if (serverBinding != null)
                {
                    var url = ParseBindingForUrl(serverBinding);
                    url = Combine(url, vdirName);

                    return url;
                }

                var values = serverBindingsObject as object[];
                if (values != null)
                {
                    foreach (var value in values)
                    {
                        var bind = value as string;
                        if (bind == null)
                        {
                            continue;
                        }

                        var url = ParseBindingForUrl(bind);
                        url = Combine(url, vdirName);
                        return url;
                    }
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetUrlIIS7(string vdirPath)
        {
            // Returns an empty string, not null, when IIS7Helper.CheckIIS7 returns non-null.
            var iisResult = IIS7Helper.CheckIIS7();
            if (iisResult != null)
            {
                return string.Empty;
            }

            var url = IIS7Helper.GetUrlIIS7(vdirPath);
            return url;
        }

        internal static string Combine(string server, string config)
        {
            if (server == null || config == null)
            {
                return null;
            }

            var chars = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var path = server.Trim(chars) + '/' + config.Trim(chars) + '/';
            path = path.Trim(chars) + '/' + "default.aspx";
            return path;
        }

        internal static string ParseBindingForUrl(string binding)
        {
            var iisUrl = "http://";

            var host = BindingUtility.ParseIPInfoFromBindingInformation(binding, (int)BindingContents.HostHeader);
            if (string.IsNullOrEmpty(host) || "*".Equals(host))
            {
                var ipSection = BindingUtility.ParseIPInfoFromBindingInformation(binding, (int)BindingContents.IPAddress);
                IPAddress ipaddress;

                if (!IPAddress.TryParse(ipSection, out ipaddress))
                {
                    host = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
                }
                else
                {
                    var hostEntry = System.Net.Dns.GetHostEntry(ipaddress);
                    host = hostEntry.HostName;
                }
            }

            iisUrl += host;
            var port = BindingUtility.ParseIPInfoFromBindingInformation(binding, (int)BindingContents.Port);
            if (port != "80")
            {
                iisUrl += (":" + port);
            }

            iisUrl += "/";
            return iisUrl;
        }
        #endregion

        /// <summary>
        /// Bit values written to the IIS 6 AuthFlags metabase property; they are combined with | as
        /// in SetFormsAuthIIS6.
        /// </summary>
        [Flags]
        enum AuthFlags
        {
            AuthAnonymous = 0x00000001,
            AuthBasic = 0x00000002,
            AuthNTLM = 0x00000004
        }
    }
}
