using System;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Constructs an instance of a <see cref="DirectoryComException"/> which specifies that a
	/// property is read-only.
	/// </summary>
	public class ReadOnlyPropertyExceptionBuilder : ComExceptionBuilder
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ReadOnlyPropertyExceptionBuilder"/> class.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <exception cref="ArgumentNullException"><i>propertyName</i> is <i>null</i>.</exception>
		/// <exception cref="ArgumentException"><i>propertyName</i> is empty.</exception>
		public ReadOnlyPropertyExceptionBuilder(string propertyName) :
			base(ComHresult.FromWin32(PropertyIsReadOnlyErrorCode), null)
		{
			// Throws for null or empty before the name is stored, so GetErrorMessage always has a
			// name to format.
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			this.propertyName = propertyName;
		}

		#endregion

		#region Data

		/// <summary>
		/// Win32 code that is turned into the HRESULT of every exception this builder creates.
		/// </summary>
		private const int PropertyIsReadOnlyErrorCode = 8245;

		private readonly string propertyName;

		#endregion

		#region Overrides

		/// <summary>
		/// Gets the error message associated with the exception that will be created.
		/// </summary>
		/// <returns>The error message associated with the exception that will be created.</returns>
		protected override string GetErrorMessage()
		{
			// The property name is enclosed in a consistent format before it is inserted into the
			// template.
			return ExceptionHelper.FormatMessage(AdsiStrings.ErrorPropertyIsReadOnlyTemplate,
				FormattedMessageUtils.EnclosePropertyName(propertyName, false));
		}

		#endregion
	}
}
