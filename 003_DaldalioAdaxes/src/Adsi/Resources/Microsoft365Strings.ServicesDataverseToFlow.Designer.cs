namespace Daldalio.Adaxes.Adsi.Resources {
    internal partial class Microsoft365Strings {
        
        internal static string Service_DATAVERSE_POWERAPPS_PER_APP_NEW {
            get {
                return ResourceManager.GetString("Service_DATAVERSE_POWERAPPS_PER_APP_NEW", resourceCulture);
            }
        }
        
        internal static string Service_DDYN365_CDS_DYN_P2 {
            get {
                return ResourceManager.GetString("Service_DDYN365_CDS_DYN_P2", resourceCulture);
            }
        }
        
        internal static string Service_Defender_for_Iot_Enterprise {
            get {
                return ResourceManager.GetString("Service_Defender_for_Iot_Enterprise", resourceCulture);
            }
        }
        
        internal static string Service_Deskless {
            get {
                return ResourceManager.GetString("Service_Deskless", resourceCulture);
            }
        }
        
        internal static string Service_DV_PowerPages_Authenticated_User {
            get {
                return ResourceManager.GetString("Service_DV_PowerPages_Authenticated_User", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_AI_SERVICE_INSIGHTS {
            get {
                return ResourceManager.GetString("Service_DYN365_AI_SERVICE_INSIGHTS", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_BUSCENTRAL_DB_CAPACITY {
            get {
                return ResourceManager.GetString("Service_DYN365_BUSCENTRAL_DB_CAPACITY", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_BUSCENTRAL_ENVIRONMENT {
            get {
                return ResourceManager.GetString("Service_DYN365_BUSCENTRAL_ENVIRONMENT", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_BUSCENTRAL_ESSENTIALS_ATTACH {
            get {
                return ResourceManager.GetString("Service_DYN365_BUSCENTRAL_ESSENTIALS_ATTACH", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_BUSCENTRAL_PREMIUM {
            get {
                return ResourceManager.GetString("Service_DYN365_BUSCENTRAL_PREMIUM", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_BUSINESS_Marketing {
            get {
                return ResourceManager.GetString("Service_DYN365_BUSINESS_Marketing", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_CCI_BOTS {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_CCI_BOTS", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_DEV_VIRAL {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_DEV_VIRAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_DYN_APPS {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_DYN_APPS", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_FINANCE {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_FINANCE", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_FOR_PROJECT_GCC_P5 {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_FOR_PROJECT_GCC_P5", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_FOR_PROJECT_P1 {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_FOR_PROJECT_P1", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_FORMS_PRO {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_FORMS_PRO", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_GUIDES {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_GUIDES", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_O365_F1 {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_O365_F1", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_O365_F1_GCC {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_O365_F1_GCC", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_O365_P1 {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_O365_P1", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_O365_P1_GCC {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_O365_P1_GCC", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_O365_P2 {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_O365_P2", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_O365_P2_GCC {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_O365_P2_GCC", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_O365_P3 {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_O365_P3", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_O365_P3_GCC {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_O365_P3_GCC", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_P1 {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_P1", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_P1_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_P1_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_P2 {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_P2", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_P2_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_P2_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_PROJECT {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_PROJECT", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_PROJECT_GCC {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_PROJECT_GCC", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_RETAIL {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_RETAIL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_SUPPLYCHAINMANAGEMENT {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_SUPPLYCHAINMANAGEMENT", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CDS_VIRAL {
            get {
                return ResourceManager.GetString("Service_DYN365_CDS_VIRAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_CHAT {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_CHAT", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_CHAT_FPA {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_CHAT_FPA", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_CHAT_FPA_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_CHAT_FPA_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_CHAT_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_CHAT_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_ENTERPRISE_VIRAL_TRIAL {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_ENTERPRISE_VIRAL_TRIAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_MESSAGING_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_MESSAGING_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_MESSAGING_TPS {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_MESSAGING_TPS", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_MESSAGING_TPS_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_MESSAGING_TPS_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_MESSAGING_VIRAL_TRIAL {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_MESSAGING_VIRAL_TRIAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_VOICE {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_VOICE", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_VOICE_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_VOICE_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CS_VOICE_VIRAL_TRIAL {
            get {
                return ResourceManager.GetString("Service_DYN365_CS_VOICE_VIRAL_TRIAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CUSTOMER_INSIGHTS_BASE {
            get {
                return ResourceManager.GetString("Service_DYN365_CUSTOMER_INSIGHTS_BASE", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CUSTOMER_INSIGHTS_ENGAGEMENT_INSIGHTS_BASE {
            get {
                return ResourceManager.GetString("Service_DYN365_CUSTOMER_INSIGHTS_ENGAGEMENT_INSIGHTS_BASE", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CUSTOMER_INSIGHTS_ENGAGEMENT_INSIGHTS_BASE_TRIAL {
            get {
                return ResourceManager.GetString("Service_DYN365_CUSTOMER_INSIGHTS_ENGAGEMENT_INSIGHTS_BASE_TRIAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CUSTOMER_INSIGHTS_VIRAL {
            get {
                return ResourceManager.GetString("Service_DYN365_CUSTOMER_INSIGHTS_VIRAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_CUSTOMER_SERVICE_PRO {
            get {
                return ResourceManager.GetString("Service_DYN365_CUSTOMER_SERVICE_PRO", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_CASE_MANAGEMENT {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_CASE_MANAGEMENT", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_CASE_MANAGEMENT_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_CASE_MANAGEMENT_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_CUSTOMER_SERVICE {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_CUSTOMER_SERVICE", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_CUSTOMER_SERVICE_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_CUSTOMER_SERVICE_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_FIELD_SERVICE {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_FIELD_SERVICE", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_FIELD_SERVICE_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_FIELD_SERVICE_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_P1 {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_P1", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_P1_IW {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_P1_IW", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_PROJECT_SERVICE_AUTOMATION_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_PROJECT_SERVICE_AUTOMATION_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_RELATIONSHIP_SALES {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_RELATIONSHIP_SALES", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_SALES {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_SALES", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_SALES_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_SALES_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_Enterprise_Talent_Attract_Activity {
            get {
                return ResourceManager.GetString("Service_DYN365_Enterprise_Talent_Attract_Activity", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_Enterprise_Talent_Attract_TeamMember {
            get {
                return ResourceManager.GetString("Service_DYN365_Enterprise_Talent_Attract_TeamMember", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_Enterprise_Talent_Onboard_Activity {
            get {
                return ResourceManager.GetString("Service_DYN365_Enterprise_Talent_Onboard_Activity", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_Enterprise_Talent_Onboard_TeamMember {
            get {
                return ResourceManager.GetString("Service_DYN365_Enterprise_Talent_Onboard_TeamMember", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_TEAM_MEMBERS {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_TEAM_MEMBERS", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_ENTERPRISE_TEAM_MEMBERS_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_ENTERPRISE_TEAM_MEMBERS_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_FINANCIALS_ACCOUNTANT {
            get {
                return ResourceManager.GetString("Service_DYN365_FINANCIALS_ACCOUNTANT", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_FINANCIALS_BUSINESS {
            get {
                return ResourceManager.GetString("Service_DYN365_FINANCIALS_BUSINESS", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_FINANCIALS_TEAM_MEMBERS {
            get {
                return ResourceManager.GetString("Service_DYN365_FINANCIALS_TEAM_MEMBERS", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_FP_ACC_PROTECTION {
            get {
                return ResourceManager.GetString("Service_DYN365_FP_ACC_PROTECTION", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_FP_LOSS_PREVENTION {
            get {
                return ResourceManager.GetString("Service_DYN365_FP_LOSS_PREVENTION", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_FP_PURCH_PROTECTION {
            get {
                return ResourceManager.GetString("Service_DYN365_FP_PURCH_PROTECTION", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_FS_ENTERPRISE_VIRAL_TRIAL {
            get {
                return ResourceManager.GetString("Service_DYN365_FS_ENTERPRISE_VIRAL_TRIAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_IOM {
            get {
                return ResourceManager.GetString("Service_DYN365_IOM", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_IOM_USER {
            get {
                return ResourceManager.GetString("Service_DYN365_IOM_USER", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_MARKETING_50K_CONTACT_ADDON {
            get {
                return ResourceManager.GetString("Service_DYN365_MARKETING_50K_CONTACT_ADDON", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_MARKETING_APP {
            get {
                return ResourceManager.GetString("Service_DYN365_MARKETING_APP", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_MARKETING_APPLICATION_ADDON {
            get {
                return ResourceManager.GetString("Service_DYN365_MARKETING_APPLICATION_ADDON", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_MARKETING_MSE_USER {
            get {
                return ResourceManager.GetString("Service_DYN365_MARKETING_MSE_USER", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_MARKETING_SANDBOX_APPLICATION_ADDON {
            get {
                return ResourceManager.GetString("Service_DYN365_MARKETING_SANDBOX_APPLICATION_ADDON", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_MARKETING_USER {
            get {
                return ResourceManager.GetString("Service_DYN365_MARKETING_USER", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_REGULATORY_SERVICE {
            get {
                return ResourceManager.GetString("Service_DYN365_REGULATORY_SERVICE", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_RETAIL {
            get {
                return ResourceManager.GetString("Service_DYN365_RETAIL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_RETAIL_Activity {
            get {
                return ResourceManager.GetString("Service_DYN365_RETAIL_Activity", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_RETAIL_DEVICE {
            get {
                return ResourceManager.GetString("Service_DYN365_RETAIL_DEVICE", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_RETAIL_TRIAL {
            get {
                return ResourceManager.GetString("Service_DYN365_RETAIL_TRIAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_SALES_ENTERPRISE_VIRAL_TRIAL {
            get {
                return ResourceManager.GetString("Service_DYN365_SALES_ENTERPRISE_VIRAL_TRIAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_SALES_INSIGHTS {
            get {
                return ResourceManager.GetString("Service_DYN365_SALES_INSIGHTS", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_SALES_INSIGHTS_VIRAL_TRIAL {
            get {
                return ResourceManager.GetString("Service_DYN365_SALES_INSIGHTS_VIRAL_TRIAL", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_SALES_PRO {
            get {
                return ResourceManager.GetString("Service_DYN365_SALES_PRO", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_SALES_PRO_GOV {
            get {
                return ResourceManager.GetString("Service_DYN365_SALES_PRO_GOV", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_TALENT_ENTERPRISE {
            get {
                return ResourceManager.GetString("Service_DYN365_TALENT_ENTERPRISE", resourceCulture);
            }
        }
        
        internal static string Service_DYN365_TEAM_MEMBERS {
            get {
                return ResourceManager.GetString("Service_DYN365_TEAM_MEMBERS", resourceCulture);
            }
        }
        
        internal static string Service_DYN365BC_MS_INVOICING {
            get {
                return ResourceManager.GetString("Service_DYN365BC_MS_INVOICING", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_HCM_Trial {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_HCM_Trial", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_Operations {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_Operations", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_Operations_Activity {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_Operations_Activity", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_Operations_Sandbox_Tier2 {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_Operations_Sandbox_Tier2", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_Operations_Sandbox_Tier4 {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_Operations_Sandbox_Tier4", resourceCulture);
            }
        }
        
        internal static string Service_DYNAMICS_365_FOR_OPERATIONS_TEAM_MEMBERS {
            get {
                return ResourceManager.GetString("Service_DYNAMICS_365_FOR_OPERATIONS_TEAM_MEMBERS", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_OperationsDevices {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_OperationsDevices", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_Retail {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_Retail", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_Retail_Team_members {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_Retail_Team_members", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_Talent_Activity {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_Talent_Activity", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_for_Talent_Team_members {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_for_Talent_Team_members", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_Hiring_Free_PLAN {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_Hiring_Free_PLAN", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_Onboarding_Free_PLAN {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_Onboarding_Free_PLAN", resourceCulture);
            }
        }
        
        internal static string Service_Dynamics_365_Talent_Onboard {
            get {
                return ResourceManager.GetString("Service_Dynamics_365_Talent_Onboard", resourceCulture);
            }
        }
        
        internal static string Service_DYNB365_CSI_VIRAL_TRIAL {
            get {
                return ResourceManager.GetString("Service_DYNB365_CSI_VIRAL_TRIAL", resourceCulture);
            }
        }
        
        internal static string Service_EducationAnalyticsP1 {
            get {
                return ResourceManager.GetString("Service_EducationAnalyticsP1", resourceCulture);
            }
        }
        
        internal static string Service_Entra_Identity_Governance {
            get {
                return ResourceManager.GetString("Service_Entra_Identity_Governance", resourceCulture);
            }
        }
        
        internal static string Service_EOP_ENTERPRISE {
            get {
                return ResourceManager.GetString("Service_EOP_ENTERPRISE", resourceCulture);
            }
        }
        
        internal static string Service_EOP_ENTERPRISE_PREMIUM {
            get {
                return ResourceManager.GetString("Service_EOP_ENTERPRISE_PREMIUM", resourceCulture);
            }
        }
        
        internal static string Service_EQUIVIO_ANALYTICS {
            get {
                return ResourceManager.GetString("Service_EQUIVIO_ANALYTICS", resourceCulture);
            }
        }
        
        internal static string Service_EQUIVIO_ANALYTICS_GOV {
            get {
                return ResourceManager.GetString("Service_EQUIVIO_ANALYTICS_GOV", resourceCulture);
            }
        }
        
        internal static string Service_ERP_TRIAL_INSTANCE {
            get {
                return ResourceManager.GetString("Service_ERP_TRIAL_INSTANCE", resourceCulture);
            }
        }
        
        internal static string Service_EXCEL_PREMIUM {
            get {
                return ResourceManager.GetString("Service_EXCEL_PREMIUM", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_ANALYTICS {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_ANALYTICS", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_ANALYTICS_GOV {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_ANALYTICS_GOV", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_B_STANDARD {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_B_STANDARD", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_FOUNDATION_GOV {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_FOUNDATION_GOV", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_L_STANDARD {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_L_STANDARD", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_ARCHIVE {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_ARCHIVE", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_ARCHIVE_ADDON {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_ARCHIVE_ADDON", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_DESKLESS {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_DESKLESS", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_DESKLESS_GOV {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_DESKLESS_GOV", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_ENTERPRISE {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_ENTERPRISE", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_ENTERPRISE_GOV {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_ENTERPRISE_GOV", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_ESSENTIALS {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_ESSENTIALS", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_FOUNDATION {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_FOUNDATION", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_FOUNDATION_GOV {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_FOUNDATION_GOV", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_FOUNDATION_PBI_PREMIUM_EM1_ADDON {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_FOUNDATION_PBI_PREMIUM_EM1_ADDON", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_STANDARD {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_STANDARD", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_STANDARD_GOV {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_STANDARD_GOV", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGE_S_STANDARD_MIDMARKET {
            get {
                return ResourceManager.GetString("Service_EXCHANGE_S_STANDARD_MIDMARKET", resourceCulture);
            }
        }
        
        internal static string Service_EXCHANGEONLINE_MULTIGEO {
            get {
                return ResourceManager.GetString("Service_EXCHANGEONLINE_MULTIGEO", resourceCulture);
            }
        }
        
        internal static string Service_EXPERTS_ON_DEMAND {
            get {
                return ResourceManager.GetString("Service_EXPERTS_ON_DEMAND", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_BUSINESS_PROCESS {
            get {
                return ResourceManager.GetString("Service_FLOW_BUSINESS_PROCESS", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_BUSINESS_PROCESS_GCC {
            get {
                return ResourceManager.GetString("Service_FLOW_BUSINESS_PROCESS_GCC", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_CCI_BOTS {
            get {
                return ResourceManager.GetString("Service_FLOW_CCI_BOTS", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_CUSTOMER_SERVICE_PRO {
            get {
                return ResourceManager.GetString("Service_FLOW_CUSTOMER_SERVICE_PRO", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_DEV_VIRAL {
            get {
                return ResourceManager.GetString("Service_FLOW_DEV_VIRAL", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_DYN_APPS {
            get {
                return ResourceManager.GetString("Service_FLOW_DYN_APPS", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_DYN_APPS_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_DYN_APPS_GOV", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_DYN_P2 {
            get {
                return ResourceManager.GetString("Service_FLOW_DYN_P2", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_DYN_P2_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_DYN_P2_GOV", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_DYN_TEAM {
            get {
                return ResourceManager.GetString("Service_FLOW_DYN_TEAM", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_DYN_TEAM_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_DYN_TEAM_GOV", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_FOR_IOM_USL {
            get {
                return ResourceManager.GetString("Service_FLOW_FOR_IOM_USL", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_FOR_PROJECT {
            get {
                return ResourceManager.GetString("Service_FLOW_FOR_PROJECT", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_FOR_PROJECT_GCC {
            get {
                return ResourceManager.GetString("Service_FLOW_FOR_PROJECT_GCC", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_FOR_PROJECT_GOV {
            get {
                return ResourceManager.GetString("Service_FLOW_FOR_PROJECT_GOV", resourceCulture);
            }
        }
        
        internal static string Service_FLOW_FORMS_PRO {
            get {
                return ResourceManager.GetString("Service_FLOW_FORMS_PRO", resourceCulture);
            }
        }
    }
}
