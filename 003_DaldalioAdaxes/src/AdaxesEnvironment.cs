using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.Security.Principal;
using System.Threading;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// Defines the class that has information about the Adaxes Solution in which it is placed and some static methods.
    /// </summary>
    public static class AdaxesEnvironment
    {
        #region constants

        /// <summary>
        /// Used as a folder name in the data directory paths, so changing it moves where existing
        /// data is looked for.
        /// </summary>
        private const string company = "Daldalio"; //Do not localize. For internal purposes only
        private const string productDirectoryName = "Adaxes"; //Do not localize. For internal purposes only
        private const string websiteUrl = "https://www.vendor.example"; //Do not localize. For internal purposes only
        private const string waysToBuyUrl = "https://www.vendor.example/purchase_ways_to_buy.htm"; //Do not localize. For internal purposes only
        private const string restApiOverviewUrl = "https://www.vendor.example/sdk/ApiDocumentation.RESTApi"; //Do not localize. For internal purposes only
        private const string serverSideScriptingUrl = "https://www.vendor.example/sdk/ServerSideScripting"; //Do not localize. For internal purposes only

        #endregion

        #region Private static members

        /// <summary>
        /// One lock guards all lazily computed fields below, so first-time initialisations of
        /// different values run one at a time.
        /// </summary>
        private static readonly object objectLock = new object();

        private static string companyName;
        private static string productName;
        private static string localApplicationDataDirectory;
        private static string tempApplicationDataDirectory;
        private static bool localApplicationDataDirectoryExists;
        private static bool tempApplicationDataDirectoryExists;
        private static string commonApplicationDataDirectory;

        private static string currentComputerDnsFullyQualifiedName;
        private static string currentDomain;

        #endregion

        #region Public static properties

        /// <summary>
        /// Gets the company's full name taken from the "AssemblyCompanyAttribute" attribute.
        /// </summary>
        /// <returns>
        /// The value of the "AssemblyCompanyAttribute" attribute found in the currently running assembly; otherwise, null.
        /// </returns>
        public static string CompanyNameFull
        {
            get
            {
                // Double-checked lazy load: the unlocked test skips the lock once set. If the
                // attribute is absent the field stays null and every call retakes the lock and
                // retries.
                if (companyName == null)
                {
                    lock (objectLock)
                    {
                        if (companyName == null)
                        {
                            var attribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
                            if (attribute != null)
                            {
                                companyName = attribute.Company;
                            }
                        }
                    }
                }
                return companyName;
            }
        }

        /// <summary>
        /// Gets the company's name "Daldalio".
        /// </summary>
        /// <returns>
        /// The company's name "Daldalio".
        /// </returns>
        public static string CompanyName
        {
            get { return company; }
        }

        /// <summary>
        /// Gets the product's name (for example, "Adaxes 3.0") taken from the "AssemblyProductAttribute" attribute.
        /// </summary>
        /// <returns>
        /// The value of the "AssemblyProductAttribute" attribute found in the currently running assembly; otherwise, null.
        /// </returns>
        public static string ProductName
        {
            get
            {
                // Same double-checked pattern as CompanyNameFull; a missing attribute leaves null
                // and the lookup repeats on each call.
                if (productName == null)
                {
                    lock (objectLock)
                    {
                        if (productName == null)
                        {
                            AssemblyProductAttribute attribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
                            if (attribute != null)
                            {
                                productName = attribute.Product;
                            }
                        }
                    }
                }
                return productName;
            }
        }

        /// <summary>
        /// Gets the DNS fully qualified name of the local computer.
        /// </summary>
        /// <returns>
        /// Returns the DNS fully qualified name of the local computer.
        /// For example, if the DNS name of local computer is "LCL_PC_NAME", and "domain.example" is the primary DNS suffix and the connection-specific suffix, 
        /// then this property will return "LCL_PC_NAME.domain.example".
        /// </returns>
        public static string CurrentComputerDnsFullyQualifiedName
        {
            get
            {
                if (currentComputerDnsFullyQualifiedName == null)
                {
                    // There is no second null test inside the lock, so racing threads may each
                    // query the name; the last write wins with the same value.
                    lock (objectLock)
                    {
                        string value = SafeNativeMethods.GetComputerName(ComputerNameFormat.DnsFullyQualified);
                        // The barrier keeps the store of the fetched string from being reordered
                        // ahead of its computation, so readers outside the lock never see a
                        // half-published value.
                        Thread.MemoryBarrier();
                        currentComputerDnsFullyQualifiedName = value;
                    }
                }
                return currentComputerDnsFullyQualifiedName;
            }
		}

        /// <summary>
        /// Gets the DNS based domain name to which the computer belongs.
        /// If the primary DNS name does not match an existing domain name, or if the computer is offline, the returned value will be an empty string.
        /// </summary>
        /// <returns>
        /// Returns the domain name.
        /// </returns>
        public static string CurrentDomain
        {
            get
            {
                if (currentDomain == null)
                {
                    lock (objectLock)
                    {
                        // Passing null asks for the local computer's domain. An empty result is
                        // still non-null, so it is cached and never re-queried.
                        string value = SafeNativeMethods.GetComputerDomainName(null);
                        Thread.MemoryBarrier();
                        currentDomain = value;
                    }
                }
                return currentDomain;
            }
        }

        /// <summary>
        /// Gets the name of the user, who is currently logged into Windows.
        /// </summary>
        /// <returns>
        /// Username of the current user.
        /// </returns>
        public static string CurrentUsername
        {
            get
            {
                string sAMAccountName;
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                if (identity != null)
                {
                    // The identity holds an OS token handle, so it is disposed as soon as its name
                    // has been read.
                    using (identity)
                    {
                        sAMAccountName = identity.Name;
                    }
                }
                else
                {
                    return Strings.Unknown;
                }
                return sAMAccountName;
            }
        }

        /// <summary>
        /// Gets the Adaxes' website URL.
        /// </summary>
        /// <returns>
        /// Adaxes' website URL.
        /// </returns>
        public static string WebsiteUrl
        {
            get
            {
                return websiteUrl;
            }
        }

        /// <summary>
        /// Gets the URL of Ways to Buy page on Adaxes web site
        /// </summary>
        public static string WaysToBuyUrl
        {
            get { return waysToBuyUrl; }
        }

        public static string RestApiOverviewUrl
        {
            get { return restApiOverviewUrl; }
        }

        public static string ServerSideScriptingUrl
        {
            get { return serverSideScriptingUrl; }
        }

        /// <summary>
        /// Gets the version number of the currently running assembly. 
        /// </summary>
        /// <returns>
        /// The version of the currently running assembly.
        /// </returns>
        public static Version Version
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        private static string VersionMajor
        {
            get
            {
                return Version.ToString(1);
            }
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Gets the path to the Adaxes' folder within Common Application Data folder. 
        /// For Windows Vista: C:\ProgramData\Daldalio\Adaxes 2.0 for all users. For Windows XP/Windows 2003: C:\Documents And Settings\All Users\Application Data\Daldalio\Adaxes 2.0 
        /// </summary>
        /// <returns>
        /// The path to the Adaxes' folder within Common Application Data folder.
        /// </returns>
        public static string GetCommonApplicationDataDirectory()
        {
            if (commonApplicationDataDirectory == null)
            {
                lock (objectLock)
                {
                    if (commonApplicationDataDirectory == null)
                    {
                        // For major version 3 this ends in "...\Daldalio\Adaxes 3", with no
                        // trailing separator, unlike the local and temp paths.
                        commonApplicationDataDirectory =
                       Path.Combine(
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), company),
                        productDirectoryName + ' ' + VersionMajor);
                    }
                }
            }
            return commonApplicationDataDirectory;
        }

        /// <summary>
        /// Gets the path to the Adaxes's folder within Local Application Data folder. The folder is created if createIfNotExist is true.
        /// </summary>
        /// <returns>
        /// The path to the Adaxes's folder within Local Application Data folder.
        /// </returns>
        public static string GetLocalApplicationDataDirectory(bool createIfNotExist)
        {
            object lockObj;
            bool lockTaken = false;
            if (localApplicationDataDirectory == null)
            {
                lockObj = objectLock;
                try
                {
                    Monitor.Enter(lockObj, ref lockTaken);
                    if (localApplicationDataDirectory == null)
                    {
                        // The trailing empty element makes the path end with a backslash. For
                        // major 3: "<LocalAppData>\Daldalio\Adaxes 3\".
                        localApplicationDataDirectory = string.Join("\\", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), company, productDirectoryName + ' ' + VersionMajor, string.Empty);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObj);
                    }
                }
            }

            // The exists flag is set only after a successful create, so a failed CreateDirectory
            // throws and is retried on the next call.
            if (createIfNotExist && !localApplicationDataDirectoryExists)
            {
                lockObj = objectLock;
                lockTaken = false;
                try
                {
                    Monitor.Enter(lockObj, ref lockTaken);
                    if (!localApplicationDataDirectoryExists)
                    {
                        if (!System.IO.Directory.Exists(localApplicationDataDirectory))
                        {
                            System.IO.Directory.CreateDirectory(localApplicationDataDirectory);
                        }
                        localApplicationDataDirectoryExists = true;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObj);
                    }
                }
            }
            return localApplicationDataDirectory;
        }

        /// <summary>
        /// Gets product name and version
        /// </summary>
        /// <param name="includeCommercialVersion">Include commercial version like "3.1 Build 2007102710 StarterPack limited by 5 computers" or not.</param>
        /// <param name="includeAppVersion">Include version number of aplication (for example, 3.1.3198.0) or not</param>
        /// <returns>Product name and version</returns>
        public static string GetProductNameAndVersion(bool includeCommercialVersion, bool includeAppVersion)
        {
            // If ProductName is null the builder starts empty, and the result holds only the
            // requested version parts.
            var sb = new StringBuilder(ProductName);
            if (includeCommercialVersion || includeAppVersion)
            {
                var assembly = Assembly.GetExecutingAssembly();

                if (includeCommercialVersion)
                {
                    object[] attributes = assembly.GetCustomAttributes(typeof(CommercialVersionAttribute), false);
                    // With no CommercialVersionAttribute on the assembly, the commercial part is
                    // skipped silently.
                    if (attributes != null && attributes.Length > 0)
                    {
                        sb.Append(" ");
                        sb.Append(((CommercialVersionAttribute)attributes[0]).Version);
                    }
                }
                if (includeAppVersion)
                {
                    sb.Append(" (v.");
                    sb.Append(assembly.GetName().Version);
                    sb.Append(")");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets the path to the Adaxes' folder within Temp folder of current user. 
        /// </summary>
        /// <returns>
        /// The path to the Adaxes' folder within Temp folder.
        /// </returns>
        public static string GetTempApplicationDataDirectory(bool createIfNotExist)
        {
            object lockObj;
            bool lockTaken = false;
            if (tempApplicationDataDirectory == null)
            {
                lockObj = objectLock;
                try
                {
                    Monitor.Enter(lockObj, ref lockTaken);
                    if (tempApplicationDataDirectory == null)
                    {
                        // GetTempPath already ends with a backslash, so this join yields a doubled
                        // separator after the temp folder; the result still ends with one.
                        tempApplicationDataDirectory = string.Join("\\", Path.GetTempPath(), company, productDirectoryName + ' ' + VersionMajor, string.Empty);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObj);
                    }
                }
            }

            // Same lazy-create rule as the local folder: the flag is set only after the directory
            // exists.
            if (createIfNotExist && !tempApplicationDataDirectoryExists)
            {
                lockObj = objectLock;
                lockTaken = false;
                try
                {
                    Monitor.Enter(lockObj, ref lockTaken);
                    if (!tempApplicationDataDirectoryExists)
                    {
                        if (!System.IO.Directory.Exists(tempApplicationDataDirectory))
                        {
                            System.IO.Directory.CreateDirectory(tempApplicationDataDirectory);
                        }
                        tempApplicationDataDirectoryExists = true;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(lockObj);
                    }
                }
            }
            return tempApplicationDataDirectory;
        }

        #endregion
    }
}
