/*
 * Builds DirectoryComException instances from an HRESULT, taking the message text from the system
 * message tables with activeds.dll as an extra source. CreateException first calls the virtual
 * GetErrorMessage and then the virtual CreateException(message), so a subclass can replace either
 * step. The protected constructor leaves HResult at zero for subclasses to set through the setter.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi
{
	public class ComExceptionBuilder
	{
		public ComExceptionBuilder(int hResult, Exception innerException = null)
		{
			this.hResult = hResult;
			this.innerException = innerException;
		}

		protected ComExceptionBuilder() { }

		protected int HResult
		{
			get
			{
				return this.hResult;
			}
			set
			{
				this.hResult = value;
			}
		}

		protected Exception InnerException
		{
			get { return this.innerException; }
		}

		public DirectoryComException CreateException()
		{
			string message = GetErrorMessage();
			return CreateException(message);
		}

		protected virtual DirectoryComException CreateException(string message)
		{
			return new DirectoryComException(message, HResult, InnerException);
		}

		protected virtual string GetErrorMessage()
		{
			return GetErrorMessage(HResult);
		}

		protected internal static string GetErrorMessage(int hResult)
		{
			// HRESULTs in the Win32 facility are looked up by the error code that
			// ComHresult.GetErrorCode extracts; all others are looked up by their full value.
			string message = ErrorHelper.FormatSystemMessage(
				ComHresult.GetFacility(hResult) == (int)ComFacility.Win32 ? ComHresult.GetErrorCode(hResult) : hResult,
				SafeNativeMethods.GetModuleHandle(adsModuleName)
				);

			// When no system text is found, the lowercase hex form is used instead; for example
			// 0x80070005 is shown as "80070005".
			if (String.IsNullOrEmpty(message))
				message = String.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorNumberTemplate, hResult.ToString("x", CultureInfo.CurrentCulture));

			return message;
		}

		private int hResult;
		private Exception innerException;

		private const string adsModuleName = "activeds.dll";
	}
}
