/*
 * Lists normal user accounts whose manager attribute equals a DN picked in an options panel.
 * CreateOptionsControl builds that panel and keeps the caption label, DN editor and required
 * validator in fields. Manager reads the editor after ensuring the panel exists, and both the
 * search filter and the options description use that value. SaveState and LoadState round-trip the
 * DN string through the editor, and Dispose releases the three stored controls.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Utils;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// Provides info about users with set "Manager".
	/// </summary>
	public class ManagerBasedUsersReport : Report
	{
		#region Constants
		#endregion

		#region Fields
		private Label captionLabel;
		/// <summary>
		/// Null until CreateOptionsControl runs; LoadState and SaveState use it directly, so the
		/// panel must be created before they are called.
		/// </summary>
		private DNEditor managerDNEditor;
		private RequiredValidator requiredValidator;
		#endregion

		#region Constructors
		#endregion

		#region Overridden Properties
		/// <summary>
		/// See <see cref="Report.Description"/>.
		/// </summary>
		protected override string Description
		{
			get { return ReportsEmbeddedStrings.ManagerBasedUsersDescription; }
		}

		/// <summary>
		/// Manager DN.
		/// </summary>
		protected string Manager
		{
			get 
			{
				// Forces the options control to be built if needed, so managerDNEditor is not null
				// when read.
				EnsureOptionsControlCreated();

				return managerDNEditor.Value;
			}
		}

		/// <summary>
		/// See <see cref="Report.Name"/>.
		/// </summary>
		protected override string Name
		{
			get { return ReportsEmbeddedStrings.ManagerBasedUsers; }
		}

		/// <summary>
		/// See <see cref="Report.OptionsSpecificDescription"/>.
		/// </summary>
		protected override string OptionsSpecificDescription
		{
			get 
			{
				string displayedName = Manager;
				// With an empty DN the raw value goes into the template; otherwise the DN is
				// resolved to the object's full name for display.
				if (!String.IsNullOrEmpty(Manager))
				{
					// get the manager's object name from DN
					DN DN = new DN(Manager);
					displayedName = AdsiHelper.GetObjectFullName(DN);
				}
				
				return String.Format(
					CultureInfo.CurrentCulture,
					ReportsEmbeddedStrings.ManagerBasedUsersOptionsDescriptionTemplate,
					displayedName);
			}
		}

		/// <summary>
		/// See <see cref="Report.RequireSearchInParameter"/>.
		/// </summary>
		protected override bool RequireSearchInParameter
		{
			get
			{
				return false;
			}
		}
		#endregion       

		#region Overridden Methods
		/// <summary>
		/// See <see cref="Report.InitDirectoryGridView"/>.
		/// </summary>
		protected override void InitDirectoryGridView(IDirectoryGridView gridView)
		{
			if (gridView == null)
				throw new ArgumentNullException("gridView");

			StringBuilder builder = new StringBuilder();

			builder.Append("(&");
			builder.Append(
				FilterBuilder.Create(AttributeNames.ObjectCategory, ObjectClassNames.Person));
			builder.Append(
				FilterBuilder.Create(AttributeNames.ObjectClass, ObjectClassNames.User));
			builder.Append(
				FilterBuilder.CreateBitAndMatch(
					AttributeNames.SamAccountType, Interop.SAM_OBJECTS.SAM_NORMAL_USER_ACCOUNT));
			// Matches users whose manager is exactly the editor's DN; the required validator in
			// the Generate group checks that the editor is filled.
			builder.Append(
				FilterBuilder.Create(AttributeNames.Manager, Manager));

			builder.Append(")");

			gridView.SearchFilter = builder.ToString();
		}

		/// <summary>
		/// See <see cref="Report.CreateOptionsControl"/>.
		/// </summary>
		protected override System.Web.UI.Control CreateOptionsControl()
		{
			Panel panel = new Panel();
			// Literal <center> tags around the table center the caption and the editor.
			panel.Controls.Add(new LiteralControl("<center>"));

			Table table = new Table();
			panel.Controls.Add(table);
			TableRow row = new TableRow();
			table.Rows.Add(row);

			TableCell cell = new TableCell();
			row.Cells.Add(cell);
			captionLabel = new Label();
			cell.Controls.Add(captionLabel);
			captionLabel.Text = ReportsEmbeddedStrings.UsersThatDirectlyReportTo + "&nbsp;";

			cell = new TableCell();
			cell.Width = new Unit(350, UnitType.Pixel);
			row.Cells.Add(cell);
			managerDNEditor = new DNEditor();
			cell.Controls.Add(managerDNEditor);
			managerDNEditor.ID = "ManagerDNEditor";
			managerDNEditor.Width = new Unit(250, UnitType.Pixel);
			managerDNEditor.CssClass = "dialogTextBox";
			managerDNEditor.DialogPage = "~/SelectObject.aspx";
			managerDNEditor.ObjectTypes = new string[] { ObjectClassNames.User };
			managerDNEditor.SearchOnlyInDomainForest = true;

			requiredValidator = new RequiredValidator();
			cell.Controls.Add(requiredValidator);
			// IDs chain together: ManagerDNEditor, then ManagerDNEditorRVal, then
			// ManagerDNEditorRValEx. ControlToValidate and TargetControlID depend on them, so
			// renaming one means the others must follow.
			requiredValidator.ID = managerDNEditor.ID + "RVal";
			requiredValidator.ErrorMessage = ReportsEmbeddedStrings.UnspecifiedValue;
			requiredValidator.ControlToValidate = managerDNEditor.ID;
			// Display None hides the inline message; the error appears through the callout
			// extender instead, and only when the Generate validation group is validated.
			requiredValidator.Display = System.Web.UI.WebControls.ValidatorDisplay.None;
			requiredValidator.SetFocusOnError = true;
			requiredValidator.ValidationGroup = "Generate";

			ValidatorCalloutExtender validatorCalloutExt = new ValidatorCalloutExtender();
			cell.Controls.Add(validatorCalloutExt);
			validatorCalloutExt.ID = requiredValidator.ID + "Ex";
			validatorCalloutExt.TargetControlID = requiredValidator.ID;
			validatorCalloutExt.ErrorDescription = ReportsEmbeddedStrings.ErrorPleaseSpecifyManager;

			panel.Controls.Add(new LiteralControl("</center>"));
			return panel;
		}

		/// <summary>
		/// See <see cref="Report.Dispose(bool)"/>.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The finally block runs base.Dispose even if disposing one of the controls throws.
			try
			{
				// The controls exist only after CreateOptionsControl, so each one is disposed
				// only if it was created.
				if (!Disposed)
				{
					if (disposing)
					{
						// Each field is nulled after disposal so a later pass does not touch a
						// disposed control.
						if (requiredValidator != null)
						{
							requiredValidator.Dispose();
							requiredValidator = null;
						}

						if (captionLabel != null)
						{
							captionLabel.Dispose();
							captionLabel = null;
						}

						if (managerDNEditor != null)
						{
							managerDNEditor.Dispose();
							managerDNEditor = null;
						}
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// See <see cref="Report.LoadState"/>.
		/// </summary>
		protected override void LoadState(string state)
		{
			// Writes the saved DN back into the editor; it does not call
			// EnsureOptionsControlCreated, so the editor must already exist.
			managerDNEditor.Value = state;
		}

		/// <summary>
		/// See <see cref="Report.SaveState"/>.
		/// </summary>
		protected override string SaveState()
		{
			// The state is only the editor's DN string, which LoadState restores unchanged.
			return managerDNEditor.Value;
		}
		#endregion
	}
}
