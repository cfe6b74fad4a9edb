namespace Daldalio.Adaxes.Adsi.Resources {
    internal partial class Microsoft365Strings {
        
        internal static string ServicePlan_LITEPACK {
            get {
                return ResourceManager.GetString("ServicePlan_LITEPACK", resourceCulture);
            }
        }
        
        internal static string ServicePlan_LITEPACK_P2 {
            get {
                return ResourceManager.GetString("ServicePlan_LITEPACK_P2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_A5_SUITE_COMPONENTS_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_M365_A5_SUITE_COMPONENTS_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_Copilot {
            get {
                return ResourceManager.GetString("ServicePlan_M365_Copilot", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_DISC0VER_RESPOND {
            get {
                return ResourceManager.GetString("ServicePlan_M365_DISC0VER_RESPOND", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_E5_SUITE_COMPONENTS {
            get {
                return ResourceManager.GetString("ServicePlan_M365_E5_SUITE_COMPONENTS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_F1 {
            get {
                return ResourceManager.GetString("ServicePlan_M365_F1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_F1_COMM {
            get {
                return ResourceManager.GetString("ServicePlan_M365_F1_COMM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_F1_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_M365_F1_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_G3_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_M365_G3_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_G3_RPA1_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_M365_G3_RPA1_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_G5_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_M365_G5_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_G5_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_M365_G5_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_INFO_PROTECTION_GOVERNANCE {
            get {
                return ResourceManager.GetString("ServicePlan_M365_INFO_PROTECTION_GOVERNANCE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_INSIDER_RISK_MANAGEMENT {
            get {
                return ResourceManager.GetString("ServicePlan_M365_INSIDER_RISK_MANAGEMENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365_SECURITY_COMPLIANCE_FOR_FLW {
            get {
                return ResourceManager.GetString("ServicePlan_M365_SECURITY_COMPLIANCE_FOR_FLW", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365EDU_A1 {
            get {
                return ResourceManager.GetString("ServicePlan_M365EDU_A1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365EDU_A3_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_M365EDU_A3_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365EDU_A3_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_M365EDU_A3_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365EDU_A3_STUUSEBNFT {
            get {
                return ResourceManager.GetString("ServicePlan_M365EDU_A3_STUUSEBNFT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365EDU_A3_STUUSEBNFT_RPA1 {
            get {
                return ResourceManager.GetString("ServicePlan_M365EDU_A3_STUUSEBNFT_RPA1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365EDU_A5_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_M365EDU_A5_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365EDU_A5_NOPSTNCONF_STUUSEBNFT {
            get {
                return ResourceManager.GetString("ServicePlan_M365EDU_A5_NOPSTNCONF_STUUSEBNFT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365EDU_A5_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_M365EDU_A5_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_M365EDU_A5_STUUSEBNFT {
            get {
                return ResourceManager.GetString("ServicePlan_M365EDU_A5_STUUSEBNFT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOACBYOT_AR_GCCHIGH_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_MCOACBYOT_AR_GCCHIGH_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOCAP {
            get {
                return ResourceManager.GetString("ServicePlan_MCOCAP", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOCAP_FACULTY_ {
            get {
                return ResourceManager.GetString("ServicePlan_MCOCAP_FACULTY\u00A0", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOCAP_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_MCOCAP_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEV {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEV_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEV_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEV_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEV_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEV_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEV_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEV_TELSTRA {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEV_TELSTRA", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEV_USGOV_DOD {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEV_USGOV_DOD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEV_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEV_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOEVSMB_1 {
            get {
                return ResourceManager.GetString("ServicePlan_MCOEVSMB_1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOIMP {
            get {
                return ResourceManager.GetString("ServicePlan_MCOIMP", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOMEETACPEA {
            get {
                return ResourceManager.GetString("ServicePlan_MCOMEETACPEA", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOMEETADV {
            get {
                return ResourceManager.GetString("ServicePlan_MCOMEETADV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOMEETADV_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_MCOMEETADV_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOMEETADV_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_MCOMEETADV_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOMEETADV_USGOV_GCCHIGH {
            get {
                return ResourceManager.GetString("ServicePlan_MCOMEETADV_USGOV_GCCHIGH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTN_1_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTN_1_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTN_5 {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTN_5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTN_6 {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTN_6", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTN1 {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTN1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTN2 {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTN2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTN5 {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTN5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTN5_US {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTN5_US", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTNC {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTNC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTNEAU2 {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTNEAU2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOPSTNPP {
            get {
                return ResourceManager.GetString("ServicePlan_MCOPSTNPP", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOSTANDARD {
            get {
                return ResourceManager.GetString("ServicePlan_MCOSTANDARD", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOTEAMS_ESSENTIALS {
            get {
                return ResourceManager.GetString("ServicePlan_MCOTEAMS_ESSENTIALS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOVOICECONF {
            get {
                return ResourceManager.GetString("ServicePlan_MCOVOICECONF", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MCOVOICEESS {
            get {
                return ResourceManager.GetString("ServicePlan_MCOVOICEESS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MDATP_Server {
            get {
                return ResourceManager.GetString("ServicePlan_MDATP_Server", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MDATP_x005F_XPLAT {
            get {
                return ResourceManager.GetString("ServicePlan_MDATP_x005F_XPLAT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MDATP_XPLAT {
            get {
                return ResourceManager.GetString("ServicePlan_MDATP_XPLAT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MDE_SMB {
            get {
                return ResourceManager.GetString("ServicePlan_MDE_SMB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MEE_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_MEE_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MEE_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_MEE_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MEETING_ROOM {
            get {
                return ResourceManager.GetString("ServicePlan_MEETING_ROOM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MEETING_ROOM_GOV {
            get {
                return ResourceManager.GetString("ServicePlan_MEETING_ROOM_GOV", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MEETING_ROOM_GOV_NOAUDIOCONF {
            get {
                return ResourceManager.GetString("ServicePlan_MEETING_ROOM_GOV_NOAUDIOCONF", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MEETING_ROOM_NOAUDIOCONF {
            get {
                return ResourceManager.GetString("ServicePlan_MEETING_ROOM_NOAUDIOCONF", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MESSAGING_GCC_TEST {
            get {
                return ResourceManager.GetString("ServicePlan_MESSAGING_GCC_TEST", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MFA_STANDALONE {
            get {
                return ResourceManager.GetString("ServicePlan_MFA_STANDALONE", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_A3_Suite_features_for_faculty {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_A3_Suite_features_for_faculty", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_Business_Basic_EEA__no_Teams_ {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_Business_Basic_EEA_(no_Teams)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_Business_Premium_Donation__Non_Profit_Pricing_ {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_Business_Premium_Donation_(Non_Profit_Pricing)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_Business_Standard_EEA__no_Teams_ {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_Business_Standard_EEA_(no_Teams)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_Copilot {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_Copilot", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_E3 {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_E3", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_E3__no_Teams_ {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_E3_(no_Teams)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_E3_EEA__no_Teams__Unattended_License {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_E3_EEA_(no_Teams)_Unattended_License", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_E3_Extra_Features {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_E3_Extra_Features", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_E5 {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_E5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_E5_EEA__no_Teams__with_Calling_Minutes {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_E5_EEA_(no_Teams)_with_Calling_Minutes", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_E5_EEA__no_Teams__without_Audio_Conferencing {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_E5_EEA_(no_Teams)_without_Audio_Conferencing", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_E5_EEA__no_Teams__without_Audio_Conferencing__500_seats_min__HUB {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_E5_EEA_(no_Teams)_without_Audio_Conferencing_(500_seats_min)_HUB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_E5_without_Audio_Conferencing {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_E5_without_Audio_Conferencing", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_F1_EEA__no_Teams_ {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_F1_EEA_(no_Teams)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_365_F3_EEA__no_Teams_ {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_365_F3_EEA_(no_Teams)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MICROSOFT_BUSINESS_CENTER {
            get {
                return ResourceManager.GetString("ServicePlan_MICROSOFT_BUSINESS_CENTER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Cloud_App_Security_App_Governance_Add_On {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Cloud_App_Security_App_Governance_Add_On", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Cloud_for_Sustainability_USL {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Cloud_for_Sustainability_USL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Cloud_for_Sustainability_vTrial {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Cloud_for_Sustainability_vTrial", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Defender_for_Endpoint_F2 {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Defender_for_Endpoint_F2", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Entra_ID_Governance {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Entra_ID_Governance", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Intune_Suite {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Intune_Suite", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MICROSOFT_LAYOUT {
            get {
                return ResourceManager.GetString("ServicePlan_MICROSOFT_LAYOUT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MICROSOFT_REMOTE_ASSIST {
            get {
                return ResourceManager.GetString("ServicePlan_MICROSOFT_REMOTE_ASSIST", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MICROSOFT_REMOTE_ASSIST_ATTACH {
            get {
                return ResourceManager.GetString("ServicePlan_MICROSOFT_REMOTE_ASSIST_ATTACH", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MICROSOFT_REMOTE_ASSIST_HOLOLENS {
            get {
                return ResourceManager.GetString("ServicePlan_MICROSOFT_REMOTE_ASSIST_HOLOLENS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Sustainability_Manager_Premium {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Sustainability_Manager_Premium", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Audio_Conferencing_select_dial_out {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Audio_Conferencing_select_dial_out", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Calling_Plan_pay_as_you_go__country_zone_1_US_ {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Calling_Plan_pay_as_you_go_(country_zone_1_US)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_EEA_New {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_EEA_New", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Exploratory_Dept {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Exploratory_Dept", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Premium {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Premium", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Rooms_Basic {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Rooms_Basic", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Rooms_Basic_FAC {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Rooms_Basic_FAC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Rooms_Basic_without_Audio_Conferencing {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Rooms_Basic_without_Audio_Conferencing", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Rooms_Pro {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Rooms_Pro", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Rooms_Pro_FAC {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Rooms_Pro_FAC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Rooms_Pro_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Rooms_Pro_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Teams_Rooms_Pro_without_Audio_Conferencing {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Teams_Rooms_Pro_without_Audio_Conferencing", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Viva_Goals {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Viva_Goals", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft_Viva_Sales {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft_Viva_Sales", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Microsoft365_Lighthouse {
            get {
                return ResourceManager.GetString("ServicePlan_Microsoft365_Lighthouse", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MIDSIZEPACK {
            get {
                return ResourceManager.GetString("ServicePlan_MIDSIZEPACK", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MS_TEAMS_IW {
            get {
                return ResourceManager.GetString("ServicePlan_MS_TEAMS_IW", resourceCulture);
            }
        }
        
        internal static string ServicePlan_MTR_PREM {
            get {
                return ResourceManager.GetString("ServicePlan_MTR_PREM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_NONPROFIT_PORTAL {
            get {
                return ResourceManager.GetString("ServicePlan_NONPROFIT_PORTAL", resourceCulture);
            }
        }
        
        internal static string ServicePlan_O365_BUSINESS {
            get {
                return ResourceManager.GetString("ServicePlan_O365_BUSINESS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_O365_BUSINESS_ESSENTIALS {
            get {
                return ResourceManager.GetString("ServicePlan_O365_BUSINESS_ESSENTIALS", resourceCulture);
            }
        }
        
        internal static string ServicePlan_O365_BUSINESS_PREMIUM {
            get {
                return ResourceManager.GetString("ServicePlan_O365_BUSINESS_PREMIUM", resourceCulture);
            }
        }
        
        internal static string ServicePlan_O365_w_o_Teams_Bundle_E3 {
            get {
                return ResourceManager.GetString("ServicePlan_O365_w/o_Teams_Bundle_E3", resourceCulture);
            }
        }
        
        internal static string ServicePlan_O365_w_o_Teams_Bundle_M3 {
            get {
                return ResourceManager.GetString("ServicePlan_O365_w/o\u00A0Teams\u00A0Bundle_M3", resourceCulture);
            }
        }
        
        internal static string ServicePlan_O365_w_o_Teams_Bundle_M3__500_seats_min__HUB {
            get {
                return ResourceManager.GetString("ServicePlan_O365_w/o_Teams_Bundle_M3_(500_seats_min)_HUB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_O365_w_o_Teams_Bundle_M5 {
            get {
                return ResourceManager.GetString("ServicePlan_O365_w/o_Teams_Bundle_M5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_O365_w_o_Teams_Bundle_M5__500_seats_min__HUB {
            get {
                return ResourceManager.GetString("ServicePlan_O365_w/o_Teams_Bundle_M5_(500_seats_min)_HUB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_O365_w_o_TeamsBundle_M3__500_seats_min__HUB {
            get {
                return ResourceManager.GetString("ServicePlan_O365_w/o_TeamsBundle_M3_(500_seats_min)_HUB", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Office_365_E3__no_Teams_ {
            get {
                return ResourceManager.GetString("ServicePlan_Office_365_E3_(no_Teams)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Office_365_E5_EEA__no_Teams__without_Audio_Conferencing {
            get {
                return ResourceManager.GetString("ServicePlan_Office_365_E5_EEA_(no_Teams)_without_Audio_Conferencing", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Office_365_F3_EEA__no_Teams_ {
            get {
                return ResourceManager.GetString("ServicePlan_Office_365_F3_EEA_(no_Teams)", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Office_365_w_o_Teams_Bundle_Business_Premium {
            get {
                return ResourceManager.GetString("ServicePlan_Office_365_w/o_Teams_Bundle_Business_Premium", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Office_365_w_o_Teams_Bundle_Business_Standard {
            get {
                return ResourceManager.GetString("ServicePlan_Office_365_w/o_Teams_Bundle_Business_Standard", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Office_365_w_o_Teams_Bundle_E1 {
            get {
                return ResourceManager.GetString("ServicePlan_Office_365_w/o_Teams_Bundle_E1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Office_365_w_o_Teams_Bundle_E5 {
            get {
                return ResourceManager.GetString("ServicePlan_Office_365_w/o_Teams_Bundle_E5", resourceCulture);
            }
        }
        
        internal static string ServicePlan_OFFICE_PROPLUS_DEVICE1 {
            get {
                return ResourceManager.GetString("ServicePlan_OFFICE_PROPLUS_DEVICE1", resourceCulture);
            }
        }
        
        internal static string ServicePlan_OFFICE365_MULTIGEO {
            get {
                return ResourceManager.GetString("ServicePlan_OFFICE365_MULTIGEO", resourceCulture);
            }
        }
        
        internal static string ServicePlan_OFFICEBASIC {
            get {
                return ResourceManager.GetString("ServicePlan_OFFICEBASIC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_OFFICEMOBILE_SUBSCRIPTION_GOV_TEST {
            get {
                return ResourceManager.GetString("ServicePlan_OFFICEMOBILE_SUBSCRIPTION_GOV_TEST", resourceCulture);
            }
        }
        
        internal static string ServicePlan_OFFICESUBSCRIPTION {
            get {
                return ResourceManager.GetString("ServicePlan_OFFICESUBSCRIPTION", resourceCulture);
            }
        }
        
        internal static string ServicePlan_OFFICESUBSCRIPTION_FACULTY {
            get {
                return ResourceManager.GetString("ServicePlan_OFFICESUBSCRIPTION_FACULTY", resourceCulture);
            }
        }
        
        internal static string ServicePlan_OFFICESUBSCRIPTION_STUDENT {
            get {
                return ResourceManager.GetString("ServicePlan_OFFICESUBSCRIPTION_STUDENT", resourceCulture);
            }
        }
        
        internal static string ServicePlan_Operator_Connect_Mobile {
            get {
                return ResourceManager.GetString("ServicePlan_Operator_Connect_Mobile", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_EM1_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_EM1_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_EM2_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_EM2_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_P1_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_P1_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_P1_ADDON_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_P1_ADDON_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_PER_USER {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_PER_USER", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_PER_USER_ADDON {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_PER_USER_ADDON", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_PER_USER_ADDON_CE_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_PER_USER_ADDON_CE_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_PER_USER_ADDON_GCC {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_PER_USER_ADDON_GCC", resourceCulture);
            }
        }
        
        internal static string ServicePlan_PBI_PREMIUM_PER_USER_DEPT {
            get {
                return ResourceManager.GetString("ServicePlan_PBI_PREMIUM_PER_USER_DEPT", resourceCulture);
            }
        }
    }
}
