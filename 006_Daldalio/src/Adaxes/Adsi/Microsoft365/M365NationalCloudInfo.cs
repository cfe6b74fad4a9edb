/*
 * Supplies the endpoints and Exchange PowerShell environment name for one Microsoft 365 national
 * cloud. The constructor picks one fixed set of six constants per cloud. The static converters map
 * between the interop cloud enum and AzureNationalCloud, so either type can select the set. Two of
 * the clouds leave the ExchangeIpPs URL null.
 */
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal class M365NationalCloudInfo
    {
        /// <summary>
        /// These are the default cloud's settings, and ExchangeIpPsUrl is null for this cloud.
        /// Because these are public const fields, their values are copied into every assembly that
        /// uses them at compile time, so changing one requires those assemblies to be rebuilt.
        /// </summary>
        public const string DefaultAuthUrl = "https://login.microsoftonline.com";
        public const string DefaultGraphApiUrl = "https://graph.microsoft.com";
        public const string DefaultExchangePSUrl = "https://outlook.office365.com/PowerShell-LiveID";
        public const string DefaultExchangeIpPsUrl = null;
        public const string DefaultExchangeAuthResourceUrl = "https://outlook.office365.com";
        public const string DefaultExchangePSEnvironment = "O365Default";

        /// <summary>
        /// Germany cloud settings. As with the default cloud, no ExchangeIpPs URL is set.
        /// </summary>
        public const string GermanyAuthUrl = "https://login.microsoftonline.de";
        public const string GermanyGraphApiUrl = "https://graph.microsoft.de";
        public const string GermanyExchangePSUrl = "https://outlook.office.de/PowerShell-LiveID";
        public const string GermanyExchangeIpPsUrl = null;
        public const string GermanyExchangeAuthResourceUrl = "https://outlook.office.de";
        public const string GermanyExchangePSEnvironment = "O365GermanyCloud";

        /// <summary>
        /// US Government GCC High settings. The auth URL is the same as the DoD one, so the auth
        /// URL alone cannot tell these two clouds apart.
        /// </summary>
        public const string USGccHighAuthUrl = "https://login.microsoftonline.us";
        public const string USGccHighGraphApiUrl = "https://graph.microsoft.us";
        public const string USGccHighExchangePSUrl = "https://outlook.office365.us/powershell-liveid";
        public const string USGccHighExchangeIpPsUrl = "https://ps.compliance.protection.office365.us/powershell-liveid";
        public const string USGccHighExchangeAuthResourceUrl = "https://outlook.office365.us";
        public const string USGccHighExchangePSEnvironment = "O365USGovGCCHigh";

        /// <summary>
        /// US Government DoD settings, with their own Graph, Exchange PowerShell, ExchangeIpPs and
        /// auth resource hosts.
        /// </summary>
        public const string USDodAuthUrl = "https://login.microsoftonline.us";
        public const string USDodGraphApiUrl = "https://dod-graph.microsoft.us";
        public const string USDodExchangePSUrl = "https://webmail.apps.mil/powershell-liveid";
        public const string USDodExchangeIpPsUrl = "https://l5.ps.compliance.protection.office365.us/powershell-liveid";
        public const string USDodExchangeAuthResourceUrl = "https://outlook-dod.office365.us";
        public const string USDodExchangePSEnvironment = "O365USGovDoD";

        /// <summary>
        /// China cloud settings. Here the Exchange PowerShell URL path ends in PowerShell rather
        /// than the PowerShell-LiveID path the other clouds use.
        /// </summary>
        public const string ChinaAuthUrl = "https://login.chinacloudapi.cn";
        public const string ChinaGraphApiUrl = "https://microsoftgraph.chinacloudapi.cn";
        public const string ChinaExchangePSUrl = "https://partner.outlook.cn/PowerShell";
        public const string ChinaExchangeIpPsUrl = "https://ps.compliance.protection.partner.outlook.cn/powershell-liveid";
        public const string ChinaExchangeAuthResourceUrl = "https://partner.outlook.cn";
        public const string ChinaExchangePSEnvironment = "O365China";

        /// <summary>
        /// All fields are readonly and set once by the constructor, so an instance never changes
        /// after it is created.
        /// </summary>
        private readonly ADM_M365NATIONALCLOUD_ENUM nationalCloud;
        private readonly string authUrl;
        private readonly string graphApiUrl;
        private readonly string exchangePSUrl;
        private readonly string exchangeIpPsUrl;
        private readonly string exchangePSEnvironment;
        private readonly string exchangeAuthResourceUrl;

        /// <summary>
        /// Each named case assigns every field from its own cloud's constants and returns. Any
        /// other enum value falls into the default branch, which uses the default cloud's URLs
        /// while NationalCloud still reports the value that was passed in.
        /// </summary>
        public M365NationalCloudInfo(ADM_M365NATIONALCLOUD_ENUM nationalCloud)
        {
            this.nationalCloud = nationalCloud;

            switch (nationalCloud)
            {
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_DEFAULT:
                    authUrl = DefaultAuthUrl;
                    graphApiUrl = DefaultGraphApiUrl;
                    exchangePSUrl = DefaultExchangePSUrl;
                    exchangeIpPsUrl = DefaultExchangeIpPsUrl;
                    exchangeAuthResourceUrl = DefaultExchangeAuthResourceUrl;
                    exchangePSEnvironment = DefaultExchangePSEnvironment;
                    return;
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_GERMANY:
                    authUrl = GermanyAuthUrl;
                    graphApiUrl = GermanyGraphApiUrl;
                    exchangePSUrl = GermanyExchangePSUrl;
                    exchangeIpPsUrl = GermanyExchangeIpPsUrl;
                    exchangeAuthResourceUrl = GermanyExchangeAuthResourceUrl;
                    exchangePSEnvironment = GermanyExchangePSEnvironment;
                    return;
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_USGOVGCCHIGH:
                    authUrl = USGccHighAuthUrl;
                    graphApiUrl = USGccHighGraphApiUrl;
                    exchangePSUrl = USGccHighExchangePSUrl;
                    exchangeIpPsUrl = USGccHighExchangeIpPsUrl;
                    exchangeAuthResourceUrl = USGccHighExchangeAuthResourceUrl;
                    exchangePSEnvironment = USGccHighExchangePSEnvironment;
                    return;
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_USGOVDOD:
                    authUrl = USDodAuthUrl;
                    graphApiUrl = USDodGraphApiUrl;
                    exchangePSUrl = USDodExchangePSUrl;
                    exchangeIpPsUrl = USDodExchangeIpPsUrl;
                    exchangeAuthResourceUrl = USDodExchangeAuthResourceUrl;
                    exchangePSEnvironment = USDodExchangePSEnvironment;
                    return;
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_CHINA:
                    authUrl = ChinaAuthUrl;
                    graphApiUrl = ChinaGraphApiUrl;
                    exchangePSUrl = ChinaExchangePSUrl;
                    exchangeIpPsUrl = ChinaExchangeIpPsUrl;
                    exchangeAuthResourceUrl = ChinaExchangeAuthResourceUrl;
                    exchangePSEnvironment = ChinaExchangePSEnvironment;
                    return;
                default:
                    authUrl = DefaultAuthUrl;
                    graphApiUrl = DefaultGraphApiUrl;
                    exchangePSUrl = DefaultExchangePSUrl;
                    exchangeIpPsUrl = DefaultExchangeIpPsUrl;
                    exchangeAuthResourceUrl = DefaultExchangeAuthResourceUrl;
                    return;
            }
        }

        /// <summary>
        /// Converts through ToM365Enum first, so an unrecognized AzureNationalCloud value ends up
        /// with the default cloud's full settings.
        /// </summary>
        public M365NationalCloudInfo(AzureNationalCloud nationalCloud) : this(ToM365Enum(nationalCloud))
        {
        }

        /// <summary>
        /// Returns the enum value the instance was built with, not a normalized one.
        /// </summary>
        public ADM_M365NATIONALCLOUD_ENUM NationalCloud
        {
            get { return nationalCloud; }
        }

        public string AuthUrl
        {
            get { return authUrl; }
        }

        public string GraphApiUrl
        {
            get { return graphApiUrl; }
        }

        public string ExchangePSUrl
        {
            get { return exchangePSUrl; }
        }

        /// <summary>
        /// Null for the default and Germany clouds.
        /// </summary>
        public string ExchangeIpPsUrl
        {
            get { return exchangeIpPsUrl; }
        }

        public string ExchangeAuthResourceUrl
        {
            get { return exchangeAuthResourceUrl; }
        }

        /// <summary>
        /// Set from the matching ExchangePSEnvironment constant in each named case.
        /// </summary>
        public string ExchangePSEnvironment
        {
            get { return exchangePSEnvironment; }
        }

        /// <summary>
        /// Maps the five known clouds one to one, and any other value returns
        /// AzureNationalCloud.Default. ToM365Enum is the inverse for those five, so a round trip
        /// such as USGOVDOD to USGovernmentDod and back returns the starting value.
        /// </summary>
        public static AzureNationalCloud ToAzureEnum(ADM_M365NATIONALCLOUD_ENUM m365Enum)
        {
            switch (m365Enum)
            {
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_DEFAULT:
                    return AzureNationalCloud.Default;
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_USGOVGCCHIGH:
                    return AzureNationalCloud.USGovernmentGccHigh;
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_USGOVDOD:
                    return AzureNationalCloud.USGovernmentDod;
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_GERMANY:
                    return AzureNationalCloud.Germany;
                case ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_CHINA:
                    return AzureNationalCloud.China;
            }

            return AzureNationalCloud.Default;
        }

        /// <summary>
        /// Unknown AzureNationalCloud values fall back to ADM_M365NATIONALCLOUD_DEFAULT, matching
        /// the fallback in ToAzureEnum.
        /// </summary>
        public static ADM_M365NATIONALCLOUD_ENUM ToM365Enum(AzureNationalCloud azureADEnum)
        {
            switch (azureADEnum)
            {
                case AzureNationalCloud.Default:
                    return ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_DEFAULT;
                case AzureNationalCloud.USGovernmentGccHigh:
                    return ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_USGOVGCCHIGH;
                case AzureNationalCloud.USGovernmentDod:
                    return ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_USGOVDOD;
                case AzureNationalCloud.Germany:
                    return ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_GERMANY;
                case AzureNationalCloud.China:
                    return ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_CHINA;
            }

            return ADM_M365NATIONALCLOUD_ENUM.ADM_M365NATIONALCLOUD_DEFAULT;
        }
    }
}
