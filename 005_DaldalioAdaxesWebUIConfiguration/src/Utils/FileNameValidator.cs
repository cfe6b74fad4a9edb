/*
 * Checks a file name against reserved device names such as con, nul or com1 and produces
 * validation errors tagged with the caller's scope. GetErrors yields them lazily, and GetError
 * returns the first one or null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	class FileNameValidator
	{
		#region Fields & Constants (3)

		private static string[] reserved = new string[] { "con", "prn", "aux", "nul", "com0", "com1", "com2", "com3", "com4", "com5", "com6", "com7", "com8",
			"com9", "lpt0", "lpt1", "lpt2", "lpt3", "lpt4", "lpt5", "lpt6", "lpt7", "lpt8", "lpt9", "clock$" };

		#endregion Fields

		#region Methods (2)

		public static IErrorInfo GetError(string scope, string fileName)
		{
			IErrorInfo error = GetErrors(scope, fileName).FirstOrDefault(item => item != null);
			return error;
		}

		public static IEnumerable<IErrorInfo> GetErrors(string scope, string fileName)
		{
			// The directory and the last extension are stripped and the rest is lowercased, so
			// "C:\out\COM1.txt" becomes "com1" and matches, while "nul.tar.gz" becomes "nul.tar"
			// and does not.
			fileName = Path.GetFileNameWithoutExtension(fileName);
			if (!string.IsNullOrEmpty(fileName))
			{
				fileName = fileName.ToLowerInvariant();

				var errors =
					from badWord in reserved
					where badWord == fileName
					let item = new { badWord, errorScope = scope }
					select
						ErrorInfo.CreateError(
							item.errorScope,
							Strings.InvalidWebUINameWarningCaptionText,
							string.Format(CultureInfo.InvariantCulture, Strings.InvalidFileNameTemplate, fileName));

				foreach (IErrorInfo error in errors)
				{
					yield return error;
				}
			}
		}

		#endregion Methods
	}
}
