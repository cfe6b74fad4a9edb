/*
 * NotSupportedException raised when the connected service lacks a feature, with a resource-string
 * message that CreateFor can format with the service host.
 */
namespace Daldalio.Adaxes.Utils
{
	using System;
	using System.Runtime.Serialization;
	using Daldalio.Adaxes.Interop;
	using System.Globalization;

	[Serializable]
	public class ServiceNotSupportFeatureException
		: NotSupportedException
	{
		public ServiceNotSupportFeatureException()
			: this(Adsi.Resources.Strings.AdaxesServiceNotSupportFeature)
		{ }

		public ServiceNotSupportFeatureException(string message)
			: base(message)
		{
			// HResult is replaced with the value ComHresult.FromWin32 gives for
			// ADM_E_NOTSUPPORTED2, so callers can recognize this error by code. The serialization
			// constructor leaves restoring it to the base Exception.
			HResult = ComHresult.FromWin32((int)COM_ERROR2_ENUM.ADM_E_NOTSUPPORTED2);
		}

		public ServiceNotSupportFeatureException(string message, Exception innerException)
			: base(message, innerException)
		{
			HResult = ComHresult.FromWin32((int)COM_ERROR2_ENUM.ADM_E_NOTSUPPORTED2);
		}

		protected ServiceNotSupportFeatureException(SerializationInfo info, StreamingContext context)
            :base(info, context)
        {}

		public static ServiceNotSupportFeatureException CreateFor(string serviceHost)
		{
			return new ServiceNotSupportFeatureException(string.Format(CultureInfo.CurrentCulture, Adsi.Resources.Strings.AdaxesServiceNotSupportFeatureTemplate, serviceHost));
		}
	}
}
