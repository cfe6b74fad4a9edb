namespace Daldalio.Adaxes.Adsi.Resources {
    internal partial class Microsoft365Strings {
        
        internal static string ServicePlan_PBI_PREMIUM_PER_USER_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_PER_USER_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_PER_USER_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_PER_USER_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PHONESYSTEM_VIRTUALUSER {
            get {
                return ResourceManager.GetString("ServicePlan_PHONESYSTEM_VIRTUALUSER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PHONESYSTEM_VIRTUALUSER_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_PHONESYSTEM_VIRTUALUSER_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PHONESYSTEM_VIRTUALUSER_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_PHONESYSTEM_VIRTUALUSER_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PHONESYSTEM_VIRTUALUSER_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_PHONESYSTEM_VIRTUALUSER_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Apps_per_app_plan__1_app_or_portal__BD_Only_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Apps_per_app_plan_(1_app_or_portal)_BD_Only_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Automate_per_process {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Automate_per_process", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_INDIVIDUAL_USER {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_INDIVIDUAL_USER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_PRO {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_PRO", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_PRO_CE {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_PRO_CE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_PRO_DEPT {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_PRO_DEPT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_PRO_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_PRO_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_STANDALONE {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_STANDALONE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_STANDARD {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_STANDARD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_STANDARD_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_STANDARD_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWER_BI_STANDARD_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_POWER_BI_STANDARD_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T1_100_users_per_site_month_capacity_pack {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T1_100_users/per_site/month_capacity_pack" +
                        "", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T1_100_users_per_site_month_capacity_pack_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T1_100_users/per_site/month_capacity_pack_G" +
                        "CC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T1_100_users_per_site_month_capacity_pack_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T1_100_users/per_site/month_capacity_pack_U" +
                        "SGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T1_100_users_per_site_month_capacity_pack_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T1_100_users/per_site/month_capacity_pack_U" +
                        "SGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T2_CN_CN {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T2_CN_CN", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T2_min_100_units_100_users_per_site_month_capacity_pack {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T2_min_100_units_100_users/per_site/month_c" +
                        "apacity_pack", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T2_min_100_units_100_users_per_site_month_capacity_pack_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T2_min_100_units_100_users/per_site/month_c" +
                        "apacity_pack_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T2_min_100_units_100_users_per_site_month_capacity_pack_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T2_min_100_units_100_users/per_site/month_c" +
                        "apacity_pack_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T2_min_100_units_100_users_per_site_month_capacity_pack_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T2_min_100_units_100_users/per_site/month_c" +
                        "apacity_pack_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T3_CN_CN {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T3_CN_CN", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T3_min_1_000_units_100_users_per_site_month_capacity_pack {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T3_min_1,000_units_100_users/per_site/month" +
                        "_capacity_pack", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T3_min_1_000_units_100_users_per_site_month_capacity_pack_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T3_min_1,000_units_100_users/per_site/month" +
                        "_capacity_pack_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T3_min_1_000_units_100_users_per_site_month_capacity_pack_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T3_min_1,000_units_100_users/per_site/month" +
                        "_capacity_pack_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_authenticated_users_T3_min_1_000_units_100_users_per_site_month_capacity_pack_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_authenticated_users_T3_min_1,000_units_100_users/per_site/month" +
                        "_capacity_pack_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Power_Pages_vTrial_for_Makers {
            get {
                return ResourceManager.GetString("ServicePlan_Power_Pages_vTrial_for_Makers", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_DEV {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_DEV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_INDIVIDUAL_USER {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_INDIVIDUAL_USER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_P1_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_P1_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PER_APP {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PER_APP", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PER_APP_BD_ONLY_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PER_APP_BD_ONLY_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PER_APP_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PER_APP_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PER_APP_GCC_NEW {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PER_APP_GCC_NEW", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PER_APP_IW {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PER_APP_IW", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PER_APP_NEW {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PER_APP_NEW", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PER_USER {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PER_USER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PER_USER_BD_ONLY {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PER_USER_BD_ONLY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PER_USER_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PER_USER_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PORTALS_LOGIN_T2 {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PORTALS_LOGIN_T2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PORTALS_LOGIN_T2_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PORTALS_LOGIN_T2_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PORTALS_LOGIN_T3 {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PORTALS_LOGIN_T3", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PORTALS_PAGEVIEW {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PORTALS_PAGEVIEW", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_PORTALS_PAGEVIEW_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_PORTALS_PAGEVIEW_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAPPS_VIRAL {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAPPS_VIRAL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAUTOMATE_ATTENDED_RPA {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAUTOMATE_ATTENDED_RPA", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAUTOMATE_ATTENDED_RPA_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAUTOMATE_ATTENDED_RPA_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAUTOMATE_UNATTENDED_RPA {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAUTOMATE_UNATTENDED_RPA", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERAUTOMATE_UNATTENDED_RPA_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_POWERAUTOMATE_UNATTENDED_RPA_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERBI_PRO_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_POWERBI_PRO_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERFLOW_P1 {
            get {
                return ResourceManager.GetString("ServicePlan_POWERFLOW_P1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERFLOW_P2 {
            get {
                return ResourceManager.GetString("ServicePlan_POWERFLOW_P2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_POWERFLOWGCC_TEST {
            get {
                return ResourceManager.GetString("ServicePlan_POWERFLOWGCC_TEST", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_RISK {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_RISK", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_RISK_EDU {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_RISK_EDU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_RISK_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_RISK_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_RISK_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_RISK_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_RISK_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_RISK_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_EDU_V2 {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_EDU_V2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_V2 {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_V2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_V2_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_V2_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_V2_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_V2_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_V2_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_1_V2_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_EDU_V2 {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_EDU_V2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_V2 {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_V2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_V2_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_V2_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_V2_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_V2_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_V2_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_10_V2_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_EDU_V2 {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_EDU_V2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_V2 {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_V2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_V2_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_V2_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_V2_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_V2_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_V2_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_100_V2_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_50 {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_50", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_50_EDU_V2 {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_50_EDU_V2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_50_V2 {
            get {
                return ResourceManager.GetString("ServicePlan_PRIVACY_MANAGEMENT_SUB_RIGHTS_REQ_50_V2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECT_MADEIRA_PREVIEW_IW_SKU {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECT_MADEIRA_PREVIEW_IW_SKU", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECT_P1 {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECT_P1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECT_PLAN1_DEPT {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECT_PLAN1_DEPT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECT_PLAN3_DEPT {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECT_PLAN3_DEPT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Project_Professional_TEST_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_Project_Professional_TEST_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTCLIENT {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTCLIENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTESSENTIALS {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTESSENTIALS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTESSENTIALS_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTESSENTIALS_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTESSENTIALS_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTESSENTIALS_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTONLINE_PLAN_1 {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTONLINE_PLAN_1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTONLINE_PLAN_1_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTONLINE_PLAN_1_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTONLINE_PLAN_2 {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTONLINE_PLAN_2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTPREMIUM {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTPREMIUM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTPREMIUM_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTPREMIUM_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTPREMIUM_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTPREMIUM_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTPROFESSIONAL {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTPROFESSIONAL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTPROFESSIONAL_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTPROFESSIONAL_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTPROFESSIONAL_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTPROFESSIONAL_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PROJECTPROFESSIONAL_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_PROJECTPROFESSIONAL_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_RIGHTSMANAGEMENT {
            get {
                return ResourceManager.GetString("ServicePlan_RIGHTSMANAGEMENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_RIGHTSMANAGEMENT_ADHOC {
            get {
                return ResourceManager.GetString("ServicePlan_RIGHTSMANAGEMENT_ADHOC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_RIGHTSMANAGEMENT_CE {
            get {
                return ResourceManager.GetString("ServicePlan_RIGHTSMANAGEMENT_CE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_RIGHTSMANAGEMENT_CE_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_RIGHTSMANAGEMENT_CE_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_RMSBASIC {
            get {
                return ResourceManager.GetString("ServicePlan_RMSBASIC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SHAREPOINTENTERPRISE {
            get {
                return ResourceManager.GetString("ServicePlan_SHAREPOINTENTERPRISE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SHAREPOINTSTANDARD {
            get {
                return ResourceManager.GetString("ServicePlan_SHAREPOINTSTANDARD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SHAREPOINTSTORAGE {
            get {
                return ResourceManager.GetString("ServicePlan_SHAREPOINTSTORAGE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SHAREPOINTSTORAGE_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_SHAREPOINTSTORAGE_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SKU_Dynamics_365_for_HCM_Trial {
            get {
                return ResourceManager.GetString("ServicePlan_SKU_Dynamics_365_for_HCM_Trial", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SMB_APPS {
            get {
                return ResourceManager.GetString("ServicePlan_SMB_APPS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SMB_BUSINESS {
            get {
                return ResourceManager.GetString("ServicePlan_SMB_BUSINESS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SMB_BUSINESS_ESSENTIALS {
            get {
                return ResourceManager.GetString("ServicePlan_SMB_BUSINESS_ESSENTIALS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SMB_BUSINESS_PREMIUM {
            get {
                return ResourceManager.GetString("ServicePlan_SMB_BUSINESS_PREMIUM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SOCIAL_ENGAGEMENT_APP_USER {
            get {
                return ResourceManager.GetString("ServicePlan_SOCIAL_ENGAGEMENT_APP_USER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPB {
            get {
                return ResourceManager.GetString("ServicePlan_SPB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_E3 {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_E3", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_E3_RPA1 {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_E3_RPA1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_E3_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_E3_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_E3_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_E3_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_E5 {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_E5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_E5_CALLINGMINUTES {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_E5_CALLINGMINUTES", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_E5_NOPSTNCONF {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_E5_NOPSTNCONF", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_E5_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_E5_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_F1 {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_F1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_F5_COMP {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_F5_COMP", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_F5_COMP_AR_D_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_F5_COMP_AR_D_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_F5_COMP_AR_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_F5_COMP_AR_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_F5_COMP_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_F5_COMP_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_F5_SEC {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_F5_SEC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPE_F5_SECCOMP {
            get {
                return ResourceManager.GetString("ServicePlan_SPE_F5_SECCOMP", resourceCulture);
            }
        }
        
        internal static string ServicePlan_SPZA_IW {
            get {
                return ResourceManager.GetString("ServicePlan_SPZA_IW", resourceCulture);
            }
        }
    }
}
