namespace Daldalio.Adaxes.Adsi.Resources {
    internal partial class Microsoft365Strings {
        
        internal static string ServicePlan_DEFENDER_ENDPOINT_P1 {
            get {
                return ResourceManager.GetString("ServicePlan_DEFENDER_ENDPOINT_P1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DEFENDER_ENDPOINT_P1_EDU {
            get {
                return ResourceManager.GetString("ServicePlan_DEFENDER_ENDPOINT_P1_EDU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Defender_Threat_Intelligence {
            get {
                return ResourceManager.GetString("ServicePlan_Defender_Threat_Intelligence", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DESKLESSPACK {
            get {
                return ResourceManager.GetString("ServicePlan_DESKLESSPACK", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DESKLESSPACK_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_DESKLESSPACK_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DESKLESSWOFFPACK {
            get {
                return ResourceManager.GetString("ServicePlan_DESKLESSWOFFPACK", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DEVELOPERPACK {
            get {
                return ResourceManager.GetString("ServicePlan_DEVELOPERPACK", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DEVELOPERPACK_E5 {
            get {
                return ResourceManager.GetString("ServicePlan_DEVELOPERPACK_E5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DMENTERPRISE {
            get {
                return ResourceManager.GetString("ServicePlan_DMENTERPRISE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_AI_SERVICE_INSIGHTS {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_AI_SERVICE_INSIGHTS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ASSETMANAGEMENT {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ASSETMANAGEMENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_BUSCENTRAL_ADD_ENV_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_BUSCENTRAL_ADD_ENV_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_BUSCENTRAL_DB_CAPACITY {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_BUSCENTRAL_DB_CAPACITY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_BUSCENTRAL_ESSENTIAL {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_BUSCENTRAL_ESSENTIAL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_BUSCENTRAL_PREMIUM {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_BUSCENTRAL_PREMIUM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_BUSCENTRAL_TEAM_MEMBER {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_BUSCENTRAL_TEAM_MEMBER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_BUSINESS_MARKETING {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_BUSINESS_MARKETING", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CS_CHAT {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CS_CHAT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CS_CHAT_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CS_CHAT_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CS_MESSAGING_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CS_MESSAGING_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CS_OC_MESSAGING_VOICE_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CS_OC_MESSAGING_VOICE_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CS_OC_MESSAGING_VOICE_GOV_TEST {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CS_OC_MESSAGING_VOICE_GOV_TEST", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CUSTOMER_INSIGHTS_ATTACH {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CUSTOMER_INSIGHTS_ATTACH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CUSTOMER_INSIGHTS_BASE {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CUSTOMER_INSIGHTS_BASE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CUSTOMER_INSIGHTS_VIRAL {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CUSTOMER_INSIGHTS_VIRAL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CUSTOMER_SERVICE_PRO {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CUSTOMER_SERVICE_PRO", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CUSTOMER_VOICE_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CUSTOMER_VOICE_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_CUSTOMER_VOICE_BASE {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_CUSTOMER_VOICE_BASE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_CASE_MANAGEMENT {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_CASE_MANAGEMENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_CASE_MANAGEMENT_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_CASE_MANAGEMENT_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_CUSTOMER_SERVICE {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_CUSTOMER_SERVICE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_CUSTOMER_SERVICE_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_CUSTOMER_SERVICE_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_FIELD_SERVICE {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_FIELD_SERVICE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_FIELD_SERVICE_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_FIELD_SERVICE_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_P1_IW {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_P1_IW", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_PLAN1 {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_PLAN1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_PROJECT_SERVICE_AUTOMATION_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_PROJECT_SERVICE_AUTOMATION_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_RELATIONSHIP_SALES {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_RELATIONSHIP_SALES", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_SALES {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_SALES", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_SALES_CUSTOMERSERVICE {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_SALES_CUSTOMERSERVICE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_SALES_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_SALES_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_TEAM_MEMBERS {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_TEAM_MEMBERS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_ENTERPRISE_TEAM_MEMBERS_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_ENTERPRISE_TEAM_MEMBERS_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_FINANCE {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_FINANCE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_FINANCIALS_ACCOUNTANT_SKU {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_FINANCIALS_ACCOUNTANT_SKU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_FINANCIALS_BUSINESS_SKU {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_FINANCIALS_BUSINESS_SKU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_IOT_INTELLIGENCE_ADDL_MACHINES {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_IOT_INTELLIGENCE_ADDL_MACHINES", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_IOT_INTELLIGENCE_SCENARIO {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_IOT_INTELLIGENCE_SCENARIO", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_MARKETING_APP_ATTACH {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_MARKETING_APP_ATTACH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_MARKETING_APPLICATION_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_MARKETING_APPLICATION_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_MARKETING_CONTACT_ADDON_T3 {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_MARKETING_CONTACT_ADDON_T3", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_MARKETING_CONTACT_ADDON_T5 {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_MARKETING_CONTACT_ADDON_T5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_MARKETING_SANDBOX_APPLICATION_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_MARKETING_SANDBOX_APPLICATION_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dyn365_Operations_Activity {
            get {
                return ResourceManager.GetString("ServicePlan_Dyn365_Operations_Activity", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_PROJECT_OPERATIONS {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_PROJECT_OPERATIONS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_PROJECT_OPERATIONS_ATTACH {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_PROJECT_OPERATIONS_ATTACH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_REGULATORY_SERVICE {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_REGULATORY_SERVICE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_RETAIL {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_RETAIL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_RETAIL_TRIAL {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_RETAIL_TRIAL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_SALES_INSIGHTS {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_SALES_INSIGHTS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_SALES_PREMIUM {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_SALES_PREMIUM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_SCM {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_SCM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_SCM_ATTACH {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_SCM_ATTACH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYN365_TEAM_MEMBERS {
            get {
                return ResourceManager.GetString("ServicePlan_DYN365_TEAM_MEMBERS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_Business_Central_Essentials_Attach {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_Business_Central_Essentials_Attach", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_Customer_Service_Enterprise_admin_trial {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_Customer_Service_Enterprise_admin_trial", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_Customer_Service_Enterprise_viral_trial {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_Customer_Service_Enterprise_viral_trial", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_Field_Service_Enterprise_viral_trial {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_Field_Service_Enterprise_viral_trial", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_for_Operations {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_for_Operations", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_for_Operations_Devices {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_for_Operations_Devices", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_for_Operations_Sandbox_Tier2_SKU {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_for_Operations_Sandbox_Tier2_SKU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_for_Operations_Sandbox_Tier4_SKU {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_for_Operations_Sandbox_Tier4_SKU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_Guides_vTrial {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_Guides_vTrial", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_Hiring_SKU {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_Hiring_SKU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_Multi_app_ {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_Multi_app_", resourceCulture);
            }
        }
        
        internal static string ServicePlan_DYNAMICS_365_ONBOARDING_SKU {
            get {
                return ResourceManager.GetString("ServicePlan_DYNAMICS_365_ONBOARDING_SKU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_Sales_Field_Service_and_Customer_Service_Partner_Sandbox {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_Sales_Field_Service_and_Customer_Service_Partner_Sandbox", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Dynamics_365_Sales_Premium_Viral_Trial {
            get {
                return ResourceManager.GetString("ServicePlan_Dynamics_365_Sales_Premium_Viral_Trial", resourceCulture);
            }
        }
        
        internal static string ServicePlan_E3_VDA_only {
            get {
                return ResourceManager.GetString("ServicePlan_E3_VDA_only", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EMS {
            get {
                return ResourceManager.GetString("ServicePlan_EMS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EMS_EDU_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_EMS_EDU_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EMS_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_EMS_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EMSPREMIUM {
            get {
                return ResourceManager.GetString("ServicePlan_EMSPREMIUM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EMSPREMIUM_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_EMSPREMIUM_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EMSPREMIUM_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_EMSPREMIUM_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPACK {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPACK", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPACK_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPACK_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPACK_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPACK_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPACK_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPACK_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPACK_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPACK_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPACK_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPACK_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPACKPLUS_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPACKPLUS_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPACKPLUS_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPACKPLUS_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPACKWITHOUTPROPLUS_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPACKWITHOUTPROPLUS_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPREMIUM {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPREMIUM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPREMIUM_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPREMIUM_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPREMIUM_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPREMIUM_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPREMIUM_NOPBIPBX_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPREMIUM_NOPBIPBX_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPREMIUM_NOPSTNCONF {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPREMIUM_NOPSTNCONF", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPREMIUM_NOPSTNCONF_NOPBI_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPREMIUM_NOPSTNCONF_NOPBI_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEPREMIUM_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEPREMIUM_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_ENTERPRISEWITHSCAL {
            get {
                return ResourceManager.GetString("ServicePlan_ENTERPRISEWITHSCAL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EOP_ENTERPRISE {
            get {
                return ResourceManager.GetString("ServicePlan_EOP_ENTERPRISE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EOP_ENTERPRISE_PREMIUM {
            get {
                return ResourceManager.GetString("ServicePlan_EOP_ENTERPRISE_PREMIUM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EQUIVIO_ANALYTICS {
            get {
                return ResourceManager.GetString("ServicePlan_EQUIVIO_ANALYTICS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EQUIVIO_ANALYTICS_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_EQUIVIO_ANALYTICS_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGE_ANALYTICS {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGE_ANALYTICS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGE_S_ESSENTIALS {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGE_S_ESSENTIALS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGEARCHIVE {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGEARCHIVE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGEARCHIVE_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGEARCHIVE_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGEDESKLESS {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGEDESKLESS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGEENTERPRISE {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGEENTERPRISE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGEENTERPRISE_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGEENTERPRISE_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGEESSENTIALS {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGEESSENTIALS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGESTANDARD {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGESTANDARD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGESTANDARD_ALUMNI {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGESTANDARD_ALUMNI", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGESTANDARD_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGESTANDARD_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGESTANDARD_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGESTANDARD_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXCHANGETELCO {
            get {
                return ResourceManager.GetString("ServicePlan_EXCHANGETELCO", resourceCulture);
            }
        }
        
        internal static string ServicePlan_EXPERTS_ON_DEMAND {
            get {
                return ResourceManager.GetString("ServicePlan_EXPERTS_ON_DEMAND", resourceCulture);
            }
        }
        
        internal static string ServicePlan_FLOW_BUSINESS_PROCESS {
            get {
                return ResourceManager.GetString("ServicePlan_FLOW_BUSINESS_PROCESS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_FLOW_BUSINESS_PROCESS_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_FLOW_BUSINESS_PROCESS_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_FLOW_FREE {
            get {
                return ResourceManager.GetString("ServicePlan_FLOW_FREE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_FLOW_P1 {
            get {
                return ResourceManager.GetString("ServicePlan_FLOW_P1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_FLOW_P2 {
            get {
                return ResourceManager.GetString("ServicePlan_FLOW_P2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_FLOW_PER_USER {
            get {
                return ResourceManager.GetString("ServicePlan_FLOW_PER_USER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_FLOW_PER_USER_DEPT {
            get {
                return ResourceManager.GetString("ServicePlan_FLOW_PER_USER_DEPT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_FLOW_PER_USER_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_FLOW_PER_USER_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_FORMS_PRO {
            get {
                return ResourceManager.GetString("ServicePlan_FORMS_PRO", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Forms_Pro_AddOn {
            get {
                return ResourceManager.GetString("ServicePlan_Forms_Pro_AddOn", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Forms_Pro_USL {
            get {
                return ResourceManager.GetString("ServicePlan_Forms_Pro_USL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_GUIDES_USER {
            get {
                return ResourceManager.GetString("ServicePlan_GUIDES_USER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_IDENTITY_THREAT_PROTECTION {
            get {
                return ResourceManager.GetString("ServicePlan_IDENTITY_THREAT_PROTECTION", resourceCulture);
            }
        }
        
        internal static string ServicePlan_IDENTITY_THREAT_PROTECTION_FOR_EMS_E5 {
            get {
                return ResourceManager.GetString("ServicePlan_IDENTITY_THREAT_PROTECTION_FOR_EMS_E5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_INFOPROTECTION_P2 {
            get {
                return ResourceManager.GetString("ServicePlan_INFOPROTECTION_P2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_INFORMATION_PROTECTION_COMPLIANCE {
            get {
                return ResourceManager.GetString("ServicePlan_INFORMATION_PROTECTION_COMPLIANCE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Intelligent_Content_Services {
            get {
                return ResourceManager.GetString("ServicePlan_Intelligent_Content_Services", resourceCulture);
            }
        }
        
        internal static string ServicePlan_INTUNE_A {
            get {
                return ResourceManager.GetString("ServicePlan_INTUNE_A", resourceCulture);
            }
        }
        
        internal static string ServicePlan_INTUNE_A_D {
            get {
                return ResourceManager.GetString("ServicePlan_INTUNE_A_D", resourceCulture);
            }
        }
        
        internal static string ServicePlan_INTUNE_A_D_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_INTUNE_A_D_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_INTUNE_A_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_INTUNE_A_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_INTUNE_A_VL_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_INTUNE_A_VL_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_INTUNE_EDU {
            get {
                return ResourceManager.GetString("ServicePlan_INTUNE_EDU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_INTUNE_SMB {
            get {
                return ResourceManager.GetString("ServicePlan_INTUNE_SMB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_IT_ACADEMY_AD {
            get {
                return ResourceManager.GetString("ServicePlan_IT_ACADEMY_AD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_KAIZALA_STANDARD {
            get {
                return ResourceManager.GetString("ServicePlan_KAIZALA_STANDARD", resourceCulture);
            }
        }
    }
}
