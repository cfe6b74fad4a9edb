/*
 * Specialises the principal property editor for the adm-UserOrGroupThatCanJoinComputerToDomain
 * property. The property name is fixed, and the display name comes from a resource after base
 * binding. Each value editor panel it creates is a nested subclass that appends a small hint label
 * after the standard controls.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Res = Resources.ManageDirectoryStrings;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	/// <summary>
	/// Editor for the adm-UserOrGroupThatCanJoinComputerToDomain property. Adds a hint
	/// below the value editor of the SmartPropertyEditor.
	/// </summary>
	public class PrincipalCanJoinComputerPropertyEditor : PrincipalPropertyEditor
	{
		public PrincipalCanJoinComputerPropertyEditor()
		{
		}

		public override string PropertyName
		{
			get
			{
				return "adm-UserOrGroupThatCanJoinComputerToDomain";
			}
			set
			{
				// The name is fixed, so any attempt to assign it, including from markup, throws.
				throw new System.InvalidOperationException();
			}
		}

		internal override ValueEditorPanel CreateValueEditorPanel(int index)
		{
			return new PrincipalCanJoinComputerValueEditorPanel(index, this);
		}

		protected override void DataBindChildren()
		{
			base.DataBindChildren();

			// Set after base binding so this resource text is what ends up displayed.
			PropertyDisplayName = Res.UserOrGroupThatCanJoinToDomain;
		}

		private class PrincipalCanJoinComputerValueEditorPanel : PrincipalValueEditorPanel
		{
			public PrincipalCanJoinComputerValueEditorPanel(int index, PrincipalCanJoinComputerPropertyEditor parentEditor)
				: base(index, parentEditor)
			{
			}

			protected override void CreateChildControls()
			{
				// Base controls are created first so the hint panel renders below them.
				base.CreateChildControls();

				Panel panel = new Panel();
				Controls.Add(panel);
				
				Label label = new Label();
				panel.Controls.Add(label);

				label.Text = Res.DomainAdminsCanJoinNewComputersToDomainByDefault;
				// Shrinks the hint text relative to the surrounding font.
				label.Style[HtmlTextWriterStyle.FontSize] = "90%";
			}
		}
	}
}
