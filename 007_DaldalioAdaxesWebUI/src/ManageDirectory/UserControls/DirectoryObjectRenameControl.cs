/*
 * Editor used for renaming. Just before rendering, it hides the header's rename link and relabels
 * with the NewName string every smart property editor whose property is the RDN type. Because this
 * runs in OnPreRender, it overrides labels set earlier during configuration.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Resources;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
	public abstract class DirectoryObjectRenameControl : DirectoryObjectEditor
	{
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			Header.RenameLinkVisible = false;
			SetRdnTypePropertyDisplayName();
		}

		private void SetRdnTypePropertyDisplayName()
		{
			foreach (DirectoryObjectFormViewPropertiesSection section in FormView.GetAllSections())
			{
				foreach (PropertyEditor editor in section.Editors)
				{
					var smartPropertyEditor = editor as SmartPropertyEditor;
					// Editors that are not SmartPropertyEditor keep their labels.
					if (smartPropertyEditor != null && smartPropertyEditor.PropertyInfo.SchemaInfo.IsRdnType)
					{
						smartPropertyEditor.PropertyDisplayName = Strings.NewName;
					}
				}
			}
		}
	}
}
