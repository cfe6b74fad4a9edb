/*
 * Translates a legacy page name and its query parameters into a client-side state name and a
 * parameter dictionary. ConvertToState looks the page up case-insensitively in pageStateMap. It
 * then picks a parameter builder by the mapped state name rather than by the page. The builders
 * copy selected legacy values through SaveParameter into one shared dictionary, and the browse
 * builder turns a legacy path into a DirectoryObjectKey through ConvertPath. Unknown pages yield
 * null, and mapped states without a builder get an empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    public class LegacyUrlConverter : ILegacyUrlConverter
    {

        /// <summary>
        /// Several pages share one state, such as the object pages that all map to
        /// app.mainview.browse, so the page name is passed on and the browse and dispatcher
        /// builders can tell them apart. Keys compare with OrdinalIgnoreCase, so "signin" matches
        /// "SignIn".
        /// </summary>
        private readonly Dictionary<string, string> pageStateMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "SignIn", "app.preauthview.signin" },
            { "ChangePassword", "app.preauthview.changepassword" },
            { "ViewObject", "app.mainview.browse" },
            { "EditObject", "app.mainview.browse" },
            { "SelfPasswordReset", "app.preauthview.selfpasswordreset" },
            { "Offline", "app.preauthview.selfpasswordresetoffline" },
            { "MyProperties", "app.mainview.myproperties" },
            { "ExchangeTasks", "app.mainview.browse" },
            { "RenameObject", "app.mainview.browse" },
            { "CreateObject", "app.mainview.browse" },
            { "CopyObject", "app.mainview.browse" },
            { "AdvancedUserSettings", "app.mainview.browse" },
            { "SearchSimple", "app.mainview.advancedsearch" },
            { "SearchAlphabetical", "app.mainview.alphabeticalsearch" },
            { "HomeAction", "app.dispatcher" },
            { "PssEnroll", "app.dispatcher" },
            { "BasketPage", "app.mainview.basket" }
        };

        #region ILegacyUrlConverter Members

        /// <summary>
        /// Throws for a null or empty page or for null parameters before any lookup. Example: page
        /// "EditObject" maps to app.mainview.browse, runs the browse builder, and returns that
        /// state with editMode set to true.
        /// </summary>
        public StateData ConvertToState(string page, NameValueCollection parameters)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(page, "page");
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            string stateName;
            var stateParameters = new Dictionary<string, object>();
            if (pageStateMap.TryGetValue(page, out stateName))
            {
                // States with no case here (app.mainview.myproperties,
                // app.mainview.advancedsearch, app.mainview.alphabeticalsearch and
                // app.mainview.basket) are returned with an empty parameter dictionary.
                switch (stateName)
                {
                    case "app.preauthview.signin":
                    case "app.preauthview.changepassword":
                        SaveAuthParameters(stateParameters, parameters);
                        break;
                    case "app.preauthview.selfpasswordreset":
                    case "app.preauthview.selfpasswordresetoffline":
                        SaveSelfPasswordResetParameters(stateParameters, parameters);
                        break;
                    case "app.mainview.browse":
                        SaveManageDirectoryObjectParameters(page, stateParameters, parameters);
                        break;
                    case "app.dispatcher":
                        SaveStatelessParameters(page, stateParameters, parameters);
                        break;
                }

                return new StateData(stateName, stateParameters);
            }

            return null;
        }

        #endregion

        #region Stateful ui operation parameters

        /// <summary>
        /// Copies the values as raw strings. The NameValueCollection indexer gives null for a
        /// missing key, so an absent value is stored as null under its name rather than skipped.
        /// </summary>
        private static void SaveAuthParameters(
            Dictionary<string, object> stateParameters,
            NameValueCollection legacyParameters)
        {
            SaveParameter(stateParameters, "username", legacyParameters["username"]);
            SaveParameter(stateParameters, "password", legacyParameters["password"]);
        }

        /// <summary>
        /// Follows the same pattern as SaveAuthParameters for four keys, keeping the mixed-case
        /// ReturnUrl key as it is received.
        /// </summary>
        private static void SaveSelfPasswordResetParameters(
            Dictionary<string, object> stateParameters,
            NameValueCollection legacyParameters)
        {
            SaveParameter(stateParameters, "username", legacyParameters["username"]);
            SaveParameter(stateParameters, "winlogon", legacyParameters["winlogon"]);
            SaveParameter(stateParameters, "requestkey", legacyParameters["requestkey"]);
            SaveParameter(stateParameters, "ReturnUrl", legacyParameters["ReturnUrl"]);
        }

        /// <summary>
        /// Always adds editMode and objectKey. Because page is compared against distinct names, at
        /// most one of the page checks below matches. That means operation is added at most once
        /// and Add never meets a duplicate key.
        /// </summary>
        private static void SaveManageDirectoryObjectParameters(
            string page,
            Dictionary<string, object> stateParameters,
            NameValueCollection legacyParameters)
        {
            bool editMode = StringComparer.OrdinalIgnoreCase.Equals(page, "EditObject");
            SaveParameter(stateParameters, "editMode", editMode);

            // A path that ConvertPath cannot parse or type falls back to the raw guid parameter,
            // which may itself be null. So objectKey holds either a DirectoryObjectKey or a
            // string.
            DirectoryObjectKey objectKey = ConvertPath(legacyParameters["path"]);
            if (objectKey != null)
            {
                SaveParameter(stateParameters, "objectKey", objectKey);
            }
            else
            {
                SaveParameter(stateParameters, "objectKey", legacyParameters["guid"]);
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(page, "RenameObject"))
            {
                SaveParameter(
                    stateParameters,
                    "operation",
                    ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RENAME);
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(page, "CopyObject"))
            {
                SaveParameter(
                    stateParameters,
                    "operation",
                    ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_COPY);
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(page, "AdvancedUserSettings"))
            {
                SaveParameter(
                    stateParameters,
                    "operation",
                    ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT_USER_ADVANCED_PARAMETERS);
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(page, "CreateObject"))
            {
                SaveParameter(
                    stateParameters,
                    "operation",
                    ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE);
                SaveParameter(
                    stateParameters,
                    "objectType",
                    legacyParameters["objectType"]);
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(page, "ExchangeTasks"))
            {
                SaveParameter(
                    stateParameters,
                    "operation",
                    ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_TASKS);

                // CreateMailbox is used when exchangeTask is absent, empty or not an
                // invariant-culture integer. Example: "3" parses to 3 and is cast to ExcahngeTask;
                // Enum.ToObject accepts the number without checking that it names a defined
                // member.
                ExcahngeTask task = ExcahngeTask.CreateMailbox;
                var exchangeTask = legacyParameters["exchangeTask"];
                int taskValue;
                if (!string.IsNullOrEmpty(exchangeTask)
                    && int.TryParse(exchangeTask, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out taskValue))
                {
                    task = (ExcahngeTask)Enum.ToObject(typeof(ExcahngeTask), taskValue);
                }

                SaveParameter(stateParameters, "exchangeTask", task);
            }
        }

        /// <summary>
        /// Only HomeAction and PssEnroll reach this method through app.dispatcher, and any other
        /// page leaves the dictionary empty.
        /// </summary>
        private static void SaveStatelessParameters(
            string page,
            Dictionary<string, object> stateParameters,
            NameValueCollection legacyParameters)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(page, "HomeAction"))
            {
                string actionIdString = legacyParameters["id"];
                // actionId stays string.Empty when id is missing or not a GUID, so the stored
                // value is either a Guid or an empty string.
                object actionId = string.Empty;
                Guid tmpGuid;
                if (!string.IsNullOrEmpty(actionIdString) && Guid.TryParse(actionIdString, out tmpGuid))
                {
                    actionId = tmpGuid;
                }
                SaveParameter(stateParameters, "actionId", actionId);
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(page, "PssEnroll"))
            {
                SaveParameter(stateParameters, "pssEnroll", true);
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated name, so every builder must add
        /// each key only once.
        /// </summary>
        private static void SaveParameter(
            Dictionary<string, object> stateParameters,
            string parameterName,
            object parameter)
        {
            stateParameters.Add(parameterName, parameter);
        }

        #endregion

        #region IWebUIBrowser paths converter

        /// <summary>
        /// Tries to convert legacy path to key. Returns null if it is not able to convert specified path.
        /// </summary>
        /// <param name="legacyPath">Old string path to convert.</param>
        /// <returns>Appropriate key for specified path.</returns>
        private static DirectoryObjectKey ConvertPath(string legacyPath)
        {
            if (string.IsNullOrEmpty(legacyPath))
            {
                return null;
            }

            AdsPath path;
            // Only a FormatException from the AdsPath constructor becomes null; any other
            // exception propagates to the caller of ConvertToState.
            try
            {
                path = new AdsPath(legacyPath);
            }
            catch (FormatException)
            {
                return null;
            }

            // Path types other than DN, Guid and Sid fall through to the final null, which the
            // browse builder handles like an unparsable path.
            switch (path.PathType)
            {
                case AdsPathType.DN:
                    return new DNDirectoryObjectKey(path.DN);
                case AdsPathType.Guid:
                    return new GuidDirectoryObjectKey(path.Guid);
                case AdsPathType.Sid:
                    return new SidDirectoryObjectKey(path.Sid);
            }

            return null;
        }

        #endregion
    }
}
