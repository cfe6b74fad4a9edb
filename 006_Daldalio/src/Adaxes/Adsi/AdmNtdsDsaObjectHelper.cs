/*
 * Reads a directory object's msDS-Behavior-Version and maps it to a domain functional level for
 * both the plain and pipelined NTDS DSA classes.
 */
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Implements logic of <see cref="AdmNtdsDsaObject"/> and <see cref="AdmNtdsDsaObjectPipelined"/> methods.
	/// </summary>
	internal static class AdmNtdsDsaObjectHelper
	{
		public static ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM GetMaxSupportedFunctionalLevel(IAdmTop obj)
		{
			MsDsBehaviorVersion behaviorVersion;
			// A missing attribute falls back to Windows2000 before conversion, while any other COM
			// error is rethrown to the caller.
			try
			{
				behaviorVersion = (MsDsBehaviorVersion)((IADs)obj).Get("msDS-Behavior-Version");
			}
			catch (COMException exc)
			{
				// ignore property-not-found only (E_ADS_PROPERTY_NOT_FOUND)
				if (exc.ErrorCode == unchecked((int)0x8000500D))
					behaviorVersion = MsDsBehaviorVersion.Windows2000;
				else
					throw;
			}

			return MsDsBehaviorVersionConverter.ConvertToDomainFunctionalLevel(behaviorVersion);
		}
	}
}
