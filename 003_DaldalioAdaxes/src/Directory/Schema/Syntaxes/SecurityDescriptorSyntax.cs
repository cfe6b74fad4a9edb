/*
 * Converts security descriptors between the in-memory IADsSecurityDescriptor form, the binary form
 * exchanged with LDAP, and text. FromAny normalizes input to an IADsSecurityDescriptor, ToLdap
 * turns it back into bytes, FromLdap keeps LDAP values as a byte array, and ToStringCore renders
 * either form through AdmSecurityDescriptor.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using SecurityDescriptorConvertor = Daldalio.Adaxes.Adsi.SecurityDescriptorConvertor;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	class SecurityDescriptorSyntax : Syntax
	{
		public override SyntaxType Type { get { return SyntaxType.SecurityDescriptor; } }

		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			return ADSTYPEENUM.ADSTYPE_NT_SECURITY_DESCRIPTOR;
		}

		public override object FromAny(object value, LocalizationContext context)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			// Type checks run in order. An existing descriptor is returned as is, a byte array is
			// read as binary form, and a string is read as SDDL. Anything else, such as an int,
			// throws.
			IADsSecurityDescriptor sd = value as IADsSecurityDescriptor;
			if (sd != null)
			{
				return sd;
			}

			byte[] rawSd = value as byte[];
			if (rawSd != null)
			{
				return SecurityDescriptorConvertor.ConvertBinaryFormToSecurityDescriptor(rawSd);
			}

			string sSd = value as string;
			if (sSd != null)
			{
				return SecurityDescriptorConvertor.ConvertSddlFormToSecurityDescriptor(sSd);
			}

			throw CreateCanNotConvertException(value.GetType(), typeof(IADsSecurityDescriptor));
		}

		public override object ToLdap(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			IADsSecurityDescriptor securityDescriptor = value as IADsSecurityDescriptor;
			if (securityDescriptor != null)
			{
				return SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(securityDescriptor);
			}

			// A value that is not a descriptor must already be a byte array, such as one returned
			// by FromLdap. Any other type throws InvalidCastException here.
			return (byte[]) value;
		}

		public override object FromLdap(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			return LdapValueToByteArray(value);
		}

		protected override string ToStringCore(object value, LocalizationContext context)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			AdmSecurityDescriptor admSd = (value as AdmSecurityDescriptor);
			if (admSd != null)
			{
				return admSd.ToString();
			}
			// Values that are not already an AdmSecurityDescriptor, such as the raw bytes from
			// FromLdap, are passed to its constructor before formatting.
			return new AdmSecurityDescriptor(value).ToString();
		}
	}
}
