/*
 * Extends an attribute with an "operation" XML attribute, giving the DSML core "modification"
 * element that carries a change mode alongside the name and values. Construction, validation and
 * value handling come from the base attribute; this type only adds the mode and includes it in
 * equality and hashing.
 */
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.Contracts;

	[XmlRoot(ElementName = DsmlOceObjectTypeResolver.ModificationElementName, Namespace = DsmlOceObjectTypeResolver.DsmlCoreNamespaceUri)]
	public class DsmlModification : DsmlAttribute
	{
		#region Fields
		/// <summary>
		/// Holds default(ModificationMode) until a constructor or the setter assigns it.
		/// </summary>
		private ModificationMode operation;
		#endregion

		#region Construction

		public DsmlModification()
			: base()
		{
		}

		public DsmlModification(string name, ModificationMode operation)
			: base(name)
		{
			// The base constructor has already validated the name and created an empty value list.
			this.operation = operation;
		}

		public DsmlModification(string name, DsmlValue value, ModificationMode operation)
			: base(name, value)
		{
			this.operation = operation;
		}

		public DsmlModification(string name, IList<DsmlValue> values, ModificationMode operation) : base(name, values)
		{
			this.operation = operation;
		}

		#endregion Construction

		#region Overriden Object Members
		public override bool Equals(object obj)
		{
			// The base check covers null, the exact name and equivalent values; only then is the
			// mode compared.
			if (!base.Equals(obj))
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			DsmlModification other = obj as DsmlModification;
			// Rejects a plain attribute passed in, since it has no operation to compare.
			if (other == null)
				return false;

			return this.Operation == other.Operation;
		}

		public override int GetHashCode()
		{
			// Mixes the mode into the base hash, so modifications differing only in mode usually
			// get different hashes.
			return base.GetHashCode() ^ this.Operation.GetHashCode() ^ -854664642;
		}
		#endregion Overriden Object Members

		#region Properties
		#region Operation
		[XmlAttribute("operation")]
		public ModificationMode Operation
		{
			get { return this.operation; }
			set { this.operation = value; }
		}
		#endregion Operation
		#endregion Properties
	}
}
