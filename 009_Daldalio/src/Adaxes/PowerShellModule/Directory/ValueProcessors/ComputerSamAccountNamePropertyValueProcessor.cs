/*
 * Handles sAMAccountName for computer objects by appending a trailing dollar sign to the value
 * before the base string processor converts it for the directory.
 */
using System;
using System.DirectoryServices;
using Daldalio.Adaxes.Adsi.Search;
using System.Security.Principal;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
	internal class ComputerSamAccountNamePropertyValueProcessor : StringPropertyValueProcessor
	{
		public ComputerSamAccountNamePropertyValueProcessor()
			: base("sAMAccountName")
		{
		}

		protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
		{
			var samAccountName = (string) propertyValue;
			// A null or empty value is left as is; "PC01" becomes "PC01$", while "PC01$" or
			// "PC01$" in any letter case is left unchanged because the check ignores case.
			if (!string.IsNullOrEmpty(samAccountName) && !samAccountName.EndsWith("$", StringComparison.OrdinalIgnoreCase))
				samAccountName += "$";
			return base.ConvertToDirectoryValue(samAccountName, connection);
		}
	}
}
