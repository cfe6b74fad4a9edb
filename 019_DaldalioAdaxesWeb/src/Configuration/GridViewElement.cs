/*
 * Holds the grid view settings read from configuration: a row size limit (default 500), a default
 * page size (default 0) and a comma-separated list of page sizes (default 10,15,20,50,100). Page
 * sizes are read through a cached copy of the stored list, so edits land on that copy first. The
 * element reports itself as changed when the copy is edited, and it writes the copy back into its
 * stored properties before unmerging or writing XML, so saved output keeps those edits.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.Specialized;

namespace Daldalio.Adaxes.Web.Configuration
{
	public class GridViewElement : ConfigurationElement
	{
		[ConfigurationProperty("sizeLimit", IsRequired = false, DefaultValue = 500)]
		public int SizeLimit
		{
			get
			{
				return (int)this["sizeLimit"];
			}

			set
			{
				this["sizeLimit"] = value;
			}
		}

		[ConfigurationProperty("possiblePageSizes", DefaultValue = "10,15,20,50,100", IsRequired = false)]
		[TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
		[ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
		public StringCollection PossiblePageSizesStrings
		{
			get
			{
				// The copy is made once and cached, so every later read returns the same object
				// and edits go to it rather than to the stored list. When nothing is stored, an
				// empty list is used.
				if (this.possiblePageSizesStrings == null)
				{
					CommaDelimitedStringCollection sourceCollection = (CommaDelimitedStringCollection)this["possiblePageSizes"];
					CommaDelimitedStringCollection clone = sourceCollection == null ? new CommaDelimitedStringCollection() : sourceCollection.Clone();
					this.possiblePageSizesStrings = clone;
				}
				return this.possiblePageSizesStrings;
			}
			private set
			{
				this["possiblePageSizes"] = value;
			}
		}
		[ConfigurationProperty("defaultPageSize", DefaultValue = 0, IsRequired = false)]
		public int DefaultPageSize
		{
			get
			{
				return (int)this["defaultPageSize"];
			}
			set
			{
				this["defaultPageSize"] = value;
			}
		}
		public ReadOnlyCollection<int> PossiblePageSizes
		{
			get
			{
				// The parsed list is built once on first read and then reused. Entries that do not
				// parse as integers are skipped, so "10,abc,20" gives 10 and 20. Invariant culture
				// keeps the parsing the same on any server locale.
				if (this.possiblePageSizes == null)
				{
					var source = this.PossiblePageSizesStrings;
					var list = new List<int>(source.Count);
					foreach (string item in source)
					{
						int converted;
						if (Int32.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out converted))
						{
							list.Add(converted);
						}
					}
					this.possiblePageSizes = list.AsReadOnly();
				}
				return this.possiblePageSizes;
			}
		}

		private void EnsurePageSizesAreCommitted()
		{
			// The cached copy is written back through the private setter only when it was created
			// and then edited. Otherwise the stored value is left as it is.
			if (this.possiblePageSizesStrings != null && this.possiblePageSizesStrings.IsModified)
			{
				this.PossiblePageSizesStrings = this.possiblePageSizesStrings;
			}

		}

		CommaDelimitedStringCollection possiblePageSizesStrings;
		ReadOnlyCollection<int> possiblePageSizes;

		protected override bool IsModified()
		{
			// Edits to the cached copy are not seen by the base element, so they are reported here
			// to make the configuration system treat this element as changed.
			if (this.possiblePageSizesStrings != null && this.possiblePageSizesStrings.IsModified)
			{
				return true;
			}
			return base.IsModified();
		}

		protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode)
		{
			var source = sourceElement as GridViewElement;
			var parent = parentElement as GridViewElement;
			if (source != null)
			{
				// Both elements write their edited page-size lists back before the base class
				// compares them, so the comparison sees the edits.
				source.EnsurePageSizesAreCommitted();
			}
			if (parent != null)
			{
				parent.EnsurePageSizesAreCommitted();
			}
			base.Unmerge(sourceElement, parentElement, saveMode);
		}

		protected override bool SerializeElement(System.Xml.XmlWriter writer, bool serializeCollectionKey)
		{
			// Writing back first means the XML output includes edits made through the cached
			// page-size list.
			this.EnsurePageSizesAreCommitted();
			return base.SerializeElement(writer, serializeCollectionKey);
		}

	}
}
