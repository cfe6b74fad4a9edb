/*
 * Base for each configured home action. It holds the shared id, texts and enabled flag, and leaves
 * the tag name and the building of the runtime HomeAction to subclasses. It writes itself wrapped
 * in a tag named after ElementName, so a saved action can be read back by its tag.
 */
#region Using directives

using System;
using System.Configuration;
using System.Xml;
using System.ComponentModel;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public abstract class HomeActionElement : ConfigurationElement {
		/// <summary>
		/// The id is required and read through GuidConverter, so the attribute must hold Guid text.
		/// </summary>
		[ConfigurationProperty("id", IsRequired = true)]
		[TypeConverter(typeof(GuidConverter))]
		public Guid Id {
			get { return (Guid)this["id"]; }
			set { this["id"] = value; }
		}

		[ConfigurationProperty("name")]
		public ResourceStringElement Name {
			get { return (ResourceStringElement)this["name"]; }
			set { this["name"] = value; }
		}

		[ConfigurationProperty("description")]
		public ResourceStringElement Description {
			get { return (ResourceStringElement)this["description"]; }
			set { this["description"] = value; }
		}

		[ConfigurationProperty("confirmation")]
		public ResourceStringElement Confirmation {
			get { return (ResourceStringElement)this["confirmation"]; }
			set { this["confirmation"] = value; }
		}

		[ConfigurationProperty("enabled", DefaultValue = true)]
		public bool Enabled {
			get { return (bool)this["enabled"]; }
			set { this["enabled"] = value; }
		}

		public abstract string ElementName { get; }

		/// <summary>
		/// Builds the home page action this element describes, for the given request (HomeActionManager
		/// calls it for each configured action).
		/// </summary>
		public abstract HomeAction CreateAction(IHttpContext context);

		public override string ToString() {
			return ElementName;
		}

		/// <summary>
		/// An action with an empty id gets a new Guid just before it is written, so the required id
		/// attribute always has a value in the saved file.
		/// </summary>
		protected override void PreSerialize(XmlWriter writer) {
			if (this.Id == Guid.Empty) {
				this.Id = Guid.NewGuid();
			}

			base.PreSerialize(writer);
		}

		/// <summary>
		/// Start and end tags are written only when a writer is given. Returning true whatever the
		/// base wrote makes the element count as having content.
		/// </summary>
		protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey) {
			if (writer != null) {
				writer.WriteStartElement(this.ElementName);
			}

			//force serialization inside this element even if nothing changed in members
			base.SerializeElement(writer, serializeCollectionKey);
			if (writer != null) {
				writer.WriteEndElement();
			}
			return true;
		}
	}
}
