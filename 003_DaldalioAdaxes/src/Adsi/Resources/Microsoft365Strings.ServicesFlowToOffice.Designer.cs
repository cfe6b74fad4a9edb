namespace Daldalio.Adaxes.Adsi.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Microsoft365Strings {
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_P1.
        /// </summary>
        internal static string Service_FLOW_O365_P1 {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_P1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_P1_GCCHIGH.
        /// </summary>
        internal static string Service_FLOW_O365_P1_GCCHIGH {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_P1_GCCHIGH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_P1_GOV.
        /// </summary>
        internal static string Service_FLOW_O365_P1_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_P1_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_P2.
        /// </summary>
        internal static string Service_FLOW_O365_P2 {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_P2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_P2_GOV.
        /// </summary>
        internal static string Service_FLOW_O365_P2_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_P2_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_P3.
        /// </summary>
        internal static string Service_FLOW_O365_P3 {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_P3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_P3_GCCHIGH.
        /// </summary>
        internal static string Service_FLOW_O365_P3_GCCHIGH {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_P3_GCCHIGH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_P3_GOV.
        /// </summary>
        internal static string Service_FLOW_O365_P3_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_P3_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_S1.
        /// </summary>
        internal static string Service_FLOW_O365_S1 {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_S1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_S1_GCCHIGH.
        /// </summary>
        internal static string Service_FLOW_O365_S1_GCCHIGH {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_S1_GCCHIGH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_O365_S1_GOV.
        /// </summary>
        internal static string Service_FLOW_O365_S1_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_O365_S1_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_P1.
        /// </summary>
        internal static string Service_FLOW_P1 {
            get {
                return ResourceManager.GetString("Service_FLOW_P1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_P1_GOV.
        /// </summary>
        internal static string Service_FLOW_P1_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_P1_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_P2.
        /// </summary>
        internal static string Service_FLOW_P2 {
            get {
                return ResourceManager.GetString("Service_FLOW_P2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_P2_VIRAL.
        /// </summary>
        internal static string Service_FLOW_P2_VIRAL {
            get {
                return ResourceManager.GetString("Service_FLOW_P2_VIRAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_P2_VIRAL_REAL.
        /// </summary>
        internal static string Service_FLOW_P2_VIRAL_REAL {
            get {
                return ResourceManager.GetString("Service_FLOW_P2_VIRAL_REAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_PERUSER_APP_DEV_USAGE_BASED.
        /// </summary>
        internal static string Service_Flow_Per_APP {
            get {
                return ResourceManager.GetString("Service_Flow_Per_APP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_PERUSER_APP_DEV_USAGE_BASED_GCC.
        /// </summary>
        internal static string Service_Flow_Per_APP_GCC {
            get {
                return ResourceManager.GetString("Service_Flow_Per_APP_GCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_PERUSER_APP_IWTRIAL.
        /// </summary>
        internal static string Service_Flow_Per_APP_IWTRIAL {
            get {
                return ResourceManager.GetString("Service_Flow_Per_APP_IWTRIAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_PER_USER.
        /// </summary>
        internal static string Service_FLOW_PER_USER {
            get {
                return ResourceManager.GetString("Service_FLOW_PER_USER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_PER_USER_GCC.
        /// </summary>
        internal static string Service_FLOW_PER_USER_GCC {
            get {
                return ResourceManager.GetString("Service_FLOW_PER_USER_GCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_POWERAPPS_PER_USER.
        /// </summary>
        internal static string Service_Flow_PowerApps_PerUser {
            get {
                return ResourceManager.GetString("Service_Flow_PowerApps_PerUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_POWERAPPS_PER_USER_GCC.
        /// </summary>
        internal static string Service_Flow_PowerApps_PerUser_GCC {
            get {
                return ResourceManager.GetString("Service_Flow_PowerApps_PerUser_GCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_SALES_PRO.
        /// </summary>
        internal static string Service_FLOW_SALES_PRO {
            get {
                return ResourceManager.GetString("Service_FLOW_SALES_PRO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_SALES_PRO_GOV.
        /// </summary>
        internal static string Service_FLOW_SALES_PRO_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_SALES_PRO_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_VIRTUAL_AGENT_BASE.
        /// </summary>
        internal static string Service_FLOW_VIRTUAL_AGENT_BASE {
            get {
                return ResourceManager.GetString("Service_FLOW_VIRTUAL_AGENT_BASE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_Virtual_Agent_Base_Gov.
        /// </summary>
        internal static string Service_FLOW_Virtual_Agent_Base_Gov {
            get {
                return ResourceManager.GetString("Service_FLOW_Virtual_Agent_Base_Gov", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_VIRTUAL_AGENT_USL.
        /// </summary>
        internal static string Service_FLOW_VIRTUAL_AGENT_USL {
            get {
                return ResourceManager.GetString("Service_FLOW_VIRTUAL_AGENT_USL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FLOW_Virtual_Agent_Usl_Gov.
        /// </summary>
        internal static string Service_Flow_Virtual_Agent_Usl_Gov {
            get {
                return ResourceManager.GetString("Service_Flow_Virtual_Agent_Usl_Gov", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_GOV_E1.
        /// </summary>
        internal static string Service_FORMS_GOV_E1 {
            get {
                return ResourceManager.GetString("Service_FORMS_GOV_E1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_GOV_E3.
        /// </summary>
        internal static string Service_FORMS_GOV_E3 {
            get {
                return ResourceManager.GetString("Service_FORMS_GOV_E3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_GOV_E5.
        /// </summary>
        internal static string Service_FORMS_GOV_E5 {
            get {
                return ResourceManager.GetString("Service_FORMS_GOV_E5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_GOV_F1.
        /// </summary>
        internal static string Service_FORMS_GOV_F1 {
            get {
                return ResourceManager.GetString("Service_FORMS_GOV_F1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_PLAN_E1.
        /// </summary>
        internal static string Service_FORMS_PLAN_E1 {
            get {
                return ResourceManager.GetString("Service_FORMS_PLAN_E1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_PLAN_E1_AR_GCCHIGH.
        /// </summary>
        internal static string Service_FORMS_PLAN_E1_AR_GCCHIGH {
            get {
                return ResourceManager.GetString("Service_FORMS_PLAN_E1_AR_GCCHIGH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_PLAN_E3.
        /// </summary>
        internal static string Service_FORMS_PLAN_E3 {
            get {
                return ResourceManager.GetString("Service_FORMS_PLAN_E3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_PLAN_E5.
        /// </summary>
        internal static string Service_FORMS_PLAN_E5 {
            get {
                return ResourceManager.GetString("Service_FORMS_PLAN_E5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_PLAN_E5_AR_GCCHIGH.
        /// </summary>
        internal static string Service_FORMS_PLAN_E5_AR_GCCHIGH {
            get {
                return ResourceManager.GetString("Service_FORMS_PLAN_E5_AR_GCCHIGH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_PLAN_K.
        /// </summary>
        internal static string Service_FORMS_PLAN_K {
            get {
                return ResourceManager.GetString("Service_FORMS_PLAN_K", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_PLAN_K_AR_GCCHIGH.
        /// </summary>
        internal static string Service_FORMS_PLAN_K_AR_GCCHIGH {
            get {
                return ResourceManager.GetString("Service_FORMS_PLAN_K_AR_GCCHIGH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FORMS_PRO.
        /// </summary>
        internal static string Service_FORMS_PRO {
            get {
                return ResourceManager.GetString("Service_FORMS_PRO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_AddOn.
        /// </summary>
        internal static string Service_Forms_Pro_AddOn {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_AddOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_CE.
        /// </summary>
        internal static string Service_Forms_Pro_CE {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_CE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_Customer_Insights.
        /// </summary>
        internal static string Service_Forms_Pro_Customer_Insights {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_Customer_Insights", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_FS.
        /// </summary>
        internal static string Service_Forms_Pro_FS {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_FS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_FS_GCC.
        /// </summary>
        internal static string Service_Forms_Pro_FS_GCC {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_FS_GCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_Marketing.
        /// </summary>
        internal static string Service_Forms_Pro_Marketing {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_Marketing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_Marketing_App.
        /// </summary>
        internal static string Service_Forms_Pro_Marketing_App {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_Marketing_App", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_PS_GCC.
        /// </summary>
        internal static string Service_Forms_Pro_PS_GCC {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_PS_GCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_Relationship_Sales.
        /// </summary>
        internal static string Service_Forms_Pro_Relationship_Sales {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_Relationship_Sales", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_SalesEnt.
        /// </summary>
        internal static string Service_Forms_Pro_SalesEnt {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_SalesEnt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_SalesEnt_GCC.
        /// </summary>
        internal static string Service_Forms_Pro_SalesEnt_GCC {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_SalesEnt_GCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_Service.
        /// </summary>
        internal static string Service_Forms_Pro_Service {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_Service", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_Service_GCC.
        /// </summary>
        internal static string Service_Forms_Pro_Service_GCC {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_Service_GCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forms_Pro_USL.
        /// </summary>
        internal static string Service_Forms_Pro_USL {
            get {
                return ResourceManager.GetString("Service_Forms_Pro_USL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GRAPH_CONNECTORS_SEARCH_INDEX_COPILOT_DATA_OPTIONAL.
        /// </summary>
        internal static string Service_GRAPH_CONNECTORS_COPILOT {
            get {
                return ResourceManager.GetString("Service_GRAPH_CONNECTORS_COPILOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GRAPH_CONNECTORS_SEARCH_INDEX.
        /// </summary>
        internal static string Service_GRAPH_CONNECTORS_SEARCH_INDEX {
            get {
                return ResourceManager.GetString("Service_GRAPH_CONNECTORS_SEARCH_INDEX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GRAPH_CONNECTORS_SEARCH_INDEX_TOPICEXP.
        /// </summary>
        internal static string Service_GRAPH_CONNECTORS_SEARCH_INDEX_TOPICEXP {
            get {
                return ResourceManager.GetString("Service_GRAPH_CONNECTORS_SEARCH_INDEX_TOPICEXP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GUIDES.
        /// </summary>
        internal static string Service_GUIDES {
            get {
                return ResourceManager.GetString("Service_GUIDES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INFO_GOVERNANCE.
        /// </summary>
        internal static string Service_INFO_GOVERNANCE {
            get {
                return ResourceManager.GetString("Service_INFO_GOVERNANCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INFORMATION_BARRIERS.
        /// </summary>
        internal static string Service_INFORMATION_BARRIERS {
            get {
                return ResourceManager.GetString("Service_INFORMATION_BARRIERS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INSIDER_RISK.
        /// </summary>
        internal static string Service_INSIDER_RISK {
            get {
                return ResourceManager.GetString("Service_INSIDER_RISK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INSIDER_RISK_MANAGEMENT.
        /// </summary>
        internal static string Service_INSIDER_RISK_MANAGEMENT {
            get {
                return ResourceManager.GetString("Service_INSIDER_RISK_MANAGEMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INSIGHTS_BY_MYANALYTICS.
        /// </summary>
        internal static string Service_INSIGHTS_BY_MYANALYTICS {
            get {
                return ResourceManager.GetString("Service_INSIGHTS_BY_MYANALYTICS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intelligent_Content_Services.
        /// </summary>
        internal static string Service_Intelligent_Content_Services {
            get {
                return ResourceManager.GetString("Service_Intelligent_Content_Services", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intelligent_Content_Services_SPO.
        /// </summary>
        internal static string Service_Intelligent_Content_Services_SPO_type {
            get {
                return ResourceManager.GetString("Service_Intelligent_Content_Services_SPO_type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INTUNE_A.
        /// </summary>
        internal static string Service_INTUNE_A {
            get {
                return ResourceManager.GetString("Service_INTUNE_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INTUNE_A_GOV.
        /// </summary>
        internal static string Service_INTUNE_A_GOV {
            get {
                return ResourceManager.GetString("Service_INTUNE_A_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INTUNE_A_VL.
        /// </summary>
        internal static string Service_INTUNE_A_VL {
            get {
                return ResourceManager.GetString("Service_INTUNE_A_VL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intune_AdvancedEA.
        /// </summary>
        internal static string Service_Intune_AdvancedEA {
            get {
                return ResourceManager.GetString("Service_Intune_AdvancedEA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intune_Defender.
        /// </summary>
        internal static string Service_Intune_Defender {
            get {
                return ResourceManager.GetString("Service_Intune_Defender", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INTUNE_EDU.
        /// </summary>
        internal static string Service_INTUNE_EDU {
            get {
                return ResourceManager.GetString("Service_INTUNE_EDU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intune-EPM.
        /// </summary>
        internal static string Service_Intune_EPM {
            get {
                return ResourceManager.GetString("Service_Intune-EPM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Intune-MAMTunnel.
        /// </summary>
        internal static string Service_Intune_MAMTunnel {
            get {
                return ResourceManager.GetString("Service_Intune-MAMTunnel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INTUNE_O365.
        /// </summary>
        internal static string Service_INTUNE_O365 {
            get {
                return ResourceManager.GetString("Service_INTUNE_O365", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INTUNE_P2.
        /// </summary>
        internal static string Service_INTUNE_P2 {
            get {
                return ResourceManager.GetString("Service_INTUNE_P2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INTUNE_SMBIZ.
        /// </summary>
        internal static string Service_INTUNE_SMBIZ {
            get {
                return ResourceManager.GetString("Service_INTUNE_SMBIZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IT_ACADEMY_AD.
        /// </summary>
        internal static string Service_IT_ACADEMY_AD {
            get {
                return ResourceManager.GetString("Service_IT_ACADEMY_AD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to KAIZALA_O365_P1.
        /// </summary>
        internal static string Service_KAIZALA_O365_P1 {
            get {
                return ResourceManager.GetString("Service_KAIZALA_O365_P1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to KAIZALA_O365_P2.
        /// </summary>
        internal static string Service_KAIZALA_O365_P2 {
            get {
                return ResourceManager.GetString("Service_KAIZALA_O365_P2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to KAIZALA_O365_P3.
        /// </summary>
        internal static string Service_KAIZALA_O365_P3 {
            get {
                return ResourceManager.GetString("Service_KAIZALA_O365_P3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to KAIZALA_STANDALONE.
        /// </summary>
        internal static string Service_KAIZALA_STANDALONE {
            get {
                return ResourceManager.GetString("Service_KAIZALA_STANDALONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LOCKBOX_ENTERPRISE.
        /// </summary>
        internal static string Service_LOCKBOX_ENTERPRISE {
            get {
                return ResourceManager.GetString("Service_LOCKBOX_ENTERPRISE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LOCKBOX_ENTERPRISE_GOV.
        /// </summary>
        internal static string Service_LOCKBOX_ENTERPRISE_GOV {
            get {
                return ResourceManager.GetString("Service_LOCKBOX_ENTERPRISE_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M365_ADVANCED_AUDITING.
        /// </summary>
        internal static string Service_M365_ADVANCED_AUDITING {
            get {
                return ResourceManager.GetString("Service_M365_ADVANCED_AUDITING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M365_AUDIT_PLATFORM.
        /// </summary>
        internal static string Service_M365_AUDIT_PLATFORM {
            get {
                return ResourceManager.GetString("Service_M365_AUDIT_PLATFORM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M365_COPILOT_APPS.
        /// </summary>
        internal static string Service_M365_COPILOT_APPS {
            get {
                return ResourceManager.GetString("Service_M365_COPILOT_APPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M365_COPILOT_BUSINESS_CHAT.
        /// </summary>
        internal static string Service_M365_COPILOT_BUSINESS_CHAT {
            get {
                return ResourceManager.GetString("Service_M365_COPILOT_BUSINESS_CHAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M365_COPILOT_CONNECTORS.
        /// </summary>
        internal static string Service_M365_COPILOT_CONNECTORS {
            get {
                return ResourceManager.GetString("Service_M365_COPILOT_CONNECTORS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M365_COPILOT_INTELLIGENT_SEARCH.
        /// </summary>
        internal static string Service_M365_COPILOT_INTELLIGENT_SEARCH {
            get {
                return ResourceManager.GetString("Service_M365_COPILOT_INTELLIGENT_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M365_COPILOT_TEAMS.
        /// </summary>
        internal static string Service_M365_COPILOT_TEAMS {
            get {
                return ResourceManager.GetString("Service_M365_COPILOT_TEAMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M365_LIGHTHOUSE_CUSTOMER_PLAN1.
        /// </summary>
        internal static string Service_M365_LIGHTHOUSE_CUSTOMER_PLAN1 {
            get {
                return ResourceManager.GetString("Service_M365_LIGHTHOUSE_CUSTOMER_PLAN1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to M365_LIGHTHOUSE_PARTNER_PLAN1.
        /// </summary>
        internal static string Service_M365_LIGHTHOUSE_PARTNER_PLAN1 {
            get {
                return ResourceManager.GetString("Service_M365_LIGHTHOUSE_PARTNER_PLAN1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCO_TEAMS_IW.
        /// </summary>
        internal static string Service_MCO_TEAMS_IW {
            get {
                return ResourceManager.GetString("Service_MCO_TEAMS_IW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCO_VIRTUAL_APPT.
        /// </summary>
        internal static string Service_MCO_VIRTUAL_APPT {
            get {
                return ResourceManager.GetString("Service_MCO_VIRTUAL_APPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOACBYOT_GCCHigh.
        /// </summary>
        internal static string Service_MCOACBYOT_GCCHigh {
            get {
                return ResourceManager.GetString("Service_MCOACBYOT_GCCHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOBASIC.
        /// </summary>
        internal static string Service_MCOBASIC {
            get {
                return ResourceManager.GetString("Service_MCOBASIC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOEV.
        /// </summary>
        internal static string Service_MCOEV {
            get {
                return ResourceManager.GetString("Service_MCOEV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOEV_GOV.
        /// </summary>
        internal static string Service_MCOEV_GOV {
            get {
                return ResourceManager.GetString("Service_MCOEV_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOEV_VIRTUALUSER.
        /// </summary>
        internal static string Service_MCOEV_VIRTUALUSER {
            get {
                return ResourceManager.GetString("Service_MCOEV_VIRTUALUSER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOEV_VIRTUALUSER_GOV.
        /// </summary>
        internal static string Service_MCOEV_VIRTUALUSER_GOV {
            get {
                return ResourceManager.GetString("Service_MCOEV_VIRTUALUSER_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOEVSMB.
        /// </summary>
        internal static string Service_MCOEVSMB {
            get {
                return ResourceManager.GetString("Service_MCOEVSMB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOFMC1.
        /// </summary>
        internal static string Service_MCOFMC1 {
            get {
                return ResourceManager.GetString("Service_MCOFMC1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOFREE.
        /// </summary>
        internal static string Service_MCOFREE {
            get {
                return ResourceManager.GetString("Service_MCOFREE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOIMP.
        /// </summary>
        internal static string Service_MCOIMP {
            get {
                return ResourceManager.GetString("Service_MCOIMP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOIMP_GOV.
        /// </summary>
        internal static string Service_MCOIMP_GOV {
            get {
                return ResourceManager.GetString("Service_MCOIMP_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOLITE.
        /// </summary>
        internal static string Service_MCOLITE {
            get {
                return ResourceManager.GetString("Service_MCOLITE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOMEETACPEA.
        /// </summary>
        internal static string Service_MCOMEETACPEA {
            get {
                return ResourceManager.GetString("Service_MCOMEETACPEA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOMEETADV.
        /// </summary>
        internal static string Service_MCOMEETADV {
            get {
                return ResourceManager.GetString("Service_MCOMEETADV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOMEETADV_AR_GCCHigh.
        /// </summary>
        internal static string Service_MCOMEETADV_AR_GCCHigh {
            get {
                return ResourceManager.GetString("Service_MCOMEETADV_AR_GCCHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOMEETADV_GOV.
        /// </summary>
        internal static string Service_MCOMEETADV_GOV {
            get {
                return ResourceManager.GetString("Service_MCOMEETADV_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOMEETBASIC.
        /// </summary>
        internal static string Service_MCOMEETBASIC {
            get {
                return ResourceManager.GetString("Service_MCOMEETBASIC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOMEETBASIC_GOV.
        /// </summary>
        internal static string Service_MCOMEETBASIC_GOV {
            get {
                return ResourceManager.GetString("Service_MCOMEETBASIC_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTN_PAYG_1.
        /// </summary>
        internal static string Service_MCOPSTN_PAYG_1 {
            get {
                return ResourceManager.GetString("Service_MCOPSTN_PAYG_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTN1.
        /// </summary>
        internal static string Service_MCOPSTN1 {
            get {
                return ResourceManager.GetString("Service_MCOPSTN1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTN1_GOV.
        /// </summary>
        internal static string Service_MCOPSTN1_GOV {
            get {
                return ResourceManager.GetString("Service_MCOPSTN1_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTN2.
        /// </summary>
        internal static string Service_MCOPSTN2 {
            get {
                return ResourceManager.GetString("Service_MCOPSTN2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTN3.
        /// </summary>
        internal static string Service_MCOPSTN3 {
            get {
                return ResourceManager.GetString("Service_MCOPSTN3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTN5.
        /// </summary>
        internal static string Service_MCOPSTN5 {
            get {
                return ResourceManager.GetString("Service_MCOPSTN5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTN6.
        /// </summary>
        internal static string Service_MCOPSTN6 {
            get {
                return ResourceManager.GetString("Service_MCOPSTN6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTN8.
        /// </summary>
        internal static string Service_MCOPSTN8 {
            get {
                return ResourceManager.GetString("Service_MCOPSTN8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTNC.
        /// </summary>
        internal static string Service_MCOPSTNC {
            get {
                return ResourceManager.GetString("Service_MCOPSTNC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOPSTNEAU.
        /// </summary>
        internal static string Service_MCOPSTNEAU {
            get {
                return ResourceManager.GetString("Service_MCOPSTNEAU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOSTANDARD.
        /// </summary>
        internal static string Service_MCOSTANDARD {
            get {
                return ResourceManager.GetString("Service_MCOSTANDARD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOSTANDARD_GOV.
        /// </summary>
        internal static string Service_MCOSTANDARD_GOV {
            get {
                return ResourceManager.GetString("Service_MCOSTANDARD_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOSTANDARD_MIDMARKET.
        /// </summary>
        internal static string Service_MCOSTANDARD_MIDMARKET {
            get {
                return ResourceManager.GetString("Service_MCOSTANDARD_MIDMARKET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCOVOICECONF.
        /// </summary>
        internal static string Service_MCOVOICECONF {
            get {
                return ResourceManager.GetString("Service_MCOVOICECONF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCS_BIZAPPS_CLOUD_FOR_SUSTAINABILITY_+.
        /// </summary>
        internal static string Service_MCS_BIZAPPS_CLOUD_FOR_SUSTAINABILITY_PLUS {
            get {
                return ResourceManager.GetString("Service_MCS_BIZAPPS_CLOUD_FOR_SUSTAINABILITY_PLUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCS_BizApps_Cloud_for_Sustainability_USL.
        /// </summary>
        internal static string Service_MCS_BizApps_Cloud_for_Sustainability_USL {
            get {
                return ResourceManager.GetString("Service_MCS_BizApps_Cloud_for_Sustainability_USL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MCS_BizApps_Cloud_for_Sustainability_vTrial.
        /// </summary>
        internal static string Service_MCS_BizApps_Cloud_for_Sustainability_vTrial {
            get {
                return ResourceManager.GetString("Service_MCS_BizApps_Cloud_for_Sustainability_vTrial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDE_LITE.
        /// </summary>
        internal static string Service_MDE_LITE {
            get {
                return ResourceManager.GetString("Service_MDE_LITE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDE_SMB.
        /// </summary>
        internal static string Service_MDE_SMB {
            get {
                return ResourceManager.GetString("Service_MDE_SMB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MDM_SALES_COLLABORATION.
        /// </summary>
        internal static string Service_MDM_SALES_COLLABORATION {
            get {
                return ResourceManager.GetString("Service_MDM_SALES_COLLABORATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MESH_AVATARS_ADDITIONAL_FOR_TEAMS.
        /// </summary>
        internal static string Service_MESH_AVATARS_ADDITIONAL_FOR_TEAMS {
            get {
                return ResourceManager.GetString("Service_MESH_AVATARS_ADDITIONAL_FOR_TEAMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MESH_AVATARS_FOR_TEAMS.
        /// </summary>
        internal static string Service_MESH_AVATARS_FOR_TEAMS {
            get {
                return ResourceManager.GetString("Service_MESH_AVATARS_FOR_TEAMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MESH_IMMERSIVE.
        /// </summary>
        internal static string Service_MESH_IMMERSIVE {
            get {
                return ResourceManager.GetString("Service_MESH_IMMERSIVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MESH_IMMERSIVE_FOR_TEAMS.
        /// </summary>
        internal static string Service_MESH_IMMERSIVE_FOR_TEAMS {
            get {
                return ResourceManager.GetString("Service_MESH_IMMERSIVE_FOR_TEAMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MFA_PREMIUM.
        /// </summary>
        internal static string Service_MFA_PREMIUM {
            get {
                return ResourceManager.GetString("Service_MFA_PREMIUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_APPLICATION_PROTECTION_AND_GOVERNANCE_A.
        /// </summary>
        internal static string Service_MICROSOFT_APPLICATION_PROTECTION_AND_GOVERNANCE_A {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_APPLICATION_PROTECTION_AND_GOVERNANCE_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_APPLICATION_PROTECTION_AND_GOVERNANCE_D.
        /// </summary>
        internal static string Service_MICROSOFT_APPLICATION_PROTECTION_AND_GOVERNANCE_D {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_APPLICATION_PROTECTION_AND_GOVERNANCE_D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_BUSINESS_CENTER.
        /// </summary>
        internal static string Service_MICROSOFT_BUSINESS_CENTER {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_BUSINESS_CENTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_COMMUNICATION_COMPLIANCE.
        /// </summary>
        internal static string Service_MICROSOFT_COMMUNICATION_COMPLIANCE {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_COMMUNICATION_COMPLIANCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_ECDN.
        /// </summary>
        internal static string Service_MICROSOFT_ECDN {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_ECDN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_LAYOUT.
        /// </summary>
        internal static string Service_MICROSOFT_LAYOUT {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_LAYOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_LAYOUT_IMPORT_TOOL.
        /// </summary>
        internal static string Service_MICROSOFT_LAYOUT_IMPORT_TOOL {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_LAYOUT_IMPORT_TOOL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_LOOP.
        /// </summary>
        internal static string Service_MICROSOFT_LOOP {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_LOOP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_REMOTE_ASSIST.
        /// </summary>
        internal static string Service_MICROSOFT_REMOTE_ASSIST {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_REMOTE_ASSIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_REMOTE_ASSIST_ATTACH.
        /// </summary>
        internal static string Service_MICROSOFT_REMOTE_ASSIST_ATTACH {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_REMOTE_ASSIST_ATTACH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_SEARCH.
        /// </summary>
        internal static string Service_MICROSOFT_SEARCH {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_SEARCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFT_SEARCH_GCCH.
        /// </summary>
        internal static string Service_MICROSOFT_SEARCH_GCCH {
            get {
                return ResourceManager.GetString("Service_MICROSOFT_SEARCH_GCCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft_Viva_Sales_PowerAutomate.
        /// </summary>
        internal static string Service_Microsoft_Viva_Sales_PowerAutomate {
            get {
                return ResourceManager.GetString("Service_Microsoft_Viva_Sales_PowerAutomate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft_Viva_Sales_PremiumTrial.
        /// </summary>
        internal static string Service_Microsoft_Viva_Sales_PremiumTrial {
            get {
                return ResourceManager.GetString("Service_Microsoft_Viva_Sales_PremiumTrial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFTBOOKINGS.
        /// </summary>
        internal static string Service_MICROSOFTBOOKINGS {
            get {
                return ResourceManager.GetString("Service_MICROSOFTBOOKINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFTENDPOINTDLP.
        /// </summary>
        internal static string Service_MICROSOFTENDPOINTDLP {
            get {
                return ResourceManager.GetString("Service_MICROSOFTENDPOINTDLP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MICROSOFTSTREAM.
        /// </summary>
        internal static string Service_MICROSOFTSTREAM {
            get {
                return ResourceManager.GetString("Service_MICROSOFTSTREAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MINECRAFT_EDUCATION_EDITION.
        /// </summary>
        internal static string Service_MINECRAFT_EDUCATION_EDITION {
            get {
                return ResourceManager.GetString("Service_MINECRAFT_EDUCATION_EDITION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MIP_S_CLP1.
        /// </summary>
        internal static string Service_MIP_S_CLP1 {
            get {
                return ResourceManager.GetString("Service_MIP_S_CLP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MIP_S_CLP2.
        /// </summary>
        internal static string Service_MIP_S_CLP2 {
            get {
                return ResourceManager.GetString("Service_MIP_S_CLP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MIP_S_Exchange.
        /// </summary>
        internal static string Service_MIP_S_Exchange {
            get {
                return ResourceManager.GetString("Service_MIP_S_Exchange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MIP_S_EXCHANGE_CO.
        /// </summary>
        internal static string Service_MIP_S_EXCHANGE_CO {
            get {
                return ResourceManager.GetString("Service_MIP_S_EXCHANGE_CO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ML_CLASSIFICATION.
        /// </summary>
        internal static string Service_ML_CLASSIFICATION {
            get {
                return ResourceManager.GetString("Service_ML_CLASSIFICATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MMR_P1.
        /// </summary>
        internal static string Service_MMR_P1 {
            get {
                return ResourceManager.GetString("Service_MMR_P1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MTP.
        /// </summary>
        internal static string Service_MTP {
            get {
                return ResourceManager.GetString("Service_MTP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MTRProManagement.
        /// </summary>
        internal static string Service_MTRProManagement {
            get {
                return ResourceManager.GetString("Service_MTRProManagement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MYANALYTICS_P2.
        /// </summary>
        internal static string Service_MYANALYTICS_P2 {
            get {
                return ResourceManager.GetString("Service_MYANALYTICS_P2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MYANALYTICS_P2_GOV.
        /// </summary>
        internal static string Service_MYANALYTICS_P2_GOV {
            get {
                return ResourceManager.GetString("Service_MYANALYTICS_P2_GOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NBENTERPRISE.
        /// </summary>
        internal static string Service_NBENTERPRISE {
            get {
                return ResourceManager.GetString("Service_NBENTERPRISE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NBPROFESSIONALFORCRM.
        /// </summary>
        internal static string Service_NBPROFESSIONALFORCRM {
            get {
                return ResourceManager.GetString("Service_NBPROFESSIONALFORCRM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NONPROFIT_PORTAL.
        /// </summary>
        internal static string Service_NONPROFIT_PORTAL {
            get {
                return ResourceManager.GetString("Service_NONPROFIT_PORTAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nucleus.
        /// </summary>
        internal static string Service_Nucleus {
            get {
                return ResourceManager.GetString("Service_Nucleus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to O365_SB_Relationship_Management.
        /// </summary>
        internal static string Service_O365_SB_Relationship_Management {
            get {
                return ResourceManager.GetString("Service_O365_SB_Relationship_Management", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OFFICE_BUSINESS.
        /// </summary>
        internal static string Service_OFFICE_BUSINESS {
            get {
                return ResourceManager.GetString("Service_OFFICE_BUSINESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OFFICE_FORMS_PLAN_2.
        /// </summary>
        internal static string Service_OFFICE_FORMS_PLAN_2 {
            get {
                return ResourceManager.GetString("Service_OFFICE_FORMS_PLAN_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OFFICE_FORMS_PLAN_3.
        /// </summary>
        internal static string Service_OFFICE_FORMS_PLAN_3 {
            get {
                return ResourceManager.GetString("Service_OFFICE_FORMS_PLAN_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OFFICE_PRO_PLUS_SUBSCRIPTION_SMBIZ.
        /// </summary>
        internal static string Service_OFFICE_PRO_PLUS_SUBSCRIPTION_SMBIZ {
            get {
                return ResourceManager.GetString("Service_OFFICE_PRO_PLUS_SUBSCRIPTION_SMBIZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OFFICE_PROPLUS_DEVICE.
        /// </summary>
        internal static string Service_OFFICE_PROPLUS_DEVICE {
            get {
                return ResourceManager.GetString("Service_OFFICE_PROPLUS_DEVICE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OFFICE_SHARED_COMPUTER_ACTIVATION.
        /// </summary>
        internal static string Service_OFFICE_SHARED_COMPUTER_ACTIVATION {
            get {
                return ResourceManager.GetString("Service_OFFICE_SHARED_COMPUTER_ACTIVATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OFFICEMOBILE_SUBSCRIPTION.
        /// </summary>
        internal static string Service_OFFICEMOBILE_SUBSCRIPTION {
            get {
                return ResourceManager.GetString("Service_OFFICEMOBILE_SUBSCRIPTION", resourceCulture);
            }
        }
    }
}
