namespace Daldalio.Adaxes.Adsi.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Microsoft365Strings {
        
        internal static string ServicePlan_STANDARDPACK {
            get {
                return ResourceManager.GetString("ServicePlan_STANDARDPACK", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STANDARDPACK_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_STANDARDPACK_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STANDARDPACK_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_STANDARDPACK_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STANDARDWOFFPACK {
            get {
                return ResourceManager.GetString("ServicePlan_STANDARDWOFFPACK", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STANDARDWOFFPACK_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_STANDARDWOFFPACK_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STANDARDWOFFPACK_IW_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_STANDARDWOFFPACK_IW_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STANDARDWOFFPACK_IW_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_STANDARDWOFFPACK_IW_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STANDARDWOFFPACK_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_STANDARDWOFFPACK_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STREAM {
            get {
                return ResourceManager.GetString("ServicePlan_STREAM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STREAM_P1 {
            get {
                return ResourceManager.GetString("ServicePlan_STREAM_P1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STREAM_P2 {
            get {
                return ResourceManager.GetString("ServicePlan_STREAM_P2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_STREAM_STORAGE {
            get {
                return ResourceManager.GetString("ServicePlan_STREAM_STORAGE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_TEAMS_COMMERCIAL_TRIAL {
            get {
                return ResourceManager.GetString("ServicePlan_TEAMS_COMMERCIAL_TRIAL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Teams_Ess {
            get {
                return ResourceManager.GetString("ServicePlan_Teams_Ess", resourceCulture);
            }
        }
        
        internal static string ServicePlan_TEAMS_ESSENTIALS_AAD {
            get {
                return ResourceManager.GetString("ServicePlan_TEAMS_ESSENTIALS_AAD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_TEAMS_EXPLORATORY {
            get {
                return ResourceManager.GetString("ServicePlan_TEAMS_EXPLORATORY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_TEAMS_FREE {
            get {
                return ResourceManager.GetString("ServicePlan_TEAMS_FREE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Teams_Premium__for_Departments_ {
            get {
                return ResourceManager.GetString("ServicePlan_Teams_Premium_(for_Departments)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_THREAT_INTELLIGENCE {
            get {
                return ResourceManager.GetString("ServicePlan_THREAT_INTELLIGENCE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_THREAT_INTELLIGENCE_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_THREAT_INTELLIGENCE_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_TOPIC_EXPERIENCES {
            get {
                return ResourceManager.GetString("ServicePlan_TOPIC_EXPERIENCES", resourceCulture);
            }
        }
        
        internal static string ServicePlan_TVM_Premium_Add_on {
            get {
                return ResourceManager.GetString("ServicePlan_TVM_Premium_Add_on", resourceCulture);
            }
        }
        
        internal static string ServicePlan_TVM_Premium_Standalone {
            get {
                return ResourceManager.GetString("ServicePlan_TVM_Premium_Standalone", resourceCulture);
            }
        }
        
        internal static string ServicePlan_UNIVERSAL_PRINT {
            get {
                return ResourceManager.GetString("ServicePlan_UNIVERSAL_PRINT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VIRTUAL_AGENT_BASE {
            get {
                return ResourceManager.GetString("ServicePlan_VIRTUAL_AGENT_BASE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VIRTUAL_AGENT_BASE_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_VIRTUAL_AGENT_BASE_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VIRTUAL_AGENT_USL {
            get {
                return ResourceManager.GetString("ServicePlan_VIRTUAL_AGENT_USL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VIRTUAL_AGENT_USL_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_VIRTUAL_AGENT_USL_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VISIO_PLAN1_DEPT {
            get {
                return ResourceManager.GetString("ServicePlan_VISIO_PLAN1_DEPT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VISIO_PLAN2_DEPT {
            get {
                return ResourceManager.GetString("ServicePlan_VISIO_PLAN2_DEPT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VISIOCLIENT {
            get {
                return ResourceManager.GetString("ServicePlan_VISIOCLIENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VISIOCLIENT_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_VISIOCLIENT_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VISIOCLIENT_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_VISIOCLIENT_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VISIOCLIENT_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_VISIOCLIENT_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VISIOONLINE_PLAN1 {
            get {
                return ResourceManager.GetString("ServicePlan_VISIOONLINE_PLAN1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VIVA {
            get {
                return ResourceManager.GetString("ServicePlan_VIVA", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Viva_Glint_Standalone {
            get {
                return ResourceManager.GetString("ServicePlan_Viva_Glint_Standalone", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Viva_Goals_User_led {
            get {
                return ResourceManager.GetString("ServicePlan_Viva_Goals_User_led", resourceCulture);
            }
        }
        
        internal static string ServicePlan_VIVA_LEARNING {
            get {
                return ResourceManager.GetString("ServicePlan_VIVA_LEARNING", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WACONEDRIVEENTERPRISE {
            get {
                return ResourceManager.GetString("ServicePlan_WACONEDRIVEENTERPRISE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WACONEDRIVESTANDARD {
            get {
                return ResourceManager.GetString("ServicePlan_WACONEDRIVESTANDARD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WACSHAREPOINTENT {
            get {
                return ResourceManager.GetString("ServicePlan_WACSHAREPOINTENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WACSHAREPOINTSTD {
            get {
                return ResourceManager.GetString("ServicePlan_WACSHAREPOINTSTD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WIN_DEF_ATP {
            get {
                return ResourceManager.GetString("ServicePlan_WIN_DEF_ATP", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WIN_ENT_E5 {
            get {
                return ResourceManager.GetString("ServicePlan_WIN_ENT_E5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WIN10_ENT_A3_FAC {
            get {
                return ResourceManager.GetString("ServicePlan_WIN10_ENT_A3_FAC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WIN10_ENT_A3_STU {
            get {
                return ResourceManager.GetString("ServicePlan_WIN10_ENT_A3_STU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WIN10_ENT_A5_FAC {
            get {
                return ResourceManager.GetString("ServicePlan_WIN10_ENT_A5_FAC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WIN10_PRO_ENT_SUB {
            get {
                return ResourceManager.GetString("ServicePlan_WIN10_PRO_ENT_SUB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WIN10_VDA_E3 {
            get {
                return ResourceManager.GetString("ServicePlan_WIN10_VDA_E3", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WIN10_VDA_E5 {
            get {
                return ResourceManager.GetString("ServicePlan_WIN10_VDA_E5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_Business_16_vCPU__64_GB__1_TB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_Business_16_vCPU,_64_GB,_1_TB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_Business_16_vCPU__64_GB__512_GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_Business_16_vCPU,_64_GB,_512_GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_2vCPU_4GB_128GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_2vCPU_4GB_128GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_2vCPU_4GB_256GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_2vCPU_4GB_256GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_2vCPU_4GB_64GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_2vCPU_4GB_64GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_2vCPU_8GB_128GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_2vCPU_8GB_128GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_2vCPU_8GB_256GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_2vCPU_8GB_256GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_4vCPU_16GB_128GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_4vCPU_16GB_128GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_4vCPU_16GB_256GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_4vCPU_16GB_256GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_4vCPU_16GB_512GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_4vCPU_16GB_512GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_8vCPU_32GB_128GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_8vCPU_32GB_128GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_8vCPU_32GB_256GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_8vCPU_32GB_256GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Windows_365_S_8vCPU_32GB_512GB {
            get {
                return ResourceManager.GetString("ServicePlan_Windows_365_S_8vCPU_32GB_512GB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WINDOWS_STORE {
            get {
                return ResourceManager.GetString("ServicePlan_WINDOWS_STORE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WINE5_GCC_COMPAT {
            get {
                return ResourceManager.GetString("ServicePlan_WINE5_GCC_COMPAT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Workload_Identities_Premium_CN {
            get {
                return ResourceManager.GetString("ServicePlan_Workload_Identities_Premium_CN", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WORKPLACE_ANALYTICS {
            get {
                return ResourceManager.GetString("ServicePlan_WORKPLACE_ANALYTICS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_WSFB_EDU_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_WSFB_EDU_FACULTY", resourceCulture);
            }
        }
    }
}
