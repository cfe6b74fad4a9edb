/*
 * Chooses the rename control for the current object's class from the web configuration and loads
 * it. If the class has no configured type, the type has an empty control path, or a COM error
 * occurs while reading the class, the view's unknown-type control is loaded instead.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public class RenameObjectPagePresenter : DirectoryObjectPagePresenter<IDirectoryObjectPage>
	{
		public RenameObjectPagePresenter(IDirectoryObjectPage view)
			: base(view)
		{
		}

		protected override void LoadMainControl()
		{
			try
			{
				string objectClass = View.CurrentObjectContext.ObjectClass;

				DirectoryObjectType t = WebConfig.Current.GetObjectType(objectClass);
				if (t == null)
				{
					View.LoadMainControlForUnknownType();
					return;
				}

				string controlPath = t.ObjectRenameControl;
				if (String.IsNullOrEmpty(controlPath))
				{
					View.LoadMainControlForUnknownType();
					return;
				}

				View.LoadMainControl(controlPath);
			}
			catch (COMException)
			{
				View.LoadMainControlForUnknownType();
			}
		}
	}
}
