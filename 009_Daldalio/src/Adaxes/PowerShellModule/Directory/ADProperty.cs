/*
 * A named property whose values live in an ADPropertyValueCollection. The name is required and
 * fixed, while the values change through Values.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	public class ADProperty
	{
		public ADProperty(string name)
			: this(name, null)
		{ }

		public ADProperty(string name, object value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			this.name = name;
			values = new ADPropertyValueCollection();
			if (value != null)
			{
				// Values passed in from PowerShell may be wrapped in PSObject; storing BaseObject
				// keeps the underlying value instead of the wrapper. A null value leaves the new
				// collection unset.
				var psValue = value as System.Management.Automation.PSObject;
				if (psValue != null)
				{
					values.Value = psValue.BaseObject;
				}
				else
				{
					values.Value = value;
				}
			}
		}

		public ADProperty(ADProperty prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			this.name = prototype.name;
			values = new ADPropertyValueCollection();
			values.Value = prototype.values.Value;
		}

		public string Name
		{
			get
			{ return name; }
		}

		public ADPropertyValueCollection Values
		{
			get
			{ return values; }
		}

		private readonly string name;
		private readonly ADPropertyValueCollection values;
	}
}
