/*
 * Turns Office 365 SKU part numbers and service-plan ids into values the rest of the program can
 * show or reason about: readable names for SKUs and service plans, a default price, and two plan
 * groupings. Four static lookup tables are built once, when the class is first touched, and are
 * only read afterwards, so the public methods share no mutable state and can be called in any
 * order. Each lookup falls back to a fixed result for an unknown id instead of failing, but a null
 * id that reaches a dictionary lookup throws ArgumentNullException.
 */
using MivaVex.SecurityManager.Base.Enums;
using System;

namespace MivaVex.SecurityManager.SPO
{
	/// <summary>
	/// All members are static. _skuToPlainText and _licensePlans compare keys ignoring case, while
	/// _serviceNameToPlainText and _skuDefaultPrices use the default ordinal comparer, so
	/// 'enterprisepack' finds a display name and a plan but no price. Entries may share a value,
	/// such as SMB_BUSINESS and O365_BUSINESS, which both map to 'Microsoft 365 Apps for Business'
	/// and both cost 8.30.
	/// </summary>
	public class AccountSkuHelper
	{
		// https://docs.microsoft.com/en-us/azure/active-directory/enterprise-users/licensing-service-plan-reference
		private static System.Collections.Generic.Dictionary<string, string> _skuToPlainText = new System.Collections.Generic.Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)  {
			{ "AAD_BASIC", "Azure Active Directory Basic" },
			{ "AAD_PREMIUM", "Azure Active Directory Premium P1" },
			{ "AAD_PREMIUM_P2", " Azure Active Directory Premium P2" },
			{ "ATP_ENTERPRISE", "Office 365 Advanced Threat Protection (Plan 1)" },
			{ "CRMPLAN2", "Microsoft Dynamics CRM Online Basic" },
			{ "CRMSTANDARD", "Microsoft Dynamics CRM Online" },
			{ "DESKLESSPACK", "Office 365 F1" },
			{ "DESKLESSPACK_GOV", "Office 365 F1 for Government" },
			{ "DEVELOPERPACK", "Office 365 E3 Developer" },
			{ "DYN365_ENTERPRISE_CUSTOMER_SERVICE", "Dynamics 365 for Customer Service Enterprise Edition" },
			{ "DYN365_ENTERPRISE_PLAN1","Dynamics 365 Customer Engagement Plan Enterprise Edition" },
			{ "DYN365_ENTERPRISE_SALES","Dynamics 365 for Sales Enterprise Edition" },
			{ "DYN365_ENTERPRISE_SALES_CUSTOMERSERVICE","Dynamics 365 for Sales and Customer Service Enterprise Edition" },
			{ "DYN365_ENTERPRISE_TEAM_MEMBERS"," Dynamics 365 for Team Members Enterprise Edition" },
			{ "DYN365_FINANCIALS_BUSINESS_SKU","Dynamics 365 for Financials Business Edition" },
			{ "DYN365_TEAM_MEMBERS","Dynamics 365 Team Members" },
			{ "Dynamics_365_for_Operations","Dynamics 365 for Operations Enterprise Edition" },
			{ "EMS", "Enterprise Mobility + Security E3" },
			{ "EMSPREMIUM", "Enterprise Mobility + Security E5" },
			{ "ENTERPRISEPACK", "Office 365 E3" },
			{ "ENTERPRISEPACK_FACULTY", "Office 365 Education A3 for Faculty" },
			{ "ENTERPRISEPACK_GOV", "Office 365 G3 for Government" },
			{ "ENTERPRISEPACK_STUDENT", "Office 365 Education A3 for Students" },
			{ "ENTERPRISEPACK_USGOV_DOD", "Office 365 G3 for US Government DOD" },
			{ "ENTERPRISEPACK_USGOV_GCCHIGH", "Office 365 G3 for GCC High" },
			{ "ENTERPRISEPREMIUM", "Office 365 E5" },
			{ "ENTERPRISEPREMIUM_FACULTY", "Office 365 Education A5 for Faculty" },
			{ "ENTERPRISEPREMIUM_NOPSTNCONF", "Office 365 E5 without Audio Conferencing" },
			{ "ENTERPRISEPREMIUM_STUDENT", "Office 365 Education E5 for Students" },
			{ "ENTERPRISEWITHSCAL", "Office 365 E4" },
			{ "EOP_ENTERPRISE", "Office 365 Exchange Online Protection" },
			{ "EQUIVIO_ANALYTICS", "Office 365 Advanced Compliance" },
			{ "EXCHANGE_S_ARCHIVE_ADDON_GOV", "Exchange Online Archiving" },
			{ "EXCHANGE_S_DESKLESS_GOV", "Exchange Kiosk" },
			{ "EXCHANGE_S_ESSENTIALS", "Exchange Online Essentials" },
			{ "EXCHANGEARCHIVE", "Exchange Online Archiving for Exchange Server" },
			{ "EXCHANGEARCHIVE_ADDON", "Exchange Online Archiving for Exchange Online" },
			{ "EXCHANGEDESKLESS", "Exchange Online Kiosk" },
			{ "EXCHANGEENTERPRISE", "Exchange Online (Plan 2)" },
			{ "EXCHANGEENTERPRISE_GOV", "Exchange Online (Plan 2) for Government" },
			{ "EXCHANGEESSENTIALS", "Exchange Online Essentials" },
			{ "EXCHANGESTANDARD", "Exchange Online (Plan 1)" },
			{ "EXCHANGETELCO", "Exchange Online POP" },
			{ "FLOW_FREE", "Microsoft Flow Free" },
			{ "IDENTITY_THREAT_PROTECTION", "Microsoft 365 E5 Security" },
			{ "IDENTITY_THREAT_PROTECTION_FOR_EMS_E5", "Microsoft 365 E5 Security for EMS E5"  },
			{ "INFORMATION_PROTECTION_COMPLIANCE", "Microsoft 365 E5 Compliance" },
			{ "INTUNE_A", "Intune" },
			{ "INTUNE_A_D_GOV", "Intune for Government" },
			{ "IT_ACADEMY_AD", "Imagine Academy" },
			{ "LITEPACK", "Office 365 Small Business" },
			{ "LITEPACK_P2", "Office 365 Small Business Premium" },
			{ "M365_F1", "Microsoft 365 F1" },
			{ "M365_G3_GOV", "Microsoft 365 G3 for Government" },
			{ "M365EDU_A1", "Microsoft 365 A1" },
			{ "M365EDU_A3_FACULTY", "Microsoft 365 A3 for Faculty" },
			{ "M365EDU_A3_STUDENT", "Microsoft 365 A3 for Students" },
			{ "M365EDU_A5_FACULTY", "Microsoft 365 A5 for Faculty" },
			{ "M365EDU_A5_STUDENT", "Microsoft 365 A5 for Students" },
			{ "MCOCAP", "Common Area Phone" },
			{ "MCOEV", "Microsoft 365 Phone System" },
			{ "MCOEV_DOD", "Microsoft 365 Phone System for DOD" },
			{ "MCOEV_FACULTY", "Microsoft 365 Phone System for Faculty" },
			{ "MCOEV_GCCHIGH", "Microsoft 365 Phone System for GCC High" },
			{ "MCOEV_GOV", "Microsoft 365 Phone System for Government" },
			{ "MCOEV_STUDENT","Microsoft 365 Phone System for Students" },
			{ "MCOEV_TELSTRA", "Microsoft 365 Phone System for Telstra" },
			{ "MCOEV_USGOV_DOD", "Microsoft 365 Phone System for US Government DOD" },
			{ "MCOEV_USGOV_GCCHIGH", "Microsoft 365 Phone System for US Government GCC High" },
			{ "MCOEVSMB_1", "Microsoft 365 Phone System for Small And Medium Business" },
			{ "MCOIMP", "Skype for Business Online (Plan 1)" },
			{ "MCOMEETADV", "Microsoft 365 Audio Conferencing" },
			{ "MCOMEETADV_GOC", "Microsoft 365 Audio Conferencing for GCC" },
			{ "MCOPSTN_5", "Microsoft 365 Domestic Calling Plan (120 Minutes)" },
			{ "MCOPSTN1", "Skype for Business PSTN Domestic Calling" },
			{ "MCOPSTN2", "Skype for Business PSTN Domestic and International Calling" },
			{ "MCOPSTN5", "Skype for Business PSTN Domestic Calling (120 Minutes)" },
			{ "MCOPSTNC", "Communications Credits" },
			{ "MCOPSTNEAU2", "Telstra Calling for Office 365" },
			{ "MCOSTANDARD", "Skype for Business Online (Plan 2)" },
			{ "MCOSTANDARD_GOV", "Lync (Plan 2) for Government" },
			{ "MIDSIZEPACK", "Office 365 Midsize Business" },
			{ "O365_BUSINESS", "Microsoft 365 Apps for Business" },
			{ "O365_BUSINESS_ESSENTIALS", "Microsoft 365 Business Basic" },
			{ "O365_BUSINESS_PREMIUM", "Microsoft 365 Business Standard" },
			{ "OFFICESUBSCRIPTION", "Microsoft 365 Apps for Enterprise" },
			{ "OFFICESUBSCRIPTION_GOV", "Office Professional Plus for Government" },
			{ "OFFICESUBSCRIPTION_STUDENT", "Office 365 ProPlus for Students" },
			{ "PHONESYSTEM_VIRTUALUSER", "Microsoft 365 Phone System - Virtual User" },
			{ "POWER_BI_ADDON", "Power BI for Office 365 ADD-ON" },
			{ "POWER_BI_PRO", "Power BI Pro" },
			{ "POWER_BI_STANDALONE", "Power BI for Office 365" },
			{ "POWER_BI_STANDARD", "Power BI (Free)" },
			{ "POWERAPPS_VIRAL", "Microsoft Power Apps (Plan 2) Trial" },
			{ "PROJECTCLIENT", "Project for Office 365" },
			{ "PROJECTESSENTIALS", "Project Online Essentials" },
			{ "PROJECTONLINE_PLAN_1", "Project Online Premium without Project Client" },
			{ "PROJECTONLINE_PLAN_2", "Project Online with Project for Office 365" },
			{ "PROJECTPREMIUM", "Project Online Premium" },
			{ "PROJECTPROFESSIONAL", "Project Online Professional" },
			{ "RIGHTSMANAGEMENT", "Azure Information Protection (Plan 1)" },
			{ "SHAREPOINTENTERPRISE", "Sharepoint Online (Plan 2)" },
			{ "SHAREPOINTENTERPRISE_GOV", "SharePoint Online (Plan 2) for Government" },
			{ "SHAREPOINTPARTNER", "SharePoint Online Partner Access" },
			{ "SHAREPOINTSTANDARD", "SharePoint Online (Plan 1)" },
			{ "SMB_BUSINESS", "Microsoft 365 Apps for Business" },
			{ "SMB_BUSINESS_ESSENTIALS", "Microsoft 365 Business Basic" },
			{ "SMB_BUSINESS_PREMIUM", "Microsoft 365 Business Standard" },
			{ "SPB", "Microsoft 365 Business Premium" },
			{ "SPE_E3","Microsoft 365 E3" },
			{ "SPE_E3_USGOV_DOD", "Microsoft 365 E3 for US Government DOD" },
			{ "SPE_E3_USGOV_GCCHIGH", "Microsoft 365 E3 for US Government GCC High" },
			{ "SPE_E5", "Microsoft 365 E5" },
			{ "SPE_F1","Microsoft 365 F3" },
			{ "SPZA_IW", "App Connect" },
			{ "STANDARD_B_PILOT", "Office 365 (Small Business Preview)" },
			{ "STANDARDPACK", "Office 365 E1" },
			{ "STANDARDPACK_GOV", "Office 365 G1 for Government" },
			{ "STANDARDWOFFPACK", "Office 365 E2" },
			{ "STANDARDWOFFPACKPACK_FACULTY", "Office 365 Education A2 for Faculty" },
			{ "STANDARDWOFFPACKPACK_STUDENT", "Office 365 Education A2 for Students" },
			{ "TEAMS_EXPLORATORY", "Microsoft Teams Exploratory" },
			{ "TEAMS_FREE", "Microsoft Teams (Free)" },
			{ "TOPIC_EXPERIENCES", "Topic Experiences" },
			{ "VISIOCLIENT", "Visio Online (Plan 2)" },
			{ "VISIOCLIENT_GOV", "Visio Online (Plan 2) for Government" },
			{ "VISIOONLINE_PLAN1", "Visio Online (Plan 1)" },
			{ "WACONEDRIVEENTERPRISE", "OneDrive for Business (Plan 2)" },
			{ "WACONEDRIVESTANDARD", "OneDrive for Business (Plan 1)" },
			{ "WIN_DEF_ATP", "Microsoft Defender Advanced Threat Protection" },
			{ "WIN10_PRO_ENT_SUB", "Windows 10 Enterprise E3" },
			{ "WIN10_VDA_E5", "Windows 10 Enterprise E5" },
			{ "WINDOWS_STORE", "Windows Store for Business" },
		};

		// https://docs.microsoft.com/en-us/azure/active-directory/enterprise-users/licensing-service-plan-reference
		private static System.Collections.Generic.Dictionary<string, string> _serviceNameToPlainText = new System.Collections.Generic.Dictionary<string, string>() {
			{ "EXCHANGE_L_STANDARD", "Exchange Online (Plan 1)" },
			{ "EXCHANGE_S_STANDARD", "Exchange Online (Plan 1)" },
			{ "EXCHANGE_S_STANDARD_MIDMARKET", "Exchange Online (Plan 1)" },
			{ "EXCHANGE_S_ENTERPRISE", "Exchange Online (Plan 2)" },
			{ "EXCHANGE_S_ARCHIVE", "Exchange Online Archiving for Exchange Server" },
			{ "EXCHANGE_S_DESKLESS", "Exchange Online Kiosk" },
			{ "EXCHANGETELCO", "Exchange Online POP" },
			{ "MCOLITE", "Lync Online (Plan 1)" },
			{ "MCOIMP", "Lync Online (Plan 1)" },
			{ "MCOSTANDARD", "Lync Online (Plan 2)" },
			{ "MCOSTANDARD_MIDMARKET", "Lync Online (Plan 2)" },
			{ "OFFICESUBSCRIPTION", "Office 365 ProPlus" },
			{ "OFFICE_PRO_PLUS_SUBSCRIPTION_SMBIZ", "Office 365 Small Business Subscription" },
			{ "OFFICE_BUSINESS", "Office 365 Business" },
			{ "WACSHAREPOINTSTD", "Office Web Apps with SharePoint Plan 1" },
			{ "WACSHAREPOINTENT", "Office Web Apps with SharePoint Plan 2" },
			{ "SHAREPOINTLITE", "SharePoint Online" },
			{ "SHAREPOINTSTANDARD", "SharePoint Online (Plan 1)" },
			{ "SHAREPOINTSTANDARD_EDU", "SharePoint Online" },
			{ "SHAREPOINTENTERPRISE", "SharePoint Online (Plan 2)" },
			{ "SHAREPOINTENTERPRISE_MIDMARKET", "SharePoint Online" },
			{ "SHAREPOINTDESKLESS", "SharePoint Online Kiosk" },
			{ "SHAREPOINTPARTNER", "SharePoint Online Partner Access" },
			{ "SHAREPOINTSTORAGE", "SharePoint Online Storage" },
			{ "SHAREPOINTWAC", "Office Online" },
			{ "SHAREPOINTWAC_EDU", "Office Online" },
			{ "RMS_S_ENTERPRISE", "Azure Rights Management" },
			{ "YAMMER_ENTERPRISE", "Yammer Enterprise" },
			{ "SQL_IS_SSIM", "Microsoft Power BI Information Services Plan 1" },
			{ "BI_AZURE_P1", "Microsoft Power BI Reporting and Analytics Plan 1" },
			{ "NBPROFESSIONALFORCRM", "Microsoft Social Listening Professional – Eligibility Criteria apply" },
			{ "CRMSTANDARD", "Microsoft Dynamics CRM Online Professional" },
			{ "ONEDRIVESTANDARD", "OneDrive for Business (Plan 1)" },
			{ "VISIO_CLIENT_SUBSCRIPTION", "Visio Pro for Office 365" },
			{ "PROJECT_CLIENT_SUBSCRIPTION", "Project Pro for Office 365" },
			{ "PROJECT_ESSENTIALS", "Project Lite" }, 
		};

        // https://docs.microsoft.com/en-us/azure/active-directory/enterprise-users/licensing-service-plan-reference
        private static System.Collections.Generic.Dictionary<string, double> _skuDefaultPrices = new System.Collections.Generic.Dictionary<string, double>()
        {
            { "FLOW_FREE", 0.0 },
            { "DEVELOPERPACK", 0.0 },
            { "OFFICESUBSCRIPTION", 12.00 },
            { "DESKLESSPACK", 4.00 },
            { "STANDARDPACK", 8.00 },
            { "STANDARDPACK_GOV", 8.00 },
            { "STANDARDPACK_STUDENT", 0.0 },
            { "STANDARDPACK_FACULTY", 0.0 },
            { "ENTERPRISEPACK", 20.00 },
            { "ENTERPRISEPACK_GOV", 20.00 },
            { "ENTERPRISEPACK_STUDENT", 2.50 },
            { "ENTERPRISEPACK_FACULTY", 3.30 },
            { "ENTERPRISEPREMIUM", 35.00 },
            { "ENTERPRISEPREMIUM_GOV", 35.00 },
            { "ENTERPRISEPREMIUM_STUDENT", 6.00 },
            { "ENTERPRISEPREMIUM_FACULTY", 8.00 },
            { "EMS", 8.80 },
            { "EMSPREMIUM", 14.80 },
            { "WIN10_PRO_ENT_SUB", 7.00 },
            { "WIN10_VDA_E5", 11.00 },
            { "AAD_PREMIUM", 6.00 },
            { "AAD_PREMIUM_P2", 9.00 },
            { "M365_F1", 4.00 },
            { "SPE_F1", 10.00 },
            { "SPE_E3", 32.00 },
            { "SPE_E5", 57 },
            { "SPB", 20.00 },
            { "O365_BUSINESS", 8.30 },
            { "SMB_BUSINESS",8.30 },
            { "O365_BUSINESS_ESSENTIALS", 5.00 },
            { "SMB_BUSINESS_ESSENTIALS", 5.00 },
            { "O365_BUSINESS_PREMIUM", 12.50 },
            { "SMB_BUSINESS_PREMIUM", 12.50 },
            { "POWER_BI_PRO", 9.99 },
            { "DYN365_ENTERPRISE_CUSTOMER_SERVICE", 95.00 },
            { "DYN365_ENTERPRISE_SALES",  95.00 }
        };

		// https://learn.microsoft.com/en-us/entra/identity/users/licensing-service-plan-reference
		private static System.Collections.Generic.Dictionary<string, LicensePlanEnum> _licensePlans = new System.Collections.Generic.Dictionary<string, LicensePlanEnum>(StringComparer.InvariantCultureIgnoreCase)
		{
			{ "STANDARDPACK", LicensePlanEnum.E1 },
			{ "STANDARDPACK_GOV", LicensePlanEnum.E1 },
			{ "DEVELOPERPACK", LicensePlanEnum.E3 },
			{ "Win10_VDA_E3", LicensePlanEnum.E3 },
			{ "WIN10_PRO_ENT_SUB", LicensePlanEnum.E3 },
			{ "SPE_E3", LicensePlanEnum.E3 },
			{ "ENTERPRISEPACK", LicensePlanEnum.E3 },
			{ "ENTERPRISEPACKLRG", LicensePlanEnum.E3 },
			{ "EMS", LicensePlanEnum.E3 },
			{ "ENTERPRISEPACK_GOV", LicensePlanEnum.E3 },
			{ "ENTERPRISEPREMIUM", LicensePlanEnum.E5 },
			{ "EMSPREMIUM", LicensePlanEnum.E5 },
			{ "ENTERPRISEPREMIUM_NOPSTNCONF", LicensePlanEnum.E5 },
			{ "SPE_E5", LicensePlanEnum.E5 },
			{ "WIN10_VDA_E5", LicensePlanEnum.E5 },
			{ "ENTERPRISEPREMIUM_GOV", LicensePlanEnum.E5 },
			{ "AAD_PREMIUM", LicensePlanEnum.AAD_P1 },
			{ "AAD_PREMIUM_P2", LicensePlanEnum.AAD_P2 },
			{ "M365EDU_A1", LicensePlanEnum.STAFF },
			{ "STANDARDPACK_STUDENT", LicensePlanEnum.STAFF },
			{ "STANDARDPACK_FACULTY", LicensePlanEnum.STAFF },
			{ "M365EDU_A3_FACULTY", LicensePlanEnum.ST },
			{ "M365EDU_A3_STUDENT", LicensePlanEnum.ST },
			{ "ENTERPRISEPACK_STUDENT", LicensePlanEnum.ST },
			{ "ENTERPRISEPACK_FACULTY", LicensePlanEnum.ST },
			{ "M365EDU_A5_FACULTY", LicensePlanEnum.ST_P2 },
			{ "M365EDU_A5_STUDENT", LicensePlanEnum.ST_P2 },
			{ "ENTERPRISEPREMIUM_FACULTY", LicensePlanEnum.ST_P2 },
			{ "ENTERPRISEPREMIUM_STUDENT", LicensePlanEnum.ST_P2 },
			{ "M365_F1", LicensePlanEnum.F1 },
			{ "SPE_F1", LicensePlanEnum.Frontline },
			{ "DESKLESSPACK", LicensePlanEnum.K1 }
		};

		/// <summary>
		/// Maps a SKU part number to a coarse Office 365 plan by checking the branches from top to
		/// bottom. Each test compares the whole string, ignoring case, so 'o365_business' gives
		/// Business, and O365_BUSINESS never matches O365_BUSINESS_PREMIUM despite the shared
		/// prefix. This method uses none of the lookup tables, so adding a SKU to them does not
		/// change its result here.
		/// </summary>
		public static Office365PlansEnum GetOffice365Plan(string skuID)
		{
			// string.Compare with a null skuID returns a nonzero value rather than throwing, so
			// null fails every test and reaches the final default.
			if (string.Compare(skuID, "LITEPACK", StringComparison.InvariantCultureIgnoreCase) == 0 || 
				string.Compare(skuID, "LITEPACK_P2", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				return Office365PlansEnum.Small_Business;
			}
			else if (string.Compare(skuID, "MIDSIZEPACK", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				return Office365PlansEnum.Midsize_Business;
			}
			else if (string.Compare(skuID, "O365_BUSINESS", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				return Office365PlansEnum.Business;
			}
			else if (string.Compare(skuID, "O365_BUSINESS_PREMIUM", StringComparison.InvariantCultureIgnoreCase) == 0 || 
				string.Compare(skuID, "O365_BUSINESS_ESSENTIALS", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				// ESSENTIALS is grouped with PREMIUM, so a subscription with either part number is
				// reported as Business_Premium.
				return Office365PlansEnum.Business_Premium;
			}
			else if (string.Compare(skuID, "ENTERPRISEPACK", StringComparison.InvariantCultureIgnoreCase) == 0 ||
				string.Compare(skuID, "ENTERPRISEWITHSCAL", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				// ENTERPRISEWITHSCAL and ENTERPRISEPACK both give Enterprise, while
				// ENTERPRISEPREMIUM is not listed and falls to the default below.
				return Office365PlansEnum.Enterprise;
			}

			// Any other id gives Business_Premium too, including null, empty, SPE_E3 or
			// ENTERPRISEPREMIUM. A caller therefore cannot tell an unrecognized SKU from a real
			// Business_Premium match by the return value alone.
			return Office365PlansEnum.Business_Premium;
		}

		/// <summary>
		/// Looks up the licensing tier in _licensePlans, ignoring case, so 'win10_vda_e3' and
		/// 'Win10_VDA_E3' both give E3. Many SKUs share a tier: EMS, SPE_E3, DEVELOPERPACK and
		/// ENTERPRISEPACK all give E3, and M365EDU_A5_STUDENT and ENTERPRISEPREMIUM_FACULTY both
		/// give ST_P2.
		/// </summary>
		public static LicensePlanEnum GetLicensePlan(string skuPartNumber)
		{
			// TryGetValue does a single lookup. A null skuPartNumber throws ArgumentNullException
			// here rather than reaching the None branch.
			if (_licensePlans.TryGetValue(skuPartNumber, out LicensePlanEnum lPlan))
			{
				return lPlan;
			}
			else
			{
				// None marks any part number that is missing from the table, for example LITEPACK,
				// EXCHANGESTANDARD or an empty string.
				return LicensePlanEnum.None;
			}
		}

		/// <summary>
		/// Returns the readable name for a SKU, matched ignoring case, or echoes the id back
		/// unchanged when it is unknown, so a non-null input always yields something to display.
		/// For example, 'spe_e5' gives 'Microsoft 365 E5', and 'CUSTOM_SKU' gives 'CUSTOM_SKU'.
		/// </summary>
		public static string GetSkuDisplayName(string skuID)
		{
			// A null skuID throws ArgumentNullException from ContainsKey instead of being echoed
			// back.
			if (_skuToPlainText.ContainsKey(skuID))
			{
				return _skuToPlainText[skuID];
			}
			else
			{
				return skuID;
			}
		}

		/// <summary>
		/// Returns the default price for a SKU from _skuDefaultPrices, or null when none is listed.
		/// Null and 0.0 mean different things: FLOW_FREE, DEVELOPERPACK and STANDARDPACK_STUDENT
		/// return 0.0 because they are listed as free, while an unlisted SKU such as
		/// EXCHANGESTANDARD returns null. Keys match case-sensitively, so 'spe_e3' returns null
		/// although 'SPE_E3' returns 32.
		/// </summary>
		public static double? GetSkuDefaultPrice(string skuID)
		{
			// A null skuID throws ArgumentNullException here. Any missing key, including an empty
			// string, takes the null branch.
			if (_skuDefaultPrices.ContainsKey(skuID))
			{
				return _skuDefaultPrices[skuID];
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// Resolves a service-plan id in three stages: an exact, case-sensitive match in
		/// _serviceNameToPlainText, then substring tests, then the id itself. Several ids map to
		/// one name, so EXCHANGE_S_STANDARD and EXCHANGE_L_STANDARD both give 'Exchange Online
		/// (Plan 1)'. The results are display text only and cannot be turned back into ids.
		/// </summary>
		public static string GetServicePlanDisplayName(string servicePlanID)
		{
			// A null servicePlanID throws ArgumentNullException here, so the Contains calls below
			// never see null.
			if (_serviceNameToPlainText.ContainsKey(servicePlanID))
			{
				return _serviceNameToPlainText[servicePlanID];
			}
			else
			{
				// The substring tests are ordinal and case-sensitive and run in this order, so the
				// first match wins. 'SHAREPOINTWAC_GOV' contains both WAC and SHAREPOINT and gives
				// 'Office Web Apps', and 'WACONEDRIVESTANDARD' also gives 'Office Web Apps' rather
				// than 'OneDrive'. 'MCOEV' gives 'Lync Online'. A lowercase id such as 'mcoev'
				// fails every test and is returned unchanged, so reordering or case-folding these
				// branches changes the names that ids get.
				if (servicePlanID.Contains("WAC"))
					return "Office Web Apps";
				else if (servicePlanID.Contains("SHAREPOINT"))
					return "SharePoint Online";
				else if (servicePlanID.Contains("OFFICE"))
					return "Office Professional Plus";
				else if (servicePlanID.Contains("EXCHANGE"))
					return "Exchange Online";
				else if (servicePlanID.Contains("MCO"))
					return "Lync Online";
				else if (servicePlanID.Contains("ONEDRIVE"))
					return "OneDrive";
				else
					return servicePlanID;
			}
		}
	}
}
