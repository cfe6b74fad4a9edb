/*
 * Finds the parameter list for a holder ID by trying it first as a custom command ID and then as a
 * report ID. A command's Parameters are returned directly. For a report, the generator's
 * parameters are cast to IAdmParameter, and errors there are rethrown or turned into null
 * according to throwExceptionOnError. An empty or unmatched ID throws a DirectoryComException
 * carrying ERROR_DS_NO_SUCH_OBJECT when the flag is set, and returns null otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.CustomCommands;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Reports;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Parameters {
	internal static class AdmParameterQueries {
		public static IAdmParameter[] GetParametersByHolderId( string holderId, bool throwExceptionOnError ) {
			if( !string.IsNullOrEmpty( holderId ) ) {
				AdmSearchResult cmd = CustomCommandQueries.FindCommandById( holderId, false );
				if( cmd != null ) {
					// Binding a command and reading its parameters happen outside any try block,
					// so their errors propagate whatever the flag says.
					return ( ( IAdmCustomCommand )AdmObjectBinder.BindToObject( cmd, null, false ) ).Parameters;
				}
				AdmSearchResult report = ReportQueries.FindReportById( holderId, false );
				if( report != null ) {
					var rep = ( IAdmReport )AdmObjectBinder.BindToObject( report, null, false );
					try {
						// A null parameter collection yields null through the ?. operator, not an
						// empty array.
						return rep.GetConfiguration().Generator.Parameters?.Cast<IAdmParameter>().ToArray();
					} catch( Exception ) {
						if( throwExceptionOnError ) {
							throw;
						}
						return null;
					}
				}
			}
			if( throwExceptionOnError ) {
				throw new DirectoryComException( string.Format( CultureInfo.CurrentCulture, Strings.ErrorObjectWithIdNotFoundTemplate, holderId ), ComHresult.FromWin32( ( int )ComHresult.ERROR_DS_NO_SUCH_OBJECT ) );
			}
			return null;
		}
	}
}
