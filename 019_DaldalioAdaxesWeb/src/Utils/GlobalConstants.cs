/*
 * Holds shared constants for the web application. These are application-relative (~) virtual paths
 * to client-side script folders, HTTP handlers and default user controls, plus directory object
 * type names, an operation name, container object classes and two minimum version values. The
 * values are only read here and hold no logic.
 */
using System;

namespace Daldalio.Adaxes.Web.Utils
{
	internal static class GlobalConstants
	{
		/// <summary>
		/// Each folder path here ends with a slash, so a file name can be appended directly, for
		/// example ClientSideDirectoryPath + "x.js" gives "~/ClientSide/x.js".
		/// </summary>
		public const string ClientSideDirectoryPath = @"~/ClientSide/";
		public const string ExternalsClientSideDirectoryPath = @"~/ClientSide/Externals/";
		public const string ApprovalRequestsClientSideDirectoryPath = @"~/ClientSide/ApprovalRequests/";
		public const string BasketClientSideDirectoryPath = @"~/ClientSide/Basket/";
		public const string CommonClientSideDirectoryPath = @"~/ClientSide/Common/";
		public const string FavoritesClientSideDirectoryPath = @"~/ClientSide/Favorites/";
		public const string MailClientSideDirectoryPath = @"~/ClientSide/Mail/";
		public const string ManageDirectoryClientSideDirectoryPath = @"~/ClientSide/ManageDirectory/";
		public const string PssClientSideDirectoryPath = @"~/ClientSide/PasswordSelfService/";
		public const string ReportsClientSideDirectoryPath = @"~/ClientSide/Reports/";
		public const string SearchClientSideDirectoryPath = @"~/ClientSide/Search/";
		public const string ValueProcessorsClientSideDirectoryPath = @"~/ClientSide/ValueProcessors/";
		public const string UnavailableObjectType = "adm-UnavailableObject";
		public const string WellKnownPrincipalsObjectType = "adm-wellKnownPrincipals";
		public const string SendFileHandlerUrl = @"~/SendFile.ashx";
		public const string GatewayServiceUrl = @"~/GatewayService.asmx";
		public const string ObjectImageHandlerUrl = @"~/ObjectImage.ashx";
		public const string CaptchaHandlerUrl = @"~/AdaxesCaptcha.ashx";

        /// <summary>
        /// These four are virtual paths to .ascx user controls, not folders.
        /// </summary>
        public const string DefaultDirectoryObjectCreator = "~/ManageDirectory/UserControls/PlainDirectoryObjectCreator.ascx";
        public const string DefaultDirectoryObjectEditor = "~/ManageDirectory/UserControls/PlainDirectoryObjectEditor.ascx";
        public const string DefaultDirectoryObjectViewer = "~/ManageDirectory/UserControls/PlainDirectoryObjectViewer.ascx";
		public const string DefaultDirectoryObjectRenameControl = "~/ManageDirectory/UserControls/PlainRenameControl.ascx";

		public const string AddToBasketOperationName = "AddToBasket";

        public static readonly string[] CommonContainerObjectTypes = new string[] { "organizationalUnit", "container", "builtinDomain", "organization" };

		/// <summary>
		/// These are static readonly rather than const because Version is a class. Each is parsed
		/// from its string once, when the type is initialized. Both hold the same version.
		/// </summary>
		public static readonly Version LitigationHoldDurationSupportedVersion = new Version("3.7.13315.0");
		public static readonly Version OwaForDevicesSupportedVersion = new Version("3.7.13315.0");
	}
}
