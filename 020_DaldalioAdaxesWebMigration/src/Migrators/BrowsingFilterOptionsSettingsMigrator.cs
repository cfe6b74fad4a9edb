/*
 * Builds the Web UI browsing object type list from the legacy tree view and child grid types. Tree
 * view types come first and are marked as containers. Grid types follow as non-containers unless
 * they already appeared in the tree view list. Every entry gets IconIndex -1. Defaults clear the
 * filter and the object types.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;


namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class BrowsingFilterOptionsSettingsMigrator: MigratorBase
	{
		private IAdmWebUIBrowsingFilterOptionsSettings target;


		public BrowsingFilterOptionsSettingsMigrator(
			IAdmWebUIBrowsingFilterOptionsSettings target)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			this.target = target;
		}


		private IAdmWebUIBrowsingObjectTypeSettings[] CreateBrowseObjectTypes(
			StringCollection browseTreeViewObjectTypes,
			StringCollection childObjectGridObjectTypes)
		{
			var list = new
				List<IAdmWebUIBrowsingObjectTypeSettings>();

			var treeViewList = new List<string>();

			if (browseTreeViewObjectTypes != null)
			{
				foreach (string oneType in browseTreeViewObjectTypes)
				{
					list.Add(new AdmWebUIBrowsingObjectTypeSettings()
					{
						ObjectType = oneType,
						IsContainer = true,
						IconIndex = -1
					});

					treeViewList.Add(oneType);
				}
			}

			if (childObjectGridObjectTypes != null)
			{
				foreach (string oneType in childObjectGridObjectTypes)
				{
					// Contains uses case-sensitive string equality and checks only the tree view
					// list, so "User" and "user" both appear. A grid type listed twice is added
					// twice.
					if (!treeViewList.Contains(oneType))
					{
						list.Add(new AdmWebUIBrowsingObjectTypeSettings()
						{
							ObjectType = oneType,
							IsContainer = false,
							IconIndex = -1
						});
					}
				}
			}

			// Both inputs null or empty gives null rather than an empty array.
			if (list.Count > 0)
				return list.ToArray();
			else
				return null;
		}


		protected override void MigrateCore(object source)
		{
			BrowseActiveDirectorySettingsElement settings =
				(BrowseActiveDirectorySettingsElement)source;

			using (new SectionMark("ObjectTypes"))
			{
				// Migration sets only ObjectTypes, so Filter and FilterEnabled keep their current
				// values.
				target.ObjectTypes = CreateBrowseObjectTypes(
					settings.BrowseTreeViewObjectTypes,
					settings.ChildObjectGridObjectTypes);
			}
		}


		protected override void SetDefaultsCore()
		{
			target.Filter = string.Empty;
			target.FilterEnabled = false;
			target.ObjectTypes = null;
		}
	}
}
