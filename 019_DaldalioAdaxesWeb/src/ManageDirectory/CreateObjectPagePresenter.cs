using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Presenter for a view that creates new directory object.
	/// </summary>
	public class CreateObjectPagePresenter : DirectoryObjectPagePresenter<ICreateDirectoryObjectPage>
	{
		/// <summary>
		/// Presenter's constructor.
		/// </summary>
		/// <param name="view">The owner view.</param>
        public CreateObjectPagePresenter(ICreateDirectoryObjectPage view) : base(view) { }

		/// <summary>
		/// Dynamically loads ASP.NET user control for creation of a directory object
		/// into the specified view.
		/// </summary>
		protected override void LoadMainControl()
		{
			// A missing or empty type is an error shown to the user, not an unknown-type control.
			if (View.NewObjectType == null || View.NewObjectType.Length == 0)
			{
				OperationResult operationResult = new OperationResult(ManageDirectoryStrings.ErrorNewObjectNoType, 
					OperationResultType.Error);
				View.DisplayResult(operationResult);
				return;
			}

            // A type that is not configured, or has no creator control, gets the generic
            // unknown-type control.
            DirectoryObjectType objectType = WebConfig.Current.GetObjectType(View.NewObjectType);
			if (objectType == null)
			{
				View.LoadMainControlForUnknownType();
				return;
			}
            
			string controlPath = objectType.ObjectCreator;
			if (controlPath == null || controlPath.Length == 0)
			{
				View.LoadMainControlForUnknownType();
				return;
			}

			View.LoadMainControl(controlPath);
		}
	}
}
