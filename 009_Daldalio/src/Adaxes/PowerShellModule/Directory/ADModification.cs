/*
 * An ADProperty that also carries an ADModificationControlCode beside its name and value. The copy
 * constructor copies name, value and code, and the code stays writable afterwards.
 */
using System;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	public class ADModification : ADProperty
	{
		public ADModification(string name, ADModificationControlCode controlCode)
			: base(name)
		{ this.controlCode = controlCode; }

		public ADModification(string name, ADModificationControlCode controlCode,
			object value)
			: base(name, value)
		{ this.controlCode = controlCode; }

		public ADModification(ADModification prototype)
			: base(prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			controlCode = prototype.ControlCode;
		}

		public ADModificationControlCode ControlCode
		{
			get
			{ return controlCode; }
			set
			{ controlCode = value; }
		}

		private ADModificationControlCode controlCode;
	}
}
