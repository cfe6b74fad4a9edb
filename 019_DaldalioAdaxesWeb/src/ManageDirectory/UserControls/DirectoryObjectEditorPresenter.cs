/*
 * Presenter for the directory object edit form. It adds mailNickname and the calculated attributes
 * to the properties the base form loads. It hides the control and shows an error when no target
 * object is available. On save, it turns a change to the object class's RDN attribute into a
 * "name" modification, which renames the object, and passes the remaining changes to
 * AdsiHelper.ModifyObject.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    /// <summary>
    /// Directory object editor view component controller.
    /// </summary>
    public class DirectoryObjectEditorPresenter : DirectoryObjectFormViewControlPresenter
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="view">The directory object editor view interface implementation.</param>
        public DirectoryObjectEditorPresenter(IDirectoryObjectEditor view)
            : base(view)
        {
        }

        /// <summary>
        /// Let the directory object form view component know about lowercase properties that it would require to properly
        /// render this form.
        /// </summary>
        /// <param name="requiredProperties">Hash set of lowercase property names.</param>
        /// <exception cref="ArgumentNullException">Throws when
        /// <paramref name="requiredProperties"/> is a <see langword="null"/> reference.</exception>
        public override void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            if (requiredProperties == null) {
                throw new ArgumentNullException("requiredProperties");
            }

            // The base requirements are added first. Because the argument is a HashSet, names that
            // are already present are simply not added twice.
            base.AddRequiredProperties(requiredProperties);
            requiredProperties.Add("mailNickname");
            requiredProperties.UnionWith(AttributeNames.AdaxesCalculatedAttributes);
        }

        protected override void LoadView()
        {
            base.LoadView();

            // Returning here stops the code below from reading properties of a missing object. The
            // control is hidden and only the error result remains visible.
            if (View.TargetObject == null) {
                OperationResult disabledOperation = new OperationResult(Strings.ObjectUnavailable, OperationResultType.Error);
                View.Page.DisplayResult(disabledOperation);
                View.Visible = false;
                return;
            }

            // When the loaded object has no mailNickname value, the property is added to the form
            // view's ignore list for value generation. The cast requires View to implement
            // _IDirectoryObjectFormViewControl.
            if (!View.TargetObject.Contains("mailNickname")) {
                ((DirectoryObjectFormViewControlPresenter._IDirectoryObjectFormViewControl)View).FormView.IgnoreValueGenerationProperties.Add("mailNickname");
            }
        }

        /// <summary>
        /// The caller's dictionary is changed in place: the RDN attribute entry is removed, and a
        /// "name" entry may be added.
        /// </summary>
        protected override OperationResult Save(IDictionary<string, PropertyModification> modifications)
        {
            if (modifications == null) {
                throw new ArgumentNullException("modifications");
            }

            string objectRdnType;

            // The object class's RDN attribute comes from the schema. A COM failure here is
            // returned as an error result rather than thrown.
            try {
                objectRdnType = AdsiSchemaHelper.GetObjectClassRdnType(NearestService.Schema, View.TargetObject.ObjectType);
            } catch (System.Runtime.InteropServices.COMException e) {
                return OperationResult.CreateErrorOperationResult(e, null);
            }

            PropertyModification nameModification = null;

            // The RDN entry is removed even when it leads to no rename. For example, if it holds
            // the object's current name, it is dropped and nothing replaces it.
            if (modifications.ContainsKey(objectRdnType)) {
                nameModification = modifications[objectRdnType];
                modifications.Remove(objectRdnType);
            }

            // Only the first value is considered, and only when it is a string; any other shape
            // leaves the name unchanged.
            if (nameModification != null && nameModification.Values != null && nameModification.Values.Length > 0 &&
                nameModification.Values[0].GetType() == typeof(string)) {
                string objectNewName = (string)nameModification.Values[0];

                string currentObjectName;

                // For a DN path the current name is the leaf RDN's value; otherwise it is parsed
                // from the IADs Name, which is in RDN form.
                if (View.TargetObject.Path.PathType == AdsPathType.DN) {
                    DN objectDN = new DN(View.TargetObject.Path.DN);
                    currentObjectName = objectDN.Leaf.Value;
                } else {
                    Rdn objectRdn = new Rdn(((IADs)View.TargetObject.AdmObject).Name);
                    currentObjectName = objectRdn.Value;
                }

                // The comparison is ordinal and case-sensitive, so a case-only change such as
                // "jdoe" to "JDoe" still adds a name modification.
                if (!StringComparer.Ordinal.Equals(objectNewName, currentObjectName)) {
                    modifications.Add("name", new PropertyModification("name", objectNewName));
                }
            }

            // A null result means nothing was left to write, and ModifyObject is not called.
            if (modifications.Count == 0) {
                return null;
            }

            string targetPath;
            // The path returned through targetPath is not used here.
            return AdsiHelper.ModifyObject(View.TargetObject.AdmObject, modifications.Values, out targetPath);
        }
    }
}
