/*
 * Holds how a home action picks its target objects: a selection mode, a specific object's DN,
 * multiple selection, a base container, allowed object types, an LDAP filter and whether search
 * starts automatically. Allowed object types are served from a lazily made clone of the stored
 * comma-separated collection, so callers can edit it in place. IsModified, Unmerge and
 * SerializeElement account for pending clone edits, writing the clone back to the property bag
 * when saving. An extra selectSelf attribute is accepted and mapped onto the selection type.
 */
#region Using directives

using System.Collections.Specialized;
using System.Configuration;
using System.Xml;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class TargetObjectSelectionInfoElement : ConfigurationElement {
		/// <summary>
		/// Working copy of the allowedObjectTypes property; null until the getter first runs, after
		/// which reads and edits go through it rather than the stored value.
		/// </summary>
		CommaDelimitedStringCollection allowedObjectTypes;

		[ConfigurationProperty("selectionType", DefaultValue = TargetObjectSelectionType.AllowUserSelectObject)]
		public TargetObjectSelectionType SelectionType {
			get { return (TargetObjectSelectionType)this["selectionType"]; }
			set { this["selectionType"] = value; }
		}

		[ConfigurationProperty("selectSpecificObjectDN")]
		public string SelectSpecificObjectDN {
			get { return (string)this["selectSpecificObjectDN"]; }
			set { this["selectSpecificObjectDN"] = value; }
		}

		[ConfigurationProperty("allowMultipleSelection", DefaultValue = false)]
		public bool AllowMultipleSelection {
			get { return (bool)this["allowMultipleSelection"]; }
			set { this["allowMultipleSelection"] = value; }
		}

		[ConfigurationProperty("baseContainerDN")]
		public string BaseContainerDN {
			get { return (string)this["baseContainerDN"]; }
			set { this["baseContainerDN"] = value; }
		}

		[ConfigurationProperty("allowedObjectTypes", DefaultValue = ""), ConfigurationCollection(typeof(CommaDelimitedStringCollection)), System.ComponentModel.TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
		public StringCollection AllowedObjectTypes {
			get {
				if (allowedObjectTypes == null) {
					CommaDelimitedStringCollection coll = (CommaDelimitedStringCollection)this["allowedObjectTypes"];
					if (coll == null) {
						coll = new CommaDelimitedStringCollection();
					}

					// Cloning keeps edits off the stored collection until
					// EnsureAllowedObjectTypesAreCommitted writes them back; an absent or empty
					// attribute yields an empty collection.
					allowedObjectTypes = coll.Clone();
				}

				return allowedObjectTypes;
			}
			// Private setter, used only by EnsureAllowedObjectTypesAreCommitted to store the
			// edited clone.
			private set { this["allowedObjectTypes"] = value; }
		}

		[ConfigurationProperty("ldapFilter")]
		public string LdapFilter {
			get { return (string)this["ldapFilter"]; }
			set { this["ldapFilter"] = value; }
		}

		[ConfigurationProperty("autoStartSearch", DefaultValue = true)]
		public bool AutoStartSearch {
			get { return (bool)this["autoStartSearch"]; }
			set { this["autoStartSearch"] = value; }
		}

		/// <summary>
		/// Reports edits to the clone even before they are committed, since the base check sees
		/// only the property bag.
		/// </summary>
		protected override bool IsModified() {
			if (allowedObjectTypes != null && allowedObjectTypes.IsModified) {
				return true;
			}

			return base.IsModified();
		}

		protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode) {
			TargetObjectSelectionInfoElement sourceSselectionInfoElement = sourceElement as TargetObjectSelectionInfoElement;
			TargetObjectSelectionInfoElement parentSelectionInfoElement = parentElement as TargetObjectSelectionInfoElement;

			// Both elements must have pending allowed-type edits committed before the base
			// compares them, or those edits would be lost on save.
			if (sourceSselectionInfoElement != null) {
				sourceSselectionInfoElement.EnsureAllowedObjectTypesAreCommitted();
			}
			if (parentSelectionInfoElement != null) {
				parentSelectionInfoElement.EnsureAllowedObjectTypesAreCommitted();
			}

			base.Unmerge(sourceElement, parentElement, saveMode);
		}

		protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey) {
			// Committing first makes the written XML reflect edits made through
			// AllowedObjectTypes.
			EnsureAllowedObjectTypesAreCommitted();

			return base.SerializeElement(writer, serializeCollectionKey);
		}

		/// <summary>
		/// Example: selectSelf="true" sets SelectionType to SelectSelf; a value other than true or
		/// false (in any case) makes bool.Parse throw, and any other unknown attribute returns
		/// false so the configuration system reports it.
		/// </summary>
		protected override bool OnDeserializeUnrecognizedAttribute(string name, string value) {
			if (name == "selectSelf") {
				SelectSelf = bool.Parse(value);
				return true;
			}

			return false;
		}

		private bool SelectSelf {
			// true maps to SelectSelf and false to AllowUserSelectObject.
			set { SelectionType = value ? TargetObjectSelectionType.SelectSelf : TargetObjectSelectionType.AllowUserSelectObject; }
		}

		/// <summary>
		/// Writes the clone back only when it changed, so an unedited element keeps its stored
		/// value.
		/// </summary>
		private void EnsureAllowedObjectTypesAreCommitted() {
			if (allowedObjectTypes != null && allowedObjectTypes.IsModified) {
				AllowedObjectTypes = allowedObjectTypes;
			}
		}
	}
}
