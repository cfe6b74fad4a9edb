/*
 * Reads a service's schema while tolerating a missing service.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;


namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions
{
	static class AdmServiceExtensions
	{
		#region Methods (1)

		/// <summary>
		/// Instead of returning <c>null</c> exception - returns <c>null</c>.
		/// </summary>
		internal static IAdmServiceSchema GetSchemaOrDefault(this IAdmService admService)
		{
			// A null service yields null, so callers can chain this without a check; otherwise the
			// Schema property is returned as is.
			if (admService == null)
			{
				return null;
			}

			IAdmServiceSchema schema = admService.Schema;
			return schema;
		}

		#endregion Methods
	}
}
