/*
 * Turns operation-parameter configuration elements into the matching settings objects for the web
 * interface. Build looks up the element's exact runtime type in a static table and creates the
 * paired settings type by reflection, passing the configuration type string to its constructor.
 * CreateOperationParameters instead picks a settings class from an operation name. Both return a
 * WebInterfaceOperationParametersSettings, so callers handle every variant through the base type.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers
{
    internal static class Builder
    {
        private const StringComparison oic =
            StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// Keys are exact element types, each paired with the settings type built for it. The
        /// static initializer fills the table once, and after that the code only reads it.
        /// </summary>
        static System.Collections.Generic.Dictionary<Type, Type> map =
                            new System.Collections.Generic.Dictionary<Type, Type>()
                            {
                                {
                                    typeof(Daldalio.Adaxes.Web.Configuration.Exchange.ExchangeTaskOperationParametersElement),
                                    typeof(WebInterfaceExchangeTaskOperationParametersSettings)
                                },
                              {
                                    typeof(Daldalio.Adaxes.Web.Configuration.ResetPassword.ResetPasswordOperationParametersElement),
                                    typeof(Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.ResetPassword.OperationParametersSettings)
                                },
                              {
                                    typeof(Daldalio.Adaxes.Web.Configuration.ManageDirectory.DirectoryObjectMemberOfOperationParametersElement),
                                   typeof(WebInterfaceMemberOfOperationParametersSettings)
                                },
                               {
                                   typeof(Daldalio.Adaxes.Web.Configuration.ManageDirectory.DirectoryObjectMembersOperationParametersElement),
                                   typeof(WebInterfaceMembersOperationParametersSettings)
                               }
                            };

        /// <summary>
        /// Returns null when the element is null or when its type has no entry in the table.
        /// </summary>
        internal static WebInterfaceOperationParametersSettings Build(
            Daldalio.Adaxes.Web.Configuration.OperationParametersBaseElement element,
            string configurationType)
        {
            if (element == null) return null;
            // GetType gives the runtime type, so the lookup is exact. A class derived from a
            // listed element type has no key of its own, so it yields null.
            Type type = element.GetType();
            Type settingsType;
            if (!map.TryGetValue(type, out settingsType))
                return null;

            // Each mapped settings type needs a public constructor that takes a single string, or
            // Activator.CreateInstance throws MissingMethodException. The as cast gives null
            // instead of throwing when the created object is not a
            // WebInterfaceOperationParametersSettings.
            WebInterfaceOperationParametersSettings result =
                Activator.CreateInstance(settingsType, new object[]{ configurationType}) as WebInterfaceOperationParametersSettings;

            if (result == null) return null;
            return result;
        }

        /// <summary>
        /// Matches operationName ignoring case, so "ADDMEMBERS" selects the members settings. A
        /// null or unrecognised name falls through to the plain base settings.
        /// </summary>
        internal static WebInterfaceOperationParametersSettings CreateOperationParameters(
            string configurationType, string operationName)
        {
            WebInterfaceOperationParametersSettings settings;

            if ("addMembers".Equals(operationName, oic))
            {
                settings = new WebInterfaceMembersOperationParametersSettings(configurationType);
            }
            else if ("addToGroup".Equals(operationName, oic))
            {
                settings = new WebInterfaceMemberOfOperationParametersSettings(configurationType);
            }
            else
            {
                settings = new WebInterfaceOperationParametersSettings(configurationType);
            }
            return settings;
        }           
    }
}
