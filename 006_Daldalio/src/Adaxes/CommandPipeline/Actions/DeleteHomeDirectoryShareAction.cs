using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using DirectorySerializableAttribute = Daldalio.Adaxes.Directory.Serialization.DirectorySerializableAttribute;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    /// <summary>
    /// Provides a way to delete a home directory share.
    /// </summary>
    [DirectorySerializable]
    [System.Runtime.InteropServices.ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class DeleteHomeDirectoryShareAction : ActionBase
    {
        /// <summary>
        /// The local name matches the class name and the namespace matches the core schema that
        /// GetSchema adds, so XML written under this name validates against that schema.
        /// </summary>
        private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("DeleteHomeDirectoryShareAction", XmlSerializationHelper.AdaxesNamespace);
        private const string xsdType = "DeleteHomeDirectoryShareAction";
        private const string currentVersion = "1.0";

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteHomeDirectoryShareAction"/> class.
        /// </summary>
        public DeleteHomeDirectoryShareAction()
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteHomeDirectoryShareAction"/> class.
        /// </summary>
        /// <param name="clientContext">Operation context.</param>
        /// <param name="pipelined">Whether the operation is pipelined.</param>
        public DeleteHomeDirectoryShareAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {
        }

        /// <summary>
        /// Tests whether the object represents a logical operation of the specified type.
        /// </summary>
        /// <param name="targetObjectArg">Target object to test against.</param>
        /// <param name="typeArg">Logical operation type to test.</param>
        /// <returns>Whether the operation represented by this object is of the specified type,
        /// <c>true</c> if is of the same type, <c>false</c> otherwise.</returns>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            // This must stay identical to the string added in BuildOperationTypes, otherwise a
            // rule that matches on the operation type sees the action but never tests true. The
            // comparison ignores case, and a null typeArg never matches.
            return String.Compare("delete home directory share", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
        }

       
        /// <summary>
        /// Returns the <see cref="XmlSchema"/> that describes the <see cref="DeleteHomeDirectoryShareAction"/> type.
        /// </summary>
        /// <param name="schemas">Schema set to add the returned schema to.</param>
        /// <returns>XML qualified name for this type.</returns>
        public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
        {
            if (schemas == null)
            {
                throw new ArgumentNullException("schemas");
            }

            // Only the shared core schema is added here. The type is declared inside it, so the
            // qualified name returned below refers to a type in that schema.
            schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

            return DeleteHomeDirectoryShareAction.xsdTypeQualifiedName;
        }

        #region ActionProcess

        /// <summary>
        /// XML qualified name of the XSD type associated with the derived type.
        /// </summary>
        protected override XmlQualifiedName XsdTypeQualifiedName
        {
            get { return DeleteHomeDirectoryShareAction.xsdTypeQualifiedName; }
        }

        /// <summary>
        /// Current version of the type supported by the implementation.
        /// </summary>
        protected override string CurrentVersion
        {
            get { return currentVersion; }
        }

        /// <summary>
        /// Builds operation type(s) used when processing this action against a given target object.
        /// </summary>
        /// <param name="targetObject">Object to process.</param>
        /// <param name="operationTypes">List to add operation types to.</param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="operationTypes"/> is <c>null</c>.
        /// </exception>
        protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                // A null list is rejected before anything is added, so the caller never gets a
                // partly filled list.
                throw new ArgumentNullException("operationTypes");
            }

            // This action reports exactly one operation type, the same one IsOperationOfType
            // accepts.
            operationTypes.Add("delete home directory share");
        }

        /// <summary>
        /// Performs the main operation.
        /// </summary>
        /// <param name="targetObject">Source object that represents the object to process.</param>
        /// <returns>Operation result to be stored, if any.</returns>
        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject is null)
            {
                throw new ArgumentNullException(nameof(targetObject));
            }
            // The target is checked by the base class before any change is made to the share.
            CheckTargetObject(targetObject, true);
            IAdmUser adsiObject = targetObject as IAdmUser;
            // Only user objects carry the share to delete. Any other type stops here with a
            // message that names IAdmUser, before DeleteShare is called.
            if (!(targetObject is IAdmUser))
            {
                throw new InvalidCastException(
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Resources.Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                        typeof(IAdmUser)));
            }
            adsiObject.DeleteShare();
            // The action stores no result, so there is nothing to publish after the share is
            // removed.
            return null;
        }

        /// <inheritdoc />
        protected override void BuildOperationDisplayData(DisplayData.BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));

            string actionHeader;
            // A generic "the user" header is used only when the object type format is on and the
            // target is a user. Other targets fall through to the own-account or named-object
            // headers.
            if (context.ObjTypeFormat && context.IsTargetObjectOfType("user"))
            {
                actionHeader = ActionNameTemplates.StopSharingTheUserCapitalized;
            }
            else if (context.IsTargetObjectOwnAccount)
            {
                actionHeader = ActionNameTemplates.StopOwnSharingCapitalized;
            }
            else
            {
                var template = context.ObjTypeFormat ?
                    ActionNameTemplates.StopSharingPresentSpecificCapitalized :
                    ActionNameTemplates.StopSharingTargetObjectDefinedCapitalized;

                // The display name is only looked up for the branch whose template takes it as an
                // argument.
                string objectName = context.GetTargetObjectDisplayName();
                actionHeader = string.Format(
                    System.Globalization.CultureInfo.CurrentCulture, template,
                    objectName);
            }

            context.ResultBuilder.SetPrimaryItem(actionHeader);
        }

        #endregion ActionProcess
    }
}
