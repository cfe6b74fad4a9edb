/*
 * Resolves value references in report predefined objects using a context factory built from report
 * arguments. It handles either one object through the COM-visible method or an array through an
 * internal static helper.
 */
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Utils;
using ValueReferencesLinq = Daldalio.Adaxes.Utils.ValueReferences.IResolveValueReferenceContextFactory;

namespace Daldalio.Adaxes.Reports
{
	[System.Runtime.InteropServices.Guid("D15217B0-C62F-4834-A67F-A66CE86BE4F6")]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ProgId("Adaxes.AdmReportPredefinedObject")]
	public class AdmReportPredefinedObject : AdmPredefinedObject,
		IAdmReportPredefinedObject, IAdmPredefinedObject
	{
		public AdmReportPredefinedObject()
		{
		}

		#region IAdmReportPredefinedObject Members

		public IAdmReportPredefinedObject ResolveValueReferences(IAdmReportArguments argumentsArg, out string[] warningsArg)
		{
			// A null argument also fails this check, so null and any IAdmReportArguments other
			// than AdmReportArguments both throw InvalidCastException.
			if (!(argumentsArg is AdmReportArguments))
			{
				throw new System.InvalidCastException();
			}

			ValueReferencesLinq factory = new ResolveReportValueReferenceContextFactory(argumentsArg);

			// If the base result is not an IAdmReportPredefinedObject, the ?? operator turns the
			// null from as into an InvalidCastException.
			return base.ResolveValueReferences(factory, out warningsArg)
					as IAdmReportPredefinedObject
				?? throw new System.InvalidCastException();
		}

		#endregion

		/// <summary>
		/// When args is null, or src is null or empty, src is returned as it is and the resolver
		/// adds nothing to warnings. Otherwise the elements are cast to the base interface,
		/// resolved together, then cast back, and Cast throws if a resolved element is not a report
		/// object.
		/// </summary>
		internal static IAdmReportPredefinedObject[] ResolveValueReferences(
				IAdmReportPredefinedObject[] src, IAdmReportArguments args, List<string> warnings)
		{
			if (args == null)
			{
				return src;
			}

			if (src == null || src.Length == 0)
			{
				return src;
			}

			var retval = AdmPredefinedObject.ResolveValueReferences(src.Cast<IAdmPredefinedObject>().ToArray(),
				new ResolveReportValueReferenceContextFactory(args), warnings);

			return retval.Cast<IAdmReportPredefinedObject>().ToArray();
		}
	}
}
