/*
 * Describes one provisioning target: its id, its profile URI, the schemas it supports and its
 * capabilities, mapped to XML attributes and elements. Constructors narrow down to the
 * four-argument form. It copies any schemas into a new collection and substitutes an empty
 * CapabilitiesList when none is given. Schemas is created on first read and never returns null.
 * Capabilities can still be null after the parameterless constructor or a null assignment.
 * Equality compares the schema list with CollectionEqualityComparer, capabilities and profile with
 * object.Equals, and the target id ordinally.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Core
{
	public class Target : Extensible
	{
		private Collection<Schema> schemas;
		private CapabilitiesList capabilities;
		private string targetId;
		private string profile;

		public Target()
		{
		}

		public Target(string targetId, string profile)
			: this(targetId, profile, null)
		{
		}

		public Target(string targetId, string profile, Schema schema)
			: this(targetId, profile, schema, null)
		{
		}

		/// <summary>
		/// Wraps a single schema in a one-element array. A null schema becomes a null list, so
		/// Schemas starts empty rather than holding a null entry.
		/// </summary>
		public Target(
			string targetId, string profile, Schema schema, CapabilitiesList capabilities)
			:
			this(targetId, profile, (schema == null) ? null : new Schema[] { schema }, capabilities)
		{
		}

		public Target(
			string targetId, string profile, IList<Schema> schemas,
			CapabilitiesList capabilities)
		{
			this.targetId = targetId;
			this.profile = profile;
			// Items are copied, so later edits to the caller's list do not reach this target.
			if (schemas != null)
			{
				this.schemas = new Collection<Schema>();
				foreach (var schema in schemas)
					this.schemas.Add(schema);
			}
			// Every constructor except the parameterless one reaches this default, so those
			// targets start with a non-null capabilities list.
			if (capabilities == null)
				this.capabilities = new CapabilitiesList();
			else
				this.capabilities = capabilities;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			Target other = obj as Target;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;
			CollectionEqualityComparer<Schema> collectionComparer =
				new CollectionEqualityComparer<Schema>();
			if (!collectionComparer.AreEquivalent(this.Schemas, other.Schemas))
				return false;
			// object.Equals handles null on either side, so two targets without capabilities or
			// profile still match on those parts.
			return object.Equals(this.Capabilities, other.Capabilities)
				&& object.Equals(this.Profile, other.Profile)
				&& StringComparer.Ordinal.Equals(this.TargetId, other.TargetId);
		}

		public override int GetHashCode()
		{
			CollectionEqualityComparer<Schema> collectionComparer =
				new CollectionEqualityComparer<Schema>();
			// A null capabilities list, profile or id contributes 0, matching how Equals treats
			// nulls.
			return base.GetHashCode()
				^ collectionComparer.GetHashCode(this.Schemas)
				^ ((this.Capabilities == null) ? 0 : this.Capabilities.GetHashCode())
				^ ((this.Profile == null) ? 0 : this.Profile.GetHashCode())
				^ ((this.TargetId == null) ?
					0 : StringComparer.Ordinal.GetHashCode(this.TargetId))
				^ 140951040;
			}

		/// <summary>
		/// Defines the target schema.Set of schemas supported by the provider
		/// </summary>
		[XmlElement(ElementName = "schema")]
		public Collection<Schema> Schemas
		{
			get
			{
				Contract.Ensures(Contract.Result<Collection<Schema>>() != null);
				return this.schemas ?? (this.schemas = new Collection<Schema>());
			}
			set
			{
				this.schemas = value;
			}
		}

		/// <summary>
		/// Holds capabilities. Provider Capability Interface
		/// </summary>
		[XmlElement(ElementName = "capabilities")]
		public CapabilitiesList Capabilities
		{
			get
			{
				return this.capabilities;
			}
			// Accepts null, unlike the constructors, which always store a list.
			set
			{
				this.capabilities = value;
			}
		}

		/// <summary>
		/// An identifier that is assigned to the target that is unique within the scope of a provider.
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
		/// URI of schema profile. It corresponds to the name of this target and shall be unique within the scope of an SPML request.
		/// </summary>
		[XmlAttribute("profile")]
		public string Profile
		{
			get
			{
				return this.profile;
			}
			set
			{
				this.profile = value;
			}
		}
	}
}
