/*
 * Editor for the computer property naming the user or group that may join it to the domain; it
 * reuses the principal editor and adds an explanatory note under each value editor.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Property editor for "CanJoin" property of a computer object.
	/// </summary>
	public class PrincipalCanJoinComputerPropertyEditor : PrincipalPropertyEditor
	{
		protected override void DataBindChildren()
		{
			base.DataBindChildren();
			PropertyDisplayName = ManageDirectoryStrings.UserOrGroupThatCanJoinToDomain;
		}

		internal override ValueEditorPanel CreateValueEditorPanel(int index)
		{
			return new PrincipalCanJoinComputerValueEditorPanel(index, this);
		}

		private class PrincipalCanJoinComputerValueEditorPanel : PrincipalValueEditorPanel
		{
			public PrincipalCanJoinComputerValueEditorPanel(int index,
				PrincipalCanJoinComputerPropertyEditor parentEditor)
				: base(index, parentEditor)
			{ }

			protected override void CreateChildControls()
			{
				base.CreateChildControls();

				// The note sits in its own panel added after the base controls, so it renders
				// below the value's edit box in a font reduced to 90%.
				Panel panel = new Panel();
				Controls.Add(panel);

				Label label = new Label();
				panel.Controls.Add(label);
				label.Text = ManageDirectoryStrings.DomainAdminsCanJoinNewComputersToDomainByDefault;
				label.Style[HtmlTextWriterStyle.FontSize] = "90%";
			}
		}

		#region Obsolete

		public override string PropertyName
		{
			get
			{
				return "adm-UserOrGroupThatCanJoinComputerToDomain";
			}
			set
			{
				// The property name is fixed, so any attempt to assign one, for example from
				// markup, throws.
				throw new InvalidOperationException();
			}
		}

		#endregion
	}
}
