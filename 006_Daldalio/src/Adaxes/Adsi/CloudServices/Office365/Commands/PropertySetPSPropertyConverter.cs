/*
 * Converts property sets of type T to and from PowerShell objects, either one at a time or as a
 * sequence, depending on the flag fixed at construction. Outgoing values become PSObjects through
 * ToPSObject. Incoming ones are wrapped in a PSObject when needed and loaded into a new T. Null
 * passes through as null in both directions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	class PropertySetPSPropertyConverter<T> : PSPropertyConverter
		where T : PSPropertySet, new()
	{
		bool isMultiValued;


		public PropertySetPSPropertyConverter(bool isMultiValued)
		{
			this.isMultiValued = isMultiValued;
		}


		public override object ConvertToPowerShell(object value)
		{
			if (value == null)
			{
				return null;
			}

			if (isMultiValued)
			{
				// Multi-valued mode casts to IEnumerable<T> and returns an object[]; a value of
				// another type throws InvalidCastException.
				IEnumerable<T> propertySets = (IEnumerable<T>)value;
				List<object> psObjects = new List<object>();

				foreach (T propertySet in propertySets)
				{
					psObjects.Add(propertySet.ToPSObject());
				}

				return psObjects.ToArray();
			}
			else
			{
				T propertySet = (T)value;
				return propertySet.ToPSObject();
			}
		}

		public override object ConvertFromPowerShell(object psValue)
		{
			if (psValue == null)
			{
				return null;
			}

			if (isMultiValued)
			{
				var propertySets = new List<T>();
				var psValues = (IEnumerable)psValue;

				foreach (object singleValue in psValues)
				{
					// Wraps items that are not PSObjects so LoadFromPSObject always gets one; the
					// method returns a T[], not a List.
					PSObject psObject = singleValue as PSObject ?? new PSObject(singleValue);
					var propertySet = new T();
					propertySet.LoadFromPSObject(psObject);
					propertySets.Add(propertySet);
				}

				return propertySets.ToArray();
			}
			else
			{
				PSObject psObject = psValue as PSObject ?? new PSObject(psValue);
				var propertySet = new T();
				propertySet.LoadFromPSObject(psObject);
				return propertySet;
			}
		}
    }
}
