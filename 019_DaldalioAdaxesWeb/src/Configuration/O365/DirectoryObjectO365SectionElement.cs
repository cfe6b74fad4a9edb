/*
 * Configures the Office 365 section of a directory object view: whether an edit button shows,
 * which Office 365 properties appear, and which licenses are listed. The licenses element keeps an
 * editable cached copy of its comma-delimited license list. It writes that copy back into the
 * configuration store before serializing or unmerging, and reports itself modified while the copy
 * holds unsaved changes, so edits made through VisibleLicenses survive a save.
 */
using System.ComponentModel;
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Configuration.O365
{
	public class DirectoryObjectO365SectionElement: DirectoryObjectSectionElement
	{
		public override string ElementName
		{
			get
			{
				return "o365Section";
			}
		}

		[ConfigurationProperty("showEditButton", DefaultValue = true)]
		public bool ShowEditButton
		{
			get
			{
				return (bool)base["showEditButton"];
			}
			set
			{
				base["showEditButton"] = value;
			}
		}

		[ConfigurationProperty("office365Properties")]
		public O365PropertiesElement Office365Properties
		{
			get
			{
				return (O365PropertiesElement)base["office365Properties"];
			}
			set
			{
				base["office365Properties"] = value;
			}
		}
	}

	public class O365LicensesElement: ConfigurationElement
	{
		/// <summary>
		/// The cached list is a separate clone, so base modification tracking cannot see changes
		/// made to it; checking it here lets a save notice them.
		/// </summary>
		protected override bool IsModified()
		{
			if(visibleLicenses != null && visibleLicenses.IsModified)
			{
				return true;
			}
			return base.IsModified();
		}

		protected override bool SerializeElement(System.Xml.XmlWriter writer, bool serializeCollectionKey)
		{
			// Commits pending list edits into the property store first; otherwise the written XML
			// would carry the old list.
			EnsureFieldsAreCommitted();
			return base.SerializeElement(writer, serializeCollectionKey);
		}

		protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement,
		                                ConfigurationSaveMode saveMode)
		{
			// Saving compares source against parent; committing both first makes their pending
			// list edits take part in that comparison. An argument of another type is passed on
			// unchanged.
			var source = sourceElement as O365LicensesElement;
			var parent = parentElement as O365LicensesElement;
			if(source != null)
			{
				source.EnsureFieldsAreCommitted();
			}
			if(parent != null)
			{
				parent.EnsureFieldsAreCommitted();
			}
			base.Unmerge(sourceElement, parentElement, saveMode);
		}

		[ConfigurationProperty("enabled", DefaultValue = true)]
		public bool Enabled
		{
			get
			{
				return (bool)base["enabled"];
			}
			set
			{
				base["enabled"] = value;
			}
		}

		[ConfigurationProperty("showSpecified", DefaultValue = false)]
		public bool ShowSpecified
		{
			get
			{
				return (bool)base["showSpecified"];
			}
			set
			{
				base["showSpecified"] = value;
			}
		}

		[ConfigurationProperty("visibleLicenses", DefaultValue = "")]
		[ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
		[TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
		public System.Collections.Specialized.StringCollection VisibleLicenses
		{
			get
			{
				// First access reads the stored collection, which the type converter builds from
				// the comma-delimited attribute, so "A,B" becomes two entries. A missing value
				// becomes an empty collection, and a clone is cached so later callers edit that
				// copy.
				if(visibleLicenses == null)
				{
					var collection = (CommaDelimitedStringCollection)base["visibleLicenses"];
					if(collection == null)
					{
						collection = new CommaDelimitedStringCollection();
					}
					visibleLicenses = collection.Clone();
				}
				return visibleLicenses;
			}
			// Private, so only EnsureFieldsAreCommitted writes the cached list back into the
			// store.
			private set
			{
				base["visibleLicenses"] = value;
			}
		}

		private void EnsureFieldsAreCommitted()
		{
			if (visibleLicenses != null && visibleLicenses.IsModified)
				VisibleLicenses = visibleLicenses;
		}

		/// <summary>
		/// Stays null until VisibleLicenses is first read; a null field means there are no pending
		/// edits.
		/// </summary>
		private CommaDelimitedStringCollection visibleLicenses;
	}

	public class O365PropertiesElement: ConfigurationElement
	{
		[ConfigurationProperty("displayOnlySpecificFields", DefaultValue = false)]
		public bool DisplayOnlySpecificFields
		{
			get
			{
				return (bool)base["displayOnlySpecificFields"];
			}
			set
			{
				base["displayOnlySpecificFields"] = value;
			}
		}

		[ConfigurationProperty("tenantEnabled", DefaultValue = true)]
		public bool TenantEnabled
		{
			get
			{
				return (bool)base["tenantEnabled"];
			}
			set
			{
				base["tenantEnabled"] = value;
			}
		}

		[ConfigurationProperty("locationEnabled", DefaultValue = true)]
		public bool LocationEnabled
		{
			get
			{
				return (bool)base["locationEnabled"];
			}
			set
			{
				base["locationEnabled"] = value;
			}
		}

		[ConfigurationProperty("signInStatusEnabled", DefaultValue = true)]
		public bool SignInStatusEnabled
		{
			get
			{
				return (bool)base["signInStatusEnabled"];
			}
			set
			{
				base["signInStatusEnabled"] = value;
			}
		}

		[ConfigurationProperty("licenses")]
		public O365LicensesElement Licenses
		{
			get
			{
				return (O365LicensesElement)base["licenses"];
			}
			set
			{
				base["licenses"] = value;
			}
		}
	}
}
