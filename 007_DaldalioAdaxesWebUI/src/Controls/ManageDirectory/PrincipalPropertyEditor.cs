/*
 * Extends the smart property editor so that each value panel it creates shows principal values in
 * range drop-downs as readable names. The base list is built first. Then each item with a
 * non-empty value gets its text replaced by PrincipalEditor.GetObjectFullName, which falls back to
 * the value when it cannot be resolved.
 */
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	/// <summary>
	/// Property editor for principal-type properties. Shows full object names in the drop-down list of allowed values.
	/// </summary>
	public class PrincipalPropertyEditor : SmartPropertyEditor
	{
		public PrincipalPropertyEditor()
		{
		}

		internal override SmartPropertyEditor.ValueEditorPanel CreateValueEditorPanel(int index)
		{
			return new PrincipalValueEditorPanel(index, this);
		}

		internal class PrincipalValueEditorPanel : SmartPropertyEditor.ValueEditorPanel
		{
			public PrincipalValueEditorPanel(int index, PrincipalPropertyEditor parentEditor)
				: base(index, parentEditor)
			{
			}

			protected override DropDownList CreateValueRangeControl(IAdmValueRangeConstraint rangeConstraint)
			{
				DropDownList dropDownList = base.CreateValueRangeControl(rangeConstraint);

				foreach (ListItem listItem in dropDownList.Items)
				{
					// Empty values are skipped because GetObjectFullName requires a non-empty SID
					// string.
					if (!string.IsNullOrEmpty(listItem.Value))
					{
						listItem.Text = PrincipalEditor.GetObjectFullName(listItem.Value, Context);
					}
				}

				return dropDownList;
			}
		}
	}
}
