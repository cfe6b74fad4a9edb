/*
 * Caches password self-service report objects by report type, on top of the ObjectsCache base.
 * Each report type maps to its own serialized-object file in the PSSReports subfolder, and a
 * report's ReportType property serves as its key. Lock names are derived from the file name, so
 * each report type gets its own lock. A file that fails to load yields null instead of an
 * exception.
 */
using System;

using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
	internal class PssReportsCache
		: ObjectsCache<Interop.Adsi.PasswordSelfService.ADM_PSSREPORTTYPE_ENUM, AdmPasswordSelfServiceReport>
	{
		#region Properties

		protected override string CacheSubFolderName
		{
			get
			{
				return "PSSReports";
			}
		}

		protected override bool UseTempFolderToCacheFile
		{
			get
			{
				return true;
			}
		}

		#endregion


		protected override string GetCacheFileName(Interop.Adsi.PasswordSelfService.ADM_PSSREPORTTYPE_ENUM key)
		{
			switch(key)
			{
				case Interop.Adsi.PasswordSelfService.ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_ENROLLMENT:
					return "EnrollmentReport.SerializedObject";

				case Interop.Adsi.PasswordSelfService.ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_RESETPWD:
					return "PasswordResetReport.SerializedObject";

				case Interop.Adsi.PasswordSelfService.ADM_PSSREPORTTYPE_ENUM.ADM_PSSREPORTTYPE_BLOCKEDUSERS:
					return "BlockedUsersReport.SerializedObject";
			}

			// Any other value, including numeric values not defined in the enum, has no file and
			// throws.
			throw new ArgumentOutOfRangeException("key");
		}

		protected override Interop.Adsi.PasswordSelfService.ADM_PSSREPORTTYPE_ENUM GetKey(AdmPasswordSelfServiceReport obj)
		{
			if(obj == null)
				throw new ArgumentNullException("obj");

			return obj.ReportType;
		}

		protected override string GetMutexName(Interop.Adsi.PasswordSelfService.ADM_PSSREPORTTYPE_ENUM key)
		{
			// The fixed suffix is appended to the per-type file name, so each report type has a
			// distinct name; for example, ENROLLMENT gives "EnrollmentReport.SerializedObject"
			// followed by the suffix.
			return GetCacheFileName(key) + "27F23BDD-9824-452A-97BB-83BA49C32136";
		}

        protected override AdmPasswordSelfServiceReport HandleLoadFileException(
            string cacheFilePath, Exception exception)
        {
            // The exception and the path are discarded, so a failed load is returned as a null
            // report.
            return null;
        }
	}
}
