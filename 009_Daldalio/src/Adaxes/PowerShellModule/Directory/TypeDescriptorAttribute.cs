/*
 * Class-level attribute that names the ADEntityTypeDescriptor subtype describing an entity class.
 * The constructor checks its argument at once: a null type throws ArgumentNullException, and a
 * type that is not derived from ADEntityTypeDescriptor throws ArgumentException. A bad descriptor
 * therefore fails as soon as the attribute is read through reflection.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class TypeDescriptorAttribute : Attribute
	{
		private readonly Type descriptorType;

		public TypeDescriptorAttribute(Type descriptorType)
		{
			if (descriptorType == null)
			{
				throw new ArgumentNullException("descriptorType");
			}

			// ADEntityTypeDescriptor itself passes this check, since a type is assignable from
			// itself.
			if (!typeof (ADEntityTypeDescriptor).IsAssignableFrom(descriptorType))
			{
				throw new ArgumentException(
					string.Format(CultureInfo.CurrentCulture, Strings.ErrorTypeMustBeInheritedTemplate,
					              descriptorType.FullName, typeof (ADEntityTypeDescriptor).FullName), "descriptorType");
			}

			this.descriptorType = descriptorType;
		}

		public Type DescriptorType
		{
			get { return descriptorType; }
		}
	}
}
