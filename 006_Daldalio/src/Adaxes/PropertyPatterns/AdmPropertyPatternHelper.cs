/*
 * Reads and writes property pattern settings as attributes on any IAdmObject through its IADs
 * interface, and builds the pattern's item and activity scope collections. Getters take the first
 * element of the array GetEx returns, and setters pass the value to Put. Disabled is stored
 * inverted, as adm-Enabled.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Metadata;

namespace Daldalio.Adaxes.PropertyPatterns
{
	static class AdmPropertyPatternHelper
	{
		#region Public Members

		/// <summary>
		/// Wrapper over IADs.GetEx("description")
		/// </summary>
		/// <param name="pattern"></param>
		public static string GetDescription(IAdmObject pattern)
		{
			return (string)((object[])((IADs)pattern).GetEx("description"))[0];
		}

		/// <summary>
		/// Wrapper over IADs.Put("description", description)
		/// </summary>
		/// <param name="pattern"></param>
		/// <param name="description"></param>
		public static void SetDescription(IAdmObject pattern, string description)
		{
			((IADs)pattern).Put("description", description);
		}

		static public bool GetDisabled(IAdmObject pattern)
		{
			try
			{
				// The attribute is adm-Enabled, so the value is negated: a stored true reads as
				// Disabled false.
				return !(bool)((object[])((IADs)pattern).GetEx("adm-Enabled"))[0];
			}
			catch (COMException ex)
			{
				// This one COM error code reads as not disabled;
				// GetGenerateDefaultValueDuringCreating and GetConstraints treat the same code as
				// a missing attribute. Any other COM error propagates.
				if (ex.ErrorCode == -2147463155)
					return false;
				throw;
			}
		}

		static public void SetDisabled(IAdmObject pattern, bool value)
		{
			((IADs)pattern).Put("adm-Enabled", !value);
		}

		static public string GetObjectType(IAdmObject pattern)
		{
			return (string)((object[])((IADs)pattern).GetEx("adm-ObjectType"))[0];
		}

		static public void SetObjectType(IAdmObject pattern, string objectType)
		{
			((IADs)pattern).Put("adm-ObjectType", objectType);
		}

		static public string GetAdditionalObjectType(IAdmObject pattern)
		{
			return (string)((object[])((IADs)pattern).GetEx("adm-AdditionalObjectType"))[0];
		}

		static public void SetAdditionalObjectType(IAdmObject pattern, string objectType)
		{
			((IADs)pattern).Put("adm-AdditionalObjectType", objectType);
		}

		public static IAdmCollection CreateActivityScopeItems(IAdmObject pattern)
		{
			// Items of class adm-ActivityScopeItem are held under adm-ActivityScopeItems, with
			// item management allowed and sorting off; CreateItems differs only in the attribute
			// and the default class.
			AdmCollectionSettings settings = new AdmCollectionSettings(
				pattern,
				"adm-ActivityScopeItems");
			settings.CanManageItems = true;
			settings.DefaultItemObjectClass = "adm-ActivityScopeItem";
			settings.Sorted = false;

			return AdmCollectionBase.Create(settings);
		}

		public static IAdmCollection CreateItems(IAdmObject pattern)
		{
			AdmCollectionSettings settings = new AdmCollectionSettings(
				pattern,
				"adm-PropertyPatternItems");
			settings.CanManageItems = true;
			settings.DefaultItemObjectClass = "adm-PropertyPatternItem";
			settings.Sorted = false;

			return AdmCollectionBase.Create(settings);
		}

		#endregion
	}
}
