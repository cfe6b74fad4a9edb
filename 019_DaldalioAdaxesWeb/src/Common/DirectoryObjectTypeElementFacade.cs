/*
 * Finds the configuration element for one field of a directory object type by its property name.
 * The operation type picks which form's sections are searched: the viewer's details view, or the
 * creator, editor or rename control form. Only fields sections are scanned, and names match
 * without regard to case. The array overload tries several operation types in turn and keeps the
 * first match that has parameters.
 */
using System;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.Common
{
    public class DirectoryObjectTypeElementFacade
    {
        /// <summary>
        /// Non-null after construction; every lookup reads its form sections from this element.
        /// </summary>
        private DirectoryObjectTypeElement targetObjectTypeElement;

        public DirectoryObjectTypeElementFacade(DirectoryObjectTypeElement targetObjectTypeElement)
        {
            if (targetObjectTypeElement == null)
            {
                throw new ArgumentNullException("targetObjectTypeElement");
            }
            this.targetObjectTypeElement = targetObjectTypeElement;
        }

        /// <summary>
        /// Tries operation types in array order and skips a match whose Parameters is empty. For
        /// example, with [Edit, View], if the Edit form's field has no parameters, View's field is
        /// returned. An empty array, or no usable match, gives null.
        /// </summary>
        public DirectoryObjectFieldElement GetPropertyConfigElement(DirectoryObjectOperationType[] operationTypes, string propertyName)
        {
            for (int i = 0; i < operationTypes.Length; i++)
            {
                DirectoryObjectFieldElement result = GetPropertyConfigElement(operationTypes[i], propertyName);
                if (result != null && result.Parameters.Count > 0)
                {
                    return result;
                }
            }
            return null;
        }

        public DirectoryObjectFieldElement GetPropertyConfigElement(DirectoryObjectOperationType operationType, string propertyName)
        {
            DirectoryObjectSectionElementCollection sections;
            // Any operation type other than these four returns null without searching.
            switch (operationType)
            {
                case DirectoryObjectOperationType.View:
                    sections = this.targetObjectTypeElement.ObjectViewer.DetailsView.Sections;
                    break;
                case DirectoryObjectOperationType.Create:
                    sections = this.targetObjectTypeElement.ObjectCreator.FormView.Sections;
                    break;
                case DirectoryObjectOperationType.Edit:
                    sections = this.targetObjectTypeElement.ObjectEditor.FormView.Sections;
                    break;
                case DirectoryObjectOperationType.Rename:
                    sections = this.targetObjectTypeElement.ObjectRenameControl.FormView.Sections;
                    break;
                default:
                    return null;
            }

            foreach (DirectoryObjectSectionElement sectionElement in sections)
            {
                // Sections that are not fields sections are skipped, so their content is never
                // matched.
                DirectoryObjectFieldsSectionElement fieldsSectionElement = sectionElement as DirectoryObjectFieldsSectionElement;
                if (fieldsSectionElement != null)
                {
                    foreach (DirectoryObjectFieldElement propertyElement in fieldsSectionElement.SectionFields)
                    {
                        // The first matching field in section order wins. The comparison is
                        // ordinal and case-insensitive, so "mail" matches "Mail".
                        if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, propertyElement.Name))
                        {
                            return propertyElement;
                        }
                    }
                }
            }
            return null;
        }
    }
}
