/*
 * Static helpers for the web interface configuration that query a service schema. Each falls back
 * to a default when the schema is absent or the lookup throws: display names fall back to the raw
 * name, visibility to shown, and the Exchange check to true. Two name lists are built lazily on
 * first read and then shared by every caller. One holds the default object classes used when no
 * schema is given; the other holds virtual attribute names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	internal static class WebInterfaceSchemaHelper
	{
		static HashSet<string> defaultUIObjectTypes;

		public static HashSet<string> DefaultUIObjectTypes
		{
			get
			{
				if (defaultUIObjectTypes == null)
				{
					var value = CreateDefaultUIObjectTypes();
					// Racing threads may each build a set; CompareExchange stores only the first,
					// and every caller returns that stored one.
					Interlocked.CompareExchange(ref defaultUIObjectTypes, value, null);
				}
				return defaultUIObjectTypes;
			}
		}

        static List<string> adaxesVirtualAttributes;
        public static IList<string> AdaxesVirtualAttributes
        {
            get
            {
                if (adaxesVirtualAttributes == null)
                {
                    var value = CreateAdaxesVirtualAttributes();
                    Interlocked.CompareExchange(ref adaxesVirtualAttributes, value, null);
                }
                return adaxesVirtualAttributes;
            }
        }

        public static string GetObjectTypeDisplayName(string objectTypeName, IAdmServiceSchema serviceSchema)
		{
			var result = objectTypeName;
			if (serviceSchema == null) return result;
			try
			{
				// Only COMException is caught here, and result keeps objectTypeName on failure.
				result = AdsiSchemaHelper.GetObjectClassDisplayName(serviceSchema, objectTypeName);
			}
			catch (COMException)
			{
				return result;
			}
			return result;
		}

		public static bool ShowObjectTypeInUi(IAdmServiceSchema serviceSchema, string objectTypeName)
		{
			// Without a schema, only the default classes are shown, matched ignoring case.
			if (serviceSchema == null) return DefaultUIObjectTypes.Contains(objectTypeName);
			IAdmClass objectClass;
			try
			{
				objectClass = AdsiSchemaHelper.GetObjectClassByName(serviceSchema, objectTypeName);
			}
			catch (COMException)
			{
				// Classes that cannot be looked up are shown rather than hidden.
				return true;
			}
			if (objectClass == null) return true;
			return ShowObjectTypeInUi(objectClass);
		}

		public static bool ShowObjectTypeInUi(IAdmClass objectClass)
		{
			// Hides every class whose OID starts with the fixed prefix, compared ignoring case.
			return !((IADsClass)objectClass).OID.StartsWith(
					"1.3.6.1.4.1.15741.2",
					StringComparison.OrdinalIgnoreCase
				);
		}

		/// <summary>
		/// The comparer makes lookups case-insensitive, so domaindns matches domainDns.
		/// </summary>
		private static HashSet<string> CreateDefaultUIObjectTypes()
		{
			return new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "user",
                "computer",
                "contact",
                "container",
                "domainDns",
                "group", 
                "organizationalUnit",
				"builtinDomain",
			};
		}

        private static List<string> CreateAdaxesVirtualAttributes()
        {
            // Order is kept as written, and this list instance is handed to every reader of
            // AdaxesVirtualAttributes.
            var list = new List<string>()
                {
                    "adm-RandomString",
                    "adm-RandomInteger",
                    "adm-CurrentDateTime",
                    "adm-InitiatorDN",
                    "adm-InitiatorSid",
                    "adm-InitiatorUserName",
                    "adm-InitiatorParentDN",
                    "adm-InitiatorDomainDN",
                    "adm-InitiatorFirstName",
                    "adm-InitiatorLastName",
                    "adm-InitiatorFullName",
                    "adm-InitiatorEmail",
                    "adm-InitiatorMobile",
                    "adm-InitiatorManagerEmail",
                    "adm-InitiatorManagerFirstName",
                    "adm-InitiatorManagerLastName",
                    "adm-InitiatorManagerFullName",
                    "adm-InitiatorManagerUserName",
                    "adm-InitiatorManagerMobile",
                    "adm-InitiatorManagerPhone",
                    "adm-ParentName",
                    "adm-ManagerEmail",
                    "adm-ManagerFirstName",
                    "adm-ManagerLastName",
                    "adm-ManagerFullName",
                    "adm-ManagerUserName",
                    "adm-ManagerMobile",
                    "adm-ManagerPhone",
                    "adm-WebInterfaceUrl",
                    "adm-PasswordExpires",
                    "adm-InactivityDuration",
                    "adm-AccountExpiresDaysLeft",
                    "adm-PasswordExpiresDaysLeft",
                };
return list;
        }
                
        internal static bool GetHasExchangeOrUnknown(IAdmService service)
		{
			try
			{
				if (service == null) return true;
				var domains = service.GetManagedDomains();
				// A missing service or domain list counts as unknown, which returns true.
				if (domains == null) return true;

				// An element not of the cast type throws inside the try and yields true; an empty
				// domain list yields false.
				var allDomains = domains.Cast<IAdmManagedDomainInfo2>();
				var anyExchange = allDomains.Any(d => d.IsExchangeSupported);
				return anyExchange;
			}
			catch
			{
				return true;
			}
		}

		#region Schema Cache

		/// <summary>
		/// Passes a null object class to the three-argument overload.
		/// </summary>
		internal static string GetPropertyDisplayName(string name, IAdmServiceSchema schema)
		{
			return GetPropertyDisplayName(name, null, schema);
		}

		internal static string GetPropertyDisplayName(string name, string objectClass, IAdmServiceSchema schema)
		{
			try
			{
				// Any exception returns the raw name unchanged.
				return AdsiSchemaHelper.GetPropertyDisplayName(name, objectClass, schema);
			}
			catch (Exception)
			{
				return name;
			}
		}

		#endregion
	}
}
