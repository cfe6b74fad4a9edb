/*
 * Carries an ADSI error (code, message and provider) and moves it to and from ADSI's last-error
 * state through the native ADsGetLastError and ADsSetLastError calls. GetLast reads that state
 * into fixed buffers and copies it into a new instance. SetLast writes a given error, and
 * ClearLast resets the state to code 0 with null text.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	public class AdsiError
	{
		/// <summary>The ADSI error code of a property that the object does not hold.</summary>
		public const int E_ADS_PROPERTY_NOT_FOUND = ComHresult.E_ADS_PROPERTY_NOT_FOUND;

		#region Private fields
		private int errorCode;
		private string errorMessage;
		private string provider;
		#endregion Private fields

		#region Constructors
		public AdsiError(int errorCode, string errorMessage, string provider)
		{
			this.errorCode = errorCode;
			this.errorMessage = errorMessage;
			this.provider = provider;
		}
		#endregion Constructors

		#region Properties
		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
		}

		public string Provider
		{
			get
			{
				return provider;
			}
		}
		#endregion Properties

		#region Methods
		public static AdsiError GetLast()
		{
			int _errorCode;
			// Each buffer's capacity equals the length passed to the native call, so change each
			// pair together.
			StringBuilder _errorMessage = new StringBuilder(256);
			int nameBuffLen = 256;
			StringBuilder providerName = new StringBuilder(256);
			int providerBuffLen = 256;

			SafeNativeMethods.ADsGetLastError(out _errorCode, _errorMessage, nameBuffLen, providerName, providerBuffLen);

			// The returned instance has only getters, so later changes to the last-error state do
			// not alter it.
			return new AdsiError(_errorCode, _errorMessage.ToString (), providerName.ToString());
		}

		public static void SetLast(AdsiError adsiError)
		{
			if (adsiError == null)
			{
				throw new ArgumentNullException("adsiError");
			}

			SetLast(adsiError.ErrorCode, adsiError.ErrorMessage, adsiError.Provider);
		}

		public static void SetLast(int errorCode, string errorMessage, string provider)
		{
			SafeNativeMethods.ADsSetLastError(errorCode, errorMessage, provider);
		}

		public static void ClearLast()
		{
			// Code 0 with null message and provider resets the last-error state.
			SafeNativeMethods.ADsSetLastError(0, null, null);
		}
		#endregion Methods
	}
}
