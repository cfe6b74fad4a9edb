using System;
using Daldalio.Lorverio.Resources;
using Daldalio.Lorverio.Utils;

namespace Daldalio.Lorverio.Adsi
{
	/// <summary>
	/// Constructs object is-unbound exceptions with the specified details.
	/// </summary>
	public  class  UnboundObjectExceptionBuilder :  ComExceptionBuilder
	{



		#region Construction

		/// <summary>
		/// Initializes a new instance of the UnboundObjectExceptionBuilder class.
		/// </summary>
		/// <param name="objectPath">ADsPath of the unbound object.</param>
		/// <exception cref="ArgumentNullException"><paramref name="objectPath"/> is a null reference.</exception>
		public UnboundObjectExceptionBuilder( AdsPath objectPath )
			: base( AdsObjectUnboundErrorCode, null )
		{
			// Checked in the constructor so that GetErrorMessage can use the path without a null
			// check.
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
				AdsiStrings.ErrorObjectIsUnboundTemplate,
				objectName );

			return details;
		}

		#endregion



		/// <summary>
		/// ADSI HRESULT for an unbound object; unchecked keeps the high bit as a negative int.
		/// </summary>
		private const int AdsObjectUnboundErrorCode = unchecked( (int)0x80005009 );

		private AdsPath objectPath;
	}
}
