using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
	/// <summary>
	/// Reference to which container the definition belongs in the target
	/// </summary>
	public class SchemaEntityRef : Extensible
	{
		private string targetId;
		private string entityName;
		private bool isContainer;

		public SchemaEntityRef()
		{
		}

		public SchemaEntityRef(string entityName)
			: this(entityName, false)
		{
		}

		public SchemaEntityRef(string entityName, bool isContainer)
			: this(entityName, isContainer, null)
		{
		}

		/// <summary>
		/// No argument is validated, so a SchemaEntityRef can hold a null entityName or targetId.
		/// </summary>
		public SchemaEntityRef(string entityName, bool isContainer, string targetId)
		{
			this.entityName = entityName;
			this.isContainer = isContainer;
			this.targetId = targetId;			
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			SchemaEntityRef other = obj as SchemaEntityRef;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;
			// Names compare ordinally, so case differences make references unequal.
			return StringComparer.Ordinal.Equals(this.TargetId, other.TargetId)
				&& StringComparer.Ordinal.Equals(this.EntityName, other.EntityName)
				&& this.IsContainer == other.IsContainer;
		}

		public override int GetHashCode()
		{
			// Null names hash to 0, consistent with ordinal equality treating two nulls as equal.
			return base.GetHashCode()
				^ IsContainer.GetHashCode()
				^ ((this.TargetId == null) ?
					0 : StringComparer.Ordinal.GetHashCode(this.TargetId))
				^ ((this.EntityName == null) ?
					0 : StringComparer.Ordinal.GetHashCode(this.EntityName))
				^ -910247554;
		}

		/// <summary>
		/// The target identifier corresponds to a particular target
		/// specified in capabilities.
		/// </summary>
		[XmlAttribute("targetID")]
		public string TargetId
		{
			get
			{
				return this.targetId;
			}
			set
			{
				this.targetId = value;
			}
		}

		/// <summary>
		/// Name of the schema entity type. PSO identifier of type schema.
		/// </summary>
		[XmlAttribute("entityName")]
		public string EntityName
		{
			get
			{
				return this.entityName;
			}
			set
			{
				this.entityName = value;
			}
		}

		/// <summary>
		/// Flag indicating whether the enclosing schemaEntity is a container.
		/// Containers can enclose other schemaEntity elements.
		/// </summary>
		[XmlAttribute("isContainer")]
		[DefaultValue(false)]
		public bool IsContainer
		{
			get
			{
				return this.isContainer;
			}
			set
			{
				this.isContainer = value;
			}
		}
	}
}
