/*
 * Copies O365 property settings into a new ViewModel and back again, field by field.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.O365
{
	internal static class Translator
	{
		internal static ViewModel Translate(WebInterfaceO365PropertiesSettings source)
		{
			// ShowAllChecked has no stored counterpart and is derived as the complement of
			// ShowSpecified. Licenses is copied into a new list, so edits in the view leave the
			// settings' own collection unchanged until the reverse translation.
			ViewModel vm = new ViewModel
			{
				DisplayOnlySpecificFieldsChecked = source.DisplayOnlySpecificFields,
				TenantChecked = source.TenantEnabled,
				LocationChecked = source.LocationEnabled,
				SignInStatusChecked = source.SignInStatusEnabled,
				LicensesChecked = source.LicensesEnabled,
				ShowAllChecked = !source.ShowSpecified,
				ShowSpecifiedChecked = source.ShowSpecified,
				Licenses = new List<String>(source.Licenses)
			};

			return vm;
		}

		internal static void Translate(ViewModel source, WebInterfaceO365PropertiesSettings dst)
		{
			dst.DisplayOnlySpecificFields = source.DisplayOnlySpecificFieldsChecked;
			dst.TenantEnabled = source.TenantChecked;
			dst.LocationEnabled = source.LocationChecked;
			dst.SignInStatusEnabled = source.SignInStatusChecked;
			dst.LicensesEnabled = source.LicensesChecked;
			// Only ShowSpecified is written back; ShowAllChecked is rebuilt from it on the next
			// load.
			dst.ShowSpecified = source.ShowSpecifiedChecked;
			// ToArray gives the settings a snapshot, so later edits to the model's list do not
			// reach them.
			dst.Licenses = source.Licenses.ToArray();
		}
	}
}
