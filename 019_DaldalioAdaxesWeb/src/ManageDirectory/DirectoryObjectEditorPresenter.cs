using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Resources;

using OperationResult = Daldalio.Adaxes.Web.Common.OperationResult;
using OperationResultType = Daldalio.Adaxes.Web.Common.OperationResultType;
using BatchOperationResult = Daldalio.Adaxes.Web.Common.BatchOperationResult;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Presenter of a control which allows to edit properties of a directory object.
	/// </summary>
	public class DirectoryObjectEditorPresenter : PresenterBase<IDirectoryObjectEditor>
	{
		/// <summary>
		/// Presenter's constructor.
		/// </summary>
		/// <param name="view">The owner view.</param>
		public DirectoryObjectEditorPresenter(IDirectoryObjectEditor view) : base(view)
		{
		}

		/// <summary>
		/// Saves changes made in a directory object.
		/// </summary>
		public void Save()
        {
            string nameRdnType;
            try
            {
                // The class RDN attribute tells which submitted value holds the object's name.
                nameRdnType = Utils.AdsiSchemaHelper.GetObjectClassRdnType(View.ExecutionContext.NearestService.Schema, 
                    View.TargetObjectContext.Snapshot.Class);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                View.DisplayResult(new OperationResult(ex, null));
                return;
            }

			IDictionary<string, object[]> objectValues = View.GetObjectPropertyValues();

            // Process 'name' property separately
            object[] nameArray;
            if (objectValues.TryGetValue(nameRdnType, out nameArray))
            {
                // The RDN attribute is removed so it is never written directly; a rename goes
                // through "name".
                objectValues.Remove(nameRdnType);

                if (nameArray.Length > 0 && nameArray[0].GetType() == typeof(string))
                {
                    string newObjectName = ((string)nameArray[0]);
                    // A rename is requested only when the name differs from the current one,
                    // ignoring case. Changing only the case does not rename.
                    if (!StringComparer.OrdinalIgnoreCase.Equals(newObjectName, 
                        Utils.AdsiHelper.ExtractObjectName(View.TargetObjectContext.Snapshot.AdsPath)))
                    {
                        objectValues["name"] = new object[] { newObjectName };
                    }
                }
            }

            // The current path stays in use unless ModifyObject returns a new one after a rename.
            string objectPath = View.TargetObjectContext.Snapshot.AdsPath;

            List<OperationResult> operationResults = new List<OperationResult>();

            // Change object values, if any
            if (objectValues.Count > 0)
            {
                string newPath;
                ModifyObject(objectValues, View.GetObjectPropertyMasks(), operationResults, out newPath);
                if (newPath != null)
                {
                    objectPath = newPath;
                }
            }

			DisplayResults(operationResults, objectPath);
        }

        /// <summary>
		/// Applies the specified changes to the object.
		/// </summary>
		/// <param name="valuesToModify">Names and values of attributes to modify.</param>
		/// <param name="masks">Masks for the specified attributes.</param>
		/// <param name="results">Collection to which performed operation results are added.</param>
		/// <param name="newPath">The new object path, if the object was renamed; <b>null</b> otherwise.</param>
        private void ModifyObject(IDictionary<string, object[]> valuesToModify, 
            IDictionary<string, int> masks, ICollection<OperationResult> results, out string newPath)
        {
            if (valuesToModify == null) throw new ArgumentNullException("valuesToModify");
            if (masks == null) throw new ArgumentNullException("masks");
            if (results == null) throw new ArgumentNullException("results");

            OperationResult operationResult = Utils.AdsiHelper.ModifyObject(View.TargetObjectContext.DirectoryObject,
                valuesToModify, View.GetObjectPropertyMasks(), out newPath);
            operationResult.OperationName = ManageDirectoryStrings.ModifyObject;

            results.Add(operationResult);
        }

        /// <summary>
        /// Adds the specified operation results to the view.
        /// </summary>
        private void DisplayResults(List<OperationResult> results, string objectPath)
        {
            if (results.Count > 0)
            {
                bool refreshForm;
                if (results.Count == 1)
                {
                    // With one result the operation name is cleared, so the result is shown
                    // without the batch label.
                    results[0].OperationName = null;
                    refreshForm = (results[0].ResultType != OperationResultType.Error);
                    View.DisplayResult(results[0]);
                }
                else
                {
                    BatchOperationResult operationResult = new BatchOperationResult(results);
                    View.DisplayResult(operationResult);

                    refreshForm = (operationResult.ResultType != OperationResultType.Error);
                }

                // After a failure the form is not redisplayed, so the user's entered values stay
                // in the form.
                if (refreshForm)
                {
                    View.DisplayObject(objectPath);
                }
            }
            else
            {
                // With no changes, the object is simply shown again.
                View.DisplayObject(objectPath);
            }
        }
    }
}
