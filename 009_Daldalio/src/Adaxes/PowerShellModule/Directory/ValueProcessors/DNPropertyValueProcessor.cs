/*
 * Converts values for attributes that hold distinguished names. A string that is already a valid
 * DN, or has the <SID=...> or <GUID=...> form, is written unchanged. Anything else is resolved
 * through IdentityResolver as an object of the target type, and that object's DN is written.
 * Arbitrary input passes through unconverted, so resolution happens only when the directory value
 * is built.
 */
using System;
using System.DirectoryServices;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
	internal class DNPropertyValueProcessor : StringPropertyValueProcessor
	{
		public DNPropertyValueProcessor(string directoryAttribute, ADObjectTypeDescriptor targetObjectTypeDescriptor)
			: base(directoryAttribute)
		{
			this.targetObjectTypeDescriptor = targetObjectTypeDescriptor;
		}

		protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
		{
			return arbitraryValue;
		}

		protected override object ConvertToDirectoryValue(object propertyValue, AdsConnection connection)
		{
			return ConvertValueToDN(propertyValue, connection);
		}

		private string ConvertValueToDN(object value, AdsConnection connection)
		{
			var stringValue = value as string;
			if (stringValue != null)
			{
				if (DN.IsValid(stringValue))
					return stringValue;
				// Both prefix and suffix checks are ordinal, so a lower-case "<sid=...>" does not
				// match and falls through to identity resolution.
				if (stringValue.StartsWith("<SID=", StringComparison.Ordinal) || stringValue.StartsWith("<GUID=", StringComparison.Ordinal))
					if (stringValue.EndsWith(">", StringComparison.Ordinal))
						return stringValue;
			}

			var identityResolvingContext = new IdentityResolvingContext(connection, value, targetObjectTypeDescriptor);
			// The resolver result is cast to ADObject, so a result of any other type throws
			// InvalidCastException here.
			var resolvedObject = (ADObject) IdentityResolver.ResolveIdentity(identityResolvingContext);

			return resolvedObject.AdsPath.DN;
		}

		private readonly ADObjectTypeDescriptor targetObjectTypeDescriptor;
	}
}
