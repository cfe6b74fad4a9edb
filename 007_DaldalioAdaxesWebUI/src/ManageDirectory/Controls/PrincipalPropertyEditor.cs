using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Visual control for editing properties of the security principal type
	/// </summary>
	public class PrincipalPropertyEditor : SmartPropertyEditor
	{
		/// <summary>
		/// Each value index gets a principal panel, so range lists show object names instead of raw
		/// SIDs.
		/// </summary>
		internal override ValueEditorPanel CreateValueEditorPanel(int index)
		{
			return new PrincipalValueEditorPanel(index, this);
		}

		/// <summary>
		/// A value editor panel for an item of the <see cref="SmartPropertyEditor"/>.
		/// It represents the edit box for the value of a speciffic property index.
		/// </summary>
		internal class PrincipalValueEditorPanel : ValueEditorPanel
		{
			public PrincipalValueEditorPanel(int index, PrincipalPropertyEditor parentEditor) :
				base(index, parentEditor)
			{
			}

			/// <summary>
			/// Items with an empty value keep their text; only non-empty values are resolved
			/// through GetObjectFullName, which rejects null or empty input.
			/// </summary>
			protected override DropDownList CreateValueRangeControl(ValueRangeConstraintInfo rangeConstraint)
			{
				DropDownList ddl = base.CreateValueRangeControl(rangeConstraint);

				foreach (ListItem li in ddl.Items)
				{
					if (!string.IsNullOrEmpty(li.Value))
					{
						li.Text = PrincipalEditor.GetObjectFullName(li.Value, Context);
					}
				}

				return ddl;
			}
		}
	}
}
