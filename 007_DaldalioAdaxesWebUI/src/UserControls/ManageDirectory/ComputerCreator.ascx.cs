using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
// ReSharper disable InconsistentNaming
	/// <summary>
	/// Represents a user control for creating a computer object in Micrsofot Active Directory Services Interface.
	/// </summary>
	public class ComputerCreator : DirectoryObjectCreator
// ReSharper restore InconsistentNaming
	{
		/// <summary>
		/// FV and PreWin2000Editor are bound from the markup by these IDs.
		/// </summary>
		protected DirectoryObjectFormView FV;
		protected TemplatePropertyEditor PreWin2000Editor;

		/// <inheritdoc/>
		protected override DirectoryObjectFormView FormView
		{
			get { return this.FV; }
		}

		/// <inheritdoc />
		protected override IDictionary<string, object[]> GetNewObjectPropertyValues()
		{
			IDictionary<string, object[]> values = base.GetNewObjectPropertyValues();

			// pre-Windows 2000 computer password must be the same as computer name in lowercase.
			CheckBox preWin2000ComputerCheckBox = (CheckBox)this.PreWin2000Editor.FindControl("PreWindows2000ComputerCheckBox");
			// The password is set only when the box is checked and a name was entered; otherwise
			// the values pass through unchanged.
			if (preWin2000ComputerCheckBox.Checked && values.ContainsKey("cn"))
			{
				object[] cn = values["cn"];
				if (cn != null && cn.Length > 0)
				{
					// Example: the name "WS01" gives the password "ws01".
					string password = ((string)cn[0]).ToLowerInvariant();
					values["unicodePwd"] = new object[] { AdsiConvert.ConvertPasswordToUnicodePwd(password) };
				}
			}
			return values;
		}

		/// <inheritdoc />
		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();
			
			Page.Title = string.Format(
				CultureInfo.CurrentCulture, 
				Strings.TitleTemplate, 
				ManageDirectoryStrings.CreateComputer);
		}

		/// <inheritdoc />
		protected override bool IsObjectTypeSupported(string objectType)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");
			return StringComparer.OrdinalIgnoreCase.Equals(objectType, "computer");
		}

		/// <summary>
		/// The method that retrieves the value(s) for the property(s) that bound
		/// to the event target.
		/// It is attached to the <see cref="TemplatePropertyEditor.RetrieveValues">RetrieveValues</see> event of
		/// the specified <paramref name="sender"/> template property editor.
		/// </summary>
		/// <param name="sender"><see cref="TemplatePropertyEditor"/> that events is raised for.</param>
		/// <param name="args"><see cref="RetrieveValuesEventArgs"/> that contains event data.</param>
		protected void BackupDC_RetrieveValues(object sender, RetrieveValuesEventArgs args)
		{
			Control control = (Control)sender;
			
			// Account flags: "password not required" combined with either the server trust or the
			// workstation trust flag. The same computation appears in RetrieveMasks, and the two
			// must stay in step.
			ADS_USER_FLAG_ENUM userFlags = ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;

			CheckBox domainControllerCheckBox = (CheckBox)control.FindControl("BackupDomainControllerCheckBox");
			// If the checkbox is missing, no userAccountControl value is written.
			if (domainControllerCheckBox == null)
				return;

			if (domainControllerCheckBox.Checked)
				userFlags |= ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT;
			else
				userFlags |= ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT;
			
			args.Values["userAccountControl"] = new object[] { (int)userFlags };
		}

		/// <summary>
		/// The method that retrieves the mask(s) for the property(s) that bound to the event target.
		/// It is attached to the <see cref="TemplatePropertyEditor.RetrieveMasks">RetrieveMasks</see> event of
		/// the specified <paramref name="sender"/> template property editor.
		/// </summary>
		/// <param name="sender"><see cref="TemplatePropertyEditor"/> that events is raised for.</param>
		/// <param name="args"><see cref="RetrieveMasksEventArgs"/> that contains event data.</param>
		protected void BackupDC_RetrieveMasks(object sender, RetrieveMasksEventArgs args)
		{
			Control control = (Control)sender;
			
			ADS_USER_FLAG_ENUM userFlags = ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;
			
			CheckBox domainControllerCheckBox = (CheckBox)control.FindControl("BackupDomainControllerCheckBox");
			if (domainControllerCheckBox == null)
				return;
			
			if (domainControllerCheckBox.Checked)
				userFlags |= ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT;
			else
				userFlags |= ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT;
			
			// The mask holds the same flag bits as the value, which marks exactly those bits as
			// set.
			args.Masks["userAccountControl"] = (int)userFlags;
		}

		/// <summary>
		/// Occurs when specified <paramref name="sender"/> template property editor is bound.
		/// </summary>
		/// <param name="sender"><see cref="TemplatePropertyEditor"/> that events is raised for.</param>
		/// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected void BackupDC_DataBinding(object sender, EventArgs args)
		{
			TemplatePropertyEditor editor = (TemplatePropertyEditor)sender;
			
			Daldalio.Adaxes.Web.ManageDirectory.PropertyEditorInfo userAccountControlInfo;
			if (!editor.PropertiesInfoDictionary.TryGetValue("userAccountControl", out userAccountControlInfo))
				return;

			// A default value from the property pattern with the server trust bit set pre-checks
			// the checkbox; the checkbox is never cleared here.
			if (userAccountControlInfo.PropertyPatternInfo != null &&
				userAccountControlInfo.PropertyPatternInfo.DefaultValue != null)
			{
				try
				{
					// The double cast unboxes, so a non-int default throws InvalidCastException,
					// which is caught below and ignored.
					int userFlags = (int)(object)userAccountControlInfo.PropertyPatternInfo.DefaultValue;
					
					if ((userFlags & (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
					{
						CheckBox domainControllerCheckBox = (CheckBox)editor.FindControl("BackupDomainControllerCheckBox");
						if (domainControllerCheckBox == null)
							return;

						domainControllerCheckBox.Checked = true;
					}
				}
				catch (InvalidCastException)
				{
					// NOP - default value does not represend userAccountControl attribute.
				}
			}
		}

		/// <summary>
		/// Checks whether specified <paramref name="sender"/> template property editor contains editable controls
		/// or derived from the <see cref="PropertyEditorBase"/> class and has <see cref="PropertyEditorBase.Visible">Visible</see> set to true.
		/// It is attached to the <see cref="TemplatePropertyEditor.CheckEditableControlsPresence">CheckEditableControlsPresence</see> event of
		/// the specified <paramref name="sender"/> template property editor.
		/// </summary>
		/// <param name="source"><see cref="TemplatePropertyEditor"/> that events is raised for.</param>
		/// <param name="args"><see cref="CheckEditableControlsPresenceEventArgs"/> that contains event data.</param>
		protected void BackupDC_CheckEditableControlsPresence(object source, CheckEditableControlsPresenceEventArgs args)
		{
			if (args == null)
				throw new ArgumentNullException("args");
			
			// The editor is always reported as editable, so it is shown even when it contains only
			// a plain checkbox.
			args.ContainsEditableControls = true;
		}
	}
}
