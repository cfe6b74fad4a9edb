using System;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Edits whether an object is protected from deletion (the adm-ProtectedFromDeletion
	/// property, a boolean), which PropertyEditor creates for that field.
	/// </summary>
	public class ProtectFromDeletionPropertyEditor : BooleanPropertyEditor
	{
		/// <exclude/>
		public override string PropertyName
		{
			get
			{
				return "adm-ProtectedFromDeletion";
			}
			set
			{
				throw new NotSupportedException();
			}
		}
	}
}
