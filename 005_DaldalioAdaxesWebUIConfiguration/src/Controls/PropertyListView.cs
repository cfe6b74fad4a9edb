/*
 * Fills a two-column details list with directory property names, and optionally the aliases that
 * map to them, taken from the service schema for the configured object types. Initialize must come
 * first: it stores the schema and builds the image list whose indices 0 (text), 1 (binary) and 2
 * (alias) are used by item creation and by the sort comparer. ShowProperties gathers names from
 * virtual attributes and the schema, then applies the exclusion and binary filters.
 * BulkAddAliasesAndProperties then replaces all items at once. FindProperty and AddProperty work
 * on the same Items collection afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Directory;
using System.Linq;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	internal class PropertyListView : ListViewEx
	{
		private IAdmServiceSchema serviceSchema;
		private string[] objectTypes;
		private ImageList propertyImageList;
		private bool showAliases;
		private bool showVirtualProperties;

		private bool showBinary = true;

		public class PropertyListViewItemComparer : ListViewItemComparer
		{
			/// <summary>
			/// Items with ImageIndex 2 are aliases, as set by AddAlias. When exactly one of the
			/// pair is an alias, the result is negated for a Descending SortOrder. Pairs of the
			/// same kind go to the base comparison unchanged.
			/// </summary>
			public override Int32 Compare(Object x, Object y)
			{
				ListViewItem left = (ListViewItem)x;
				ListViewItem right = (ListViewItem)y;

				Int32 result;

				// Aliases come before properties.
				if (left.ImageIndex == 2 && right.ImageIndex != 2)
				{
					result = -1;
				}
				else if (left.ImageIndex != 2 && right.ImageIndex == 2)
				{
					result = 1;
				}
				else
				{
					return base.Compare(x, y);
				}

				if (this.SortOrder == SortOrder.Descending)
				{
					result *= -1;
				}

				return result;
			}
		}
		
		public PropertyListView()
		{
			ExcludeProperties = new HashSet<String>();
			ForceShowPropertiesByDefault = new HashSet<String>();
			ItemComparer = new PropertyListViewItemComparer();
		}

		public String[] ObjectTypes
		{
			set
			{
				// A null value becomes an empty array. Any other value is copied with ToArray, so
				// later changes to the caller's array do not reach this list.
				if (value == null)
				{
					objectTypes = new String[0];
					return;
				}
				objectTypes = value.ToArray();
			}
		}
		public HashSet<String> ExcludeProperties { get; private set; }
		public HashSet<String> ForceShowPropertiesByDefault { get; private set; }
		public Boolean ShowAliases
		{
			set
			{
				showAliases = value;
			}
		}
		public bool ShowBinary
		{
			set
			{
				showBinary = value;
			}
		}
		public Boolean ShowVirtualProperties
		{
			set
			{
				showVirtualProperties = value;
			}
		}
		public void Initialize(IAdmServiceSchema schema)
		{
			this.serviceSchema = schema;

			this.Columns.Add(Strings.PropertyName, this.Width / 2);
			// The second column is narrowed by the vertical scroll bar width plus 4 pixels, so
			// both columns fit beside a visible scroll bar.
			this.Columns.Add(Strings.PropertyLDAPName, (this.Width / 2) - SystemInformation.VerticalScrollBarWidth - 4);

			this.propertyImageList = new ImageList();
			// The order of these Add calls fixes the image indices 0, 1 and 2 that the rest of the
			// class relies on.
			this.propertyImageList.Images.Add(ResourceRetriever.GetImageResource("Property.Text.bmp"));
			this.propertyImageList.Images.Add(ResourceRetriever.GetImageResource("Property.Binary.bmp"));
			this.propertyImageList.Images.Add(ResourceRetriever.GetImageResource("Property.Alias.bmp"));
			this.propertyImageList.TransparentColor = Color.Black;
			this.SmallImageList = this.propertyImageList;
			this.FullRowSelect = true;
			this.SortItems = true;
			this.View = View.Details;
		}
		public void ShowProperties(Boolean showAllProperties)
		{
			var finalNames = new List<String>();
			if (showVirtualProperties)
			{
				finalNames.AddRange(WebInterfaceSchemaHelper.AdaxesVirtualAttributes);
			}

			// Without a schema (Initialize not called, or called with null), only virtual
			// attributes can be shown. If there are none, the method returns without clearing the
			// existing items.
			if (this.serviceSchema == null)
			{
				// Here, we just have the virtual attrs.

				if (finalNames.Count > 0)
				{
					BulkAddAliasesAndProperties(finalNames);
				}
				return;
			}

			// Otherwise, dig into schema.
			var structuralClasses = new List<String>();
			if (this.objectTypes != null)
			{
				foreach (var ot in this.objectTypes)
				{
					try
					{
						var cl = AdsiSchemaHelper.GetObjectClassByName(serviceSchema, ot);
						if (cl != null)
						{
							structuralClasses.Add(cl.OID);
						}
					}
					catch (System.Runtime.InteropServices.COMException ce)
					{
						var code = ce.ErrorCode;
					}
				}
			}

			var classesRecursively = true;
			{
				// One resolved class is queried non-recursively. Zero classes falls back to every
				// class in the schema, also non-recursive. Two or more classes are queried with
				// classesRecursively left true.
				if (structuralClasses.Count == 1)
				{
					classesRecursively = false;
				}
				else if (structuralClasses.Count == 0)
				{
					classesRecursively = false;
					IADsCollection col;
					try
					{
						col = serviceSchema.Classes;
					}
					catch (Exception)
					{
						// If the class list or the property query fails, the method returns and
						// the list keeps its previous items.
						return;
					}
					structuralClasses.AddRange(col.Cast<IAdmClass>().Select(objectClass => objectClass.OID));
				}

				var flags = showAllProperties ? 0 : 256;

				IAdmProperty[] props;
				try
				{
					props = serviceSchema.QueryProperties(structuralClasses.ToArray(), flags, classesRecursively).Cast<IAdmProperty>().ToArray();
				}
				catch (Exception)
				{
					return;
				}

				foreach (var p in props)
				{
					// HashSet uses its default comparer here, so exclusion matches only the exact
					// case of the name.
					if (ExcludeProperties.Contains(p.Name))
						continue;

					if (showBinary || AdsiSchemaHelper.IsHumanReadable(serviceSchema, p.Name))
					{
						finalNames.Add(p.Name);
					}
				}

				// Forced names are appended after the binary filter, so they appear even when
				// ShowBinary is false, unless they are excluded.
				finalNames.AddRange(ForceShowPropertiesByDefault.Except(ExcludeProperties));
				BulkAddAliasesAndProperties(finalNames);
			}
		}

		private void BulkAddAliasesAndProperties(IEnumerable<String> rawNames)
		{
			var cmp = StringComparer.OrdinalIgnoreCase;
			// Names are deduplicated case-insensitively, and Distinct keeps the first spelling it
			// sees. For example, "Mail" and "mail" leave only whichever came first.
			var names = rawNames.Distinct(cmp).ToArray();

			this.SuspendLayout();
			this.BeginUpdate();
			this.Items.Clear();

			if (showAliases)
			{
				var cache = AttributeAliasesCache.Instance;
				Func<String, System.Tuple<String, ReadOnlyCollection<String>>> selector = alias => new System.Tuple<String, ReadOnlyCollection<String>>(alias, cache.GetAttributeNames(alias));
				// An alias is listed when any attribute it maps to matches a listed name, ignoring
				// case. For example, an alias mapping to {"Mail"} appears when "mail" is among the
				// names.
				Func<System.Tuple<String, ReadOnlyCollection<String>>, Boolean> predicate = a => a.Item2.Intersect(names, cmp).Any();

				var aliasesObj = cache.GetAllAliases().Select(selector).Where(predicate).Select(a => a.Item1);
				foreach (var alias in aliasesObj)
				{
					this.AddAlias(alias);
				}
			}

			// Aliases are added before properties, and BeginUpdate above keeps the control from
			// redrawing once per item.
			this.Items.AddRange(names.Select(this.CreatePropertyItem).ToArray());

			this.EndUpdate();
			this.ResumeLayout(true);
			this.PerformLayout();
		}

		public ListViewItem AddProperty(String propertyName)
		{
			// The stored Name is lowercased, and FindProperty compares without case, so lookups by
			// any casing still find it.
			ListViewItem item = this.CreatePropertyItem(propertyName.ToLowerInvariant());
			this.Items.Add(item);

			return item;
		}

		private ListViewItem CreatePropertyItem(String propertyName)
		{
			String objectClass = null;
			// A display name is resolved against an object class only when exactly one object type
			// is set. Otherwise objectClass stays null.
			if (objectTypes != null && objectTypes.Length == 1)
				objectClass = objectTypes[0];
			ListViewItem newItem = new ListViewItem
			{
				Name = propertyName,
				Text = WebInterfaceSchemaHelper.GetPropertyDisplayName(propertyName, objectClass, serviceSchema),
				SubItems = { propertyName },
				ImageIndex = serviceSchema == null || AdsiSchemaHelper.IsHumanReadable(serviceSchema, propertyName) ? 0 : 1
			};
			return newItem;
		}

		private void AddAlias(String aliasName)
		{
			ListViewItem newItem = new ListViewItem();
			newItem.Name = aliasName;
			newItem.Text = aliasName;
			// Aliases show a fixed resource string in the LDAP column instead of a property name.
			newItem.SubItems.Add(Strings.LdapNameForAlias);
			newItem.ImageIndex = 2;

			Items.Add(newItem);
		}

		public ListViewItem FindProperty(String propertyName)
		{
			// This is a linear, case-insensitive scan over all items, aliases included, since they
			// share Items and Name. It returns null when nothing matches.
			foreach (ListViewItem item in this.Items)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(item.Name, propertyName))
				{
					return item;
				}
			}
			return null;
		}
	}
}
