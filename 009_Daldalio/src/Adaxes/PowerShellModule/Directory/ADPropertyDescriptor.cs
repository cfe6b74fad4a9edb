/*
 * Describes one directory property for the PowerShell layer: its name, .NET type, the value
 * processor that handles its values, and a set of flags exposed as boolean properties. The
 * constructor binds the processor to this descriptor, and a static factory builds a generic
 * descriptor for properties that have no specific definition.
 */
using System;
using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	internal class ADPropertyDescriptor
	{
		private readonly string propertyName;
		private readonly Type propertyType;
		private readonly PropertyValueProcessor valueProcessor;
		private readonly ADPropertyFlags flags;

		public ADPropertyDescriptor(string propertyName, Type propertyType, PropertyValueProcessor valueProcessor, ADPropertyFlags flags)
		{
			this.propertyName = propertyName;
			this.propertyType = propertyType;
			this.valueProcessor = valueProcessor;
			// Init receives the descriptor before flags is assigned, so any flag property read
			// during Init reports false.
			this.valueProcessor.Init(this);
			this.flags = flags;
		}

		public string PropertyName
		{
			get { return propertyName; }
		}

		public Type PropertyType
		{
			get { return propertyType; }
		}

		public PropertyValueProcessor ValueProcessor
		{
			get { return valueProcessor; }
		}

		public bool LoadByDefault
		{
			get { return (flags & ADPropertyFlags.LoadByDefault) == ADPropertyFlags.LoadByDefault; }
		}

		public bool HasGetter
		{
			get { return (flags & ADPropertyFlags.HasGetter) == ADPropertyFlags.HasGetter; }
		}

		public bool HasSetter
		{
			get { return (flags & ADPropertyFlags.HasSetter) == ADPropertyFlags.HasSetter; }
		}

		public bool ForceReturnMultiValues
		{
			get { return (flags & ADPropertyFlags.ForceReturnMultiValues) == ADPropertyFlags.ForceReturnMultiValues; }
		}

		public static ADPropertyDescriptor GetDescriptorForUnknownProperty(string propertyName)
		{
			// An unknown property is typed as object, is readable and writable, and is neither
			// loaded by default nor forced to return multiple values.
			return new ADPropertyDescriptor(propertyName, typeof (object),
				new DefaultPropertyValueProcessor(propertyName), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
		}
	}
}
