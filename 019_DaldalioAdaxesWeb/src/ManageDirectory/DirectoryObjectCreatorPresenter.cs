/*
 * Creates new directory objects under a parent container in two passes. Load builds an unsaved
 * object with the placeholder RDN value NewObject, so the form has a context and snapshot to bind
 * to. Save builds a second object from the name the user entered in the RDN attribute. It then
 * commits that object with the remaining values and masks through AdsiHelper.CreateObject. Both
 * passes look up the class's RDN attribute type in the nearest service's schema. A COM failure
 * there is shown as a result instead of thrown.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Presenter of a view intended for creating new directory objects.
	/// </summary>
	public class DirectoryObjectCreatorPresenter : PresenterBase<IDirectoryObjectCreator>
	{
		/// <summary>
		/// Presenter's constructor.
		/// </summary>
		/// <param name="view">The owner view.</param>
		public DirectoryObjectCreatorPresenter(IDirectoryObjectCreator view) : base(view) {}

		/// <summary>
		/// Performs initialization of the view.
		/// </summary>
		public override void Load()
		{
			base.Load();

            string rdnType;
            try
            {
                rdnType = AdsiSchemaHelper.GetObjectClassRdnType(View.ExecutionContext.NearestService.Schema, 
                    View.NewObjectType);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                View.DisplayResult(new OperationResult(ex, null));
                return;
            }

            // With an RDN type of cn, this builds an RDN from cn and NewObject. That placeholder
            // only lets the container create an in-memory object.
            string rdnValue = new Rdn(rdnType, "NewObject").ToString();
            IAdmTop newDirectoryObject = (IAdmTop) ((IADsContainer) View.ParentObjectContext.DirectoryObject).Create(View.NewObjectType, rdnValue);
			
            DirectoryObjectContext newObjectContext = new DirectoryObjectContext(newDirectoryObject);
			// This object is not bound to the directory. The form view therefore treats it as a
			// creation form and makes all its properties editable.
			newObjectContext.CreateSnapshot(null);

			View.NewObjectContext = newObjectContext;
		}

		/// <summary>
		/// Creates a new directory object with properties specified in view.
		/// </summary>
		public virtual void Save()
		{
            string rdnType;
            try
            {
                rdnType = AdsiSchemaHelper.GetObjectClassRdnType(View.ExecutionContext.NearestService.Schema, 
                    View.NewObjectType);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                View.DisplayResult(new OperationResult(ex, null));
                return;
            }

            IDictionary<string, object[]> dirtyValues = View.GetNewObjectPropertyValues();
            object[] nameArray;
            string newObjectName = null;
            // The name arrives as the value of the RDN attribute. It is removed so it is not
            // passed again as an ordinary attribute value.
            if (dirtyValues.TryGetValue(rdnType, out nameArray))
            {
                dirtyValues.Remove(rdnType);

                // Only a string first value counts as the name. An empty array or a first value of
                // another type leaves the name null.
                if (nameArray.Length > 0 && nameArray[0].GetType() == typeof(string))
                {
                    newObjectName = (string)nameArray[0];
                }
            }

            // A missing or empty name throws an exception instead of showing a result, unlike the
            // schema failure above.
            if (string.IsNullOrEmpty(newObjectName))
            {
                const int E_ADS_PROPERTY_NOT_SET = unchecked((int)0x80005005);
                throw new DirectoryComException(ManageDirectoryStrings.ErrorNoNewObjectName, E_ADS_PROPERTY_NOT_SET);
            }

            string rdnValue = new Rdn(rdnType, newObjectName).ToString();
            IAdmTop newDirectoryObject = (IAdmTop) ((IADsContainer) View.ParentObjectContext.DirectoryObject).Create(View.NewObjectType, rdnValue);

			// This replaces the placeholder context set in Load, so the view's context now refers
			// to the object that is actually created.
			View.NewObjectContext = new DirectoryObjectContext(newDirectoryObject);
			View.NewObjectContext.CreateSnapshot(null);

			// Create the new object
			string newPath;
			OperationResult operationResult = AdsiHelper.CreateObject(View.NewObjectContext.DirectoryObject, 
				dirtyValues, View.GetNewObjectPropertyMasks(), out newPath);
			View.DisplayResult(operationResult);

			// After an error the view stays on the form.
			if (operationResult.ResultType == OperationResultType.Error) return;

			// A pending result shows the parent container, because the out path is not used in
			// that case. Only a plain success opens newPath.
			if (operationResult.ResultType == OperationResultType.Pending)
			{
				View.DisplayObject(View.ParentObjectContext.Snapshot.AdsPath);
				return;
			}

			View.DisplayObject(newPath);
		}
	}
}
