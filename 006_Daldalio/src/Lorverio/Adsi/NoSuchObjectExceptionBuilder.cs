using System;
using Daldalio.Lorverio.Resources;
using Daldalio.Lorverio.Utils;
using ErrorCode = Daldalio.Lorverio.Interop.ComHresult;

namespace Daldalio.Lorverio.Adsi
{
	/// <summary>
	/// Constructs object not-exist exceptions with the specified details.
	/// </summary>
	public  class  NoSuchObjectExceptionBuilder :  ComExceptionBuilder
	{



		#region Construction

		/// <summary>
		/// Initializes a new instance of the NoSuchObjectExceptionBuilder class.
		/// </summary>
		/// <param name="objectPath">ADsPath of the missing object.</param>
		/// <exception cref="ArgumentNullException"><paramref name="objectPath"/> is a null reference.</exception>
		public NoSuchObjectExceptionBuilder( AdsPath objectPath )
			: base( ErrorCode.FromWin32( ErrorDsNoSuchObject ), null )
		{
			// Checked in the constructor so that GetErrorMessage can dereference the path without
			// a null check.
			if ( objectPath == null ) {
				throw new ArgumentNullException( "objectPath" );
			}

			this.objectPath = objectPath;
		}
		#endregion



		#region Message formatting override methods

		/// <summary>
		/// Returns the full message describing the error.
		/// </summary>
		/// <returns>Constructed message string.</returns>
		protected override string GetErrorMessage()
		{
			// Global catalog paths show only the object name, while other paths show the whole
			// ADsPath enclosed for display.
			string objectName;

			// For GC path, use just the object name, for LDAP use the full path to object.
			if ( objectPath.PathType == AdsPathType.GlobalCatalog ) {
				objectName = ObjectNameHelper.GetObjectNameForErrorMessage( objectPath );
			} else {
				objectName = FormattedMessageUtils.EncloseObjectName( objectPath.ToString(), false );
			}

			// Format details
			string details = ExceptionHelper.FormatMessage(
				AdsiStrings.ErrorObjectNotExistTemplate,
				objectName );

			return details;
		}

		#endregion



		/// <summary>
		/// Win32 code passed through ComHresult.FromWin32, so the exception carries the matching
		/// HRESULT rather than the raw number.
		/// </summary>
		private const int ErrorDsNoSuchObject = 8240;

		private AdsPath objectPath;
	}
}
