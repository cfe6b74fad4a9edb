/*
 * Shows a directory object through a general section plus an "other" section built at load time.
 * OnInit hides the header's edit link. OnLoad collects the attribute names the page already shows
 * and loads the object's ADSI property cache. It then adds one SinglePropertyViewer to
 * OtherSection for each cached attribute not already shown, and initializes that section once all
 * viewers are added.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
	public class UknownObjectViewer : DirectoryObjectViewer
	{
		protected SimpleDirectoryObjectHeader ObjectHeader;
		protected DirectoryObjectDetailsView DetailsView;
		protected DirectoryObjectDetailsViewSection GeneralSection;
		protected DirectoryObjectDetailsViewSection OtherSection;

		protected override DirectoryObjectHeaderBase Header
		{
			get { return ObjectHeader; }
		}

		protected override DirectoryObjectDetailsView ObjectDetailsView
		{
			get { return DetailsView; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			ObjectHeader.EditLinkVisible = false;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			List<string> visibleProperties = new List<string>();
			
			// Leaf.Type is the naming attribute of the object's relative name, so for a DN such as
			// CN=Smith,OU=Staff it puts "CN" on the exclusion list.
			DN thisObjectDN = new DN(new AdsPath(TargetObjectContext.Snapshot.AdsPath).DN);
			
			visibleProperties.Add(thisObjectDN.Leaf.Type);
			visibleProperties.Add("description");

			SinglePropertyViewer singlePropViewer;
			foreach (PropertyViewer propViewer in GeneralSection.Viewers)
			{
				singlePropViewer = propViewer as SinglePropertyViewer;

				if (singlePropViewer != null && !string.IsNullOrEmpty(singlePropViewer.PropertyName))
				{
					visibleProperties.Add(singlePropViewer.PropertyName);
				}
			}

			// BinarySearch below gives valid results only on a list sorted with the same comparer,
			// so both use OrdinalIgnoreCase; a cached "cn" then matches a stored "CN", and
			// duplicate names in the list do no harm.
			visibleProperties.Sort(StringComparer.OrdinalIgnoreCase);

			((IADs)TargetObjectContext.DirectoryObject).GetInfo();
			{
				IADsPropertyList list = (IADsPropertyList)TargetObjectContext.DirectoryObject;

				{
					{
						// Only attributes present in the property cache after the GetInfo call
						// above are walked here.
						for (int i = 0; i < list.PropertyCount; i++)
						{
							IADsPropertyEntry entry = (IADsPropertyEntry)list.Item(i);

							if (visibleProperties.BinarySearch(entry.Name, StringComparer.OrdinalIgnoreCase) < 0)
							{
								SinglePropertyViewer viewer = new SinglePropertyViewer();
								viewer.PropertyName = entry.Name;
								OtherSection.Viewers.Add(viewer);
							}
						}

						// Runs after the loop so the section is initialized with its full set of
						// added viewers.
						DirectoryObjectDetailsViewInitializer.InitializePropertiesSection(OtherSection);
					}
				}
			}
		}
	}
}
