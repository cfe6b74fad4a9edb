using System;
using System.Collections;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Security descriptors are compared by their binary form, byte by byte; null counts as equal
	/// only to null.
	/// </summary>
	public class AdsSecurityDescriptorEqualityComparer : EqualityComparer<IADsSecurityDescriptor>, IComparer
	{
		private static readonly AdsSecurityDescriptorEqualityComparer instance = new AdsSecurityDescriptorEqualityComparer();

		private AdsSecurityDescriptorEqualityComparer()
		{
		}

		public static AdsSecurityDescriptorEqualityComparer Instance
		{
			get { return instance; }
		}

		public override bool Equals(IADsSecurityDescriptor x, IADsSecurityDescriptor y)
		{
			if (x == null || y == null)
			{
				return x == null && y == null;
			}

			return new CollectionEqualityComparer<byte>().Equals(
				SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(x),
				SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(y));
		}

		public override int GetHashCode(IADsSecurityDescriptor obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			return new CollectionEqualityComparer<byte>().GetHashCode(
				SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(obj));
		}

		/// <summary>
		/// Orders by the binary forms. If either side is not a security descriptor, the default
		/// object comparer is used instead.
		/// </summary>
		public int Compare(object x, object y)
		{
			IADsSecurityDescriptor descriptorX = x as IADsSecurityDescriptor;
			if (descriptorX != null)
			{
				IADsSecurityDescriptor descriptorY = y as IADsSecurityDescriptor;
				if (descriptorY != null)
				{
					return ByteArrayComparer.Default.Compare(
						SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(descriptorX),
						SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(descriptorY));
				}
			}

			return Comparer<object>.Default.Compare(x, y);
		}
	}
}
