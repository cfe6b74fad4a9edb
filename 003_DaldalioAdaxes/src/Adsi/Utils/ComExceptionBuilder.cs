using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Represents a helper class that is able to create exceptions with specified parameters
	/// </summary>
	public class ComExceptionBuilder
	{
		private int hResult;
		private readonly Exception innerException;

		private const string adsModuleName = "activeds.dll";

		/// <summary>
		/// Initializes a new instance of the <see cref="ComExceptionBuilder"/> class.
		/// </summary>
		public ComExceptionBuilder(int hResult, Exception innerException)
		{
			this.hResult = hResult;
			this.innerException = innerException;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ComExceptionBuilder"/> class.
		/// This constructor is used for the inheritance purposes
		/// </summary>
		protected ComExceptionBuilder()
		{ }

		/// <summary>
		/// Gets or sets an HRESULT value
		/// </summary>
		protected int HResult
		{
			get { return this.hResult; }
			set { this.hResult = value; }
		}

		/// <summary>
		/// Gets an inner exception
		/// </summary>
		protected Exception InnerException
		{
			get { return this.innerException; }
		}

		/// <summary>
		/// Creates a new exception using given HRESULT
		/// </summary>
		/// <returns>Instance of the <see cref="DirectoryComException"/> class</returns>
		public DirectoryComException CreateException()
		{
			string message = GetErrorMessage();
			return CreateException(message);
		}

		/// <summary>
		/// Creates a new exception using given HRESULT and error message
		/// </summary>
		/// <param name="message">Error message</param>
		/// <returns>Instance of the <see cref="DirectoryComException"/> class</returns>
		protected virtual DirectoryComException CreateException(string message)
		{
			return new DirectoryComException(message, this.HResult, this.InnerException);
		}

		/// <summary>
		/// Obtains error message for the CreateException method
		/// </summary>
		/// <returns>Error message.</returns>
		protected virtual string GetErrorMessage()
		{
			return GetErrorMessage(this.HResult);
		}

		/// <summary>
		/// Obtains error message using given HRESULT
		/// </summary>
		/// <param name="hResult">HRESULT value</param>
		/// <returns>Error message</returns>
		protected internal static string GetErrorMessage(int hResult)
		{
			// For Win32-facility HRESULTs, the bare Win32 code is looked up. Other codes are
			// looked up whole, and the ADSI module's message table is searched along with the
			// system table.
			string message = ErrorHelper.FormatSystemMessage(
				ComHresult.GetFacility(hResult) == ComHresult.FACILITY_WIN32
					? ComHresult.GetErrorCode(hResult)
					: hResult,
				SafeNativeMethods.GetModuleHandle(adsModuleName));

			if (string.IsNullOrEmpty(message))
				message = string.Format(CultureInfo.CurrentCulture, Resources.AdsiStrings.ErrorNumberTemplate, hResult.ToString("x", CultureInfo.CurrentCulture));

			return message;
		}
	}
}
