/*
 * Restores a deleted directory object into a chosen container or, when none is chosen, into the
 * container named by its lastKnownParent attribute, and builds the log text that describes the
 * restore. The destination is held either as a bound container or as a container GUID, and setting
 * one clears the other; the container is bound from the GUID on first read. ExecuteAction checks
 * that the target is deleted, resolves the container, records the DN before deletion for later
 * display, and calls RestoreHere on the container while relaying its execution events. It then
 * points the target object at the restored path and drops cached parent attributes. The serialized
 * form holds the GUID rather than the bound container, together with the new name, the
 * child-restore flag and the pre-deletion DN.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
// ReSharper disable UseNullPropagation

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	using Adsi = Daldalio.Adaxes.Interop.Adsi;

	//--------------------------------------------------------------

	[DirectorySerializable]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	public class RestoreDeletedObjectAction
		: ActionBase, Adsi.IAdmRestoreDeletedObjectAction
	{
		#region Constructors

		public RestoreDeletedObjectAction() : base()
		{
		}

		public RestoreDeletedObjectAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
		}

		#endregion

		#region IAdmRestoreDeletedObjectAction Members

		/// <summary>
		/// On first read, binds from containerGuid and caches the result. The setter stores a
		/// pipelined view of the given container and clears the GUID, so the two fields never name
		/// different containers.
		/// </summary>
		public Adsi.IADsContainer TargetContainer
		{
			get
			{
				if (targetContainer == null && containerGuid != Guid.Empty)
				{
					targetContainer = (Adsi.IADsContainer)AdmObjectBinder.BindToObject(
						containerGuid, ClientContext, Pipelined);
				}
				return AdsiHelper.GetPipelined(targetContainer, Pipelined);
			}
			set
			{
				targetContainer = AdsiHelper.GetPipelined(value, Pipelined);
				containerGuid = Guid.Empty;
			}
		}

		[DirectorySerializableMember("adm-NewName")]
		public string NewName
		{
			get { return newName; }
			set { newName = value; }
		}

		[DirectorySerializableMember("adm-RestoreChildObjects")]
		public bool RestoreChildObjects
		{
			get { return restoreChildObjects; }
			set { restoreChildObjects = value; }
		}

		#endregion

		#region Other Public Members

		public override bool IsOperationOfType(Adsi.IAdmTop targetObjectArg, string typeArg)
		{
			return "restore deleted object"
					.Equals(typeArg, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The two attributes are written before base.WriteXml, which may write child content,
		/// because an XmlWriter accepts attributes only while the start element is still open.
		/// ReadXmlAttributes and ReadXmlSubElement read back the same names.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException(nameof(writer));
			}
			XmlSerializationHelper.WriteBoolAttribute(writer, attrRestoreChildObjects, 
				null, RestoreChildObjects);
			// Goes through the property rather than the field, so a container set only as an
			// object is still written out as its GUID.
			XmlSerializationHelper.WriteGuidAttribute(writer, attrContainerGuid, null, 
				ContainerGuid);
			base.WriteXml(writer);
			writer.WriteElementString(tagNewName,
				XmlSerializationHelper.AdaxesCoreNamespace, NewName);
			writer.WriteElementString(tagDnBeforeDeletion,
				XmlSerializationHelper.AdaxesCoreNamespace, DnBeforeDeletion);
		}

		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException(nameof(schemas));
			}
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return xsdTypeQualifiedName;
		}

		protected override void ReadXmlAttributes(XmlReader reader, object state)
		{
			base.ReadXmlAttributes(reader, state);
			RestoreChildObjects = XmlSerializationHelper.ReadBoolAttribute(reader, attrRestoreChildObjects, null, true);
			// Assigning through the property also clears any bound container, so TargetContainer
			// rebinds from this GUID when next read.
			ContainerGuid = XmlSerializationHelper.ReadGuidAttribute(reader, attrContainerGuid, null, true);
		}

		/// <summary>
		/// The base class gets the first chance at each element. A false result tells the caller
		/// that this element is not one of this action's.
		/// </summary>
		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			if (base.ReadXmlSubElement(reader, state))
			{
				return true;
			}
			if (reader.IsStartElement(tagNewName, 
				XmlSerializationHelper.AdaxesCoreNamespace))
			{
				NewName = reader.ReadString();
				return true;
			}
			if (reader.IsStartElement(tagDnBeforeDeletion, 
				XmlSerializationHelper.AdaxesCoreNamespace))
			{
				DnBeforeDeletion = reader.ReadString();
				return true;
			}
			return false;
		}

		#endregion

		#region ActionBase Members

		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		/// <summary>
		/// Returns the stored GUID when set, otherwise the GUID of the bound container read through
		/// its non-pipelined view, otherwise an empty GUID.
		/// </summary>
		[DirectorySerializableMember("adm-ContainerGuid")]
		public Guid ContainerGuid
		{
			get
			{
				if (containerGuid != Guid.Empty)
				{
					return containerGuid;
				}
				if (TargetContainer == null)
				{
					return Guid.Empty;
				}
				IAdmObject container = (IAdmObject)AdsiHelper.GetPipelined(TargetContainer, false);
				return container.ObjectInfo.ObjectGuid;
			}
			set
			{
				// This must come before the assignment below, because the TargetContainer setter
				// resets containerGuid; in the reverse order the new value would be wiped.
				TargetContainer = null;
				containerGuid = value;
			}
		}

		[DirectorySerializableMember("adm-DNBeforeDeletion")]
		public string DnBeforeDeletion
		{
			get { return dnBeforeDeletion; }
			set { dnBeforeDeletion = value; }
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// True for null, empty or whitespace-only names; for example, "  " counts as no new name.
		/// </summary>
		private bool IsNewNameNullOrEmpty
		{
			get { return (NewName == null || string.IsNullOrEmpty(NewName.Trim())); }
		}

		#endregion

		#region ActionBase.BuildOperationTypes

		protected override void BuildOperationTypes(Adsi.IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
			{
				throw new ArgumentNullException(nameof(operationTypes));
			}
			operationTypes.Add("restore deleted object");
		}

		#endregion

		#region ActionBase.ExecuteAction

		/// <summary>
		/// Returns the restored object and updates the passed target in place so that callers
		/// holding it see the new location.
		/// </summary>
		protected override object ExecuteAction(Adsi.IAdmTop targetObject)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException(nameof(targetObject));
			}
			//--------------------

			CheckTargetObject(targetObject, true);

			IAdmObject admTargetObject = (IAdmObject)targetObject;

			// Check if target object is actually deleted.
			if (!admTargetObject.ObjectInfo.IsDeleted)
			{
				string objectName = ObjectNameHelper
					.GetObjectNameForErrorMessage((Adsi.IADs)admTargetObject);
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						AdsiStrings.ErrorObjectNotDeletedTemplate, objectName),
					ComHresult.FromWin32(8245));
			}

			// A container chosen explicitly, by object or by GUID, takes precedence; it is viewed
			// in the same pipelined mode as the target object.
			Adsi.IAdmContainer targetContainer = (Adsi.IAdmContainer)
				AdsiHelper.GetPipelined(TargetContainer, admTargetObject.Pipelined);
			if (targetContainer == null)
			{
				// Container guid was not specified, 
				// hence try to restore into last known parent container.
				try
				{
					// lastKnownParent holds a DN, which is wrapped in an Adaxes: path with no
					// server before binding.
					string lastKnownParentDn = 
						(string) ((Adsi.IADs)admTargetObject).Get(
							"lastKnownParent");
					targetContainer = (Adsi.IAdmContainer)AdmObjectBinder.BindToObject(
						new AdsPath("Adaxes:", null, lastKnownParentDn),
						admTargetObject.ObjectInfo.ClientContext, admTargetObject.Pipelined);
				}
				catch (Exception exc)
				{
					// A failure either to read the attribute or to bind the parent surfaces as
					// this one error, with the cause kept as the inner exception.
					throw new InvalidOperationException(
						Strings.ErrorFailedGetLastKnownParentContainer, exc);
				}
			}

			// Determine DN before deletion just to store it for FormatDisplayData.
			// Any errors will be raised again when the action is executed.
			try
			{
				DnBeforeDeletion =
					DeletedObjectsHelper.BuildObjectDnBeforeItWasDeleted(
						admTargetObject);
			}
			catch (Exception)
			{
			}

			// Only containers that raise execution events are subscribed, and the handler forwards
			// each event as this action's own. The finally block unsubscribes even when
			// RestoreHere throws, so the container keeps no reference to this action.
			IExecutionEventNotifier notifier = targetContainer as IExecutionEventNotifier;
			if (notifier != null)
			{
				notifier.ExecutionEventOccur += TargetContainer_ExecutionEventOccur;
			}

			try
			{
				IAdmObject resultObject = (IAdmObject)targetContainer.RestoreHere(
					admTargetObject.ObjectInfo.Path.ToString(), NewName, RestoreChildObjects);

				// Update target object's path with the restored object's one.
				admTargetObject.ObjectInfo.Path = resultObject.ObjectInfo.Path;
				// Once the object is marked not deleted, running the action again on the same
				// object fails the deleted check above.
				admTargetObject.ObjectInfo.IsDeleted = false;

				// Clear some cached properties.
				ClearPropertiesAfterRestore(admTargetObject);
				return resultObject;
			}
			finally
			{
				if (notifier != null)
				{
					notifier.ExecutionEventOccur -= TargetContainer_ExecutionEventOccur;
				}
			}
		}

		#endregion

		#region ActionBase.FormatDisplayData

		/// <summary>
		/// Chooses among six templates. If a container was chosen explicitly, the text names the
		/// new location. Otherwise, in short name format with a known target, it names the parent
		/// of the pre-deletion DN; otherwise it names no location. Each case has a variant that
		/// includes the new name, and a note is appended when child objects are not restored.
		/// </summary>
		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			string actionName;
			string newSimpleNameForLog = string.Empty;
			if (!IsNewNameNullOrEmpty)
			{
				newSimpleNameForLog = context.Formatter.EnclosePropertyValue(GetNewNameRdnValue());
			}
			
			string targetObjectName = GetTargetObjectName(context);
			
			// Reads the fields rather than the TargetContainer property, so this check alone never
			// triggers a bind.
			if (targetContainer != null || containerGuid != Guid.Empty)
			{
				// This may be null when the container no longer exists; the null is passed on to
				// the display helper.
				IAdmObject containerObjToShow = GetTargetContainer();
				string containerName = context.DisplayDataHelper.GetObjectDisplayName(
					containerObjToShow, ObjectDisplayNameOptions.EncloseAsPropertyValue);
				
				if (context.RelatedObjectShouldBeAdded)
				{
					context.ResultBuilder.AddRelatedObject(
						containerObjToShow, RelatedObjectType.Parent);
				}
				if (!IsNewNameNullOrEmpty)
				{
					actionName = string.Format(CultureInfo.CurrentCulture,
						ActionNameTemplates.RestoreDeletedObjectNewNameToNewLocationTemplate,
						targetObjectName, newSimpleNameForLog, containerName);
				}
				else
				{
					actionName = string.Format(CultureInfo.CurrentCulture,
						ActionNameTemplates.RestoreDeletedObjectToNewLocationTemplate,
						targetObjectName, containerName);
				}
			}
			else if (context.ObjectNamesInShortFormat && context.TargetObject != null)
			{
				// Not null here because TargetObject is non-null; if no pre-deletion DN can be
				// built, this is the object's current path.
				AdsPath lastKnownAdsPath = GetLastKnownDeletedObjectPath(context.TargetObject);
				// For example, a pre-deletion DN of CN=Jo,OU=Sales,DC=x gives the parent
				// OU=Sales,DC=x, shown on the same server.
				DN lastKnownParentDN = new DN(lastKnownAdsPath.DN).Parent;
				AdsPath lastKnownParentAdsPath = new AdsPath(
					lastKnownAdsPath.Server, lastKnownParentDN.ToString());

				string containerName = context.DisplayDataHelper.GetObjectDisplayName(
					lastKnownParentAdsPath, ObjectDisplayNameOptions.EncloseAsPropertyValue);
				
				if (context.RelatedObjectShouldBeAdded)
				{
					context.ResultBuilder.AddRelatedObject(
						lastKnownParentAdsPath, RelatedObjectType.Parent);
				}
				if (!IsNewNameNullOrEmpty)
				{
					actionName = string.Format(CultureInfo.CurrentCulture,
						ActionNameTemplates.RestoreDeletedObjectNewNameToLocationTemplate,
						targetObjectName, newSimpleNameForLog, containerName);
				}
				else
				{
					actionName = string.Format(CultureInfo.CurrentCulture,
						ActionNameTemplates.RestoreDeletedObjectToLocationTemplate,
						targetObjectName, containerName);
				}
			}
			else
			{
				if (!IsNewNameNullOrEmpty)
				{
					actionName = string.Format(CultureInfo.CurrentCulture,
						ActionNameTemplates.RestoreDeletedObjectNewNameTemplate,
						targetObjectName, newSimpleNameForLog);
				}
				else
				{
					actionName = string.Format(CultureInfo.CurrentCulture,
						ActionNameTemplates.RestoreDeletedObjectPresentCapitalized,
						targetObjectName);
				}
			}

			if (!RestoreChildObjects)
			{
				// Produces "{action} ({note})", with the note taken from the resources.
				actionName = string.Format(
					CultureInfo.CurrentCulture, "{0} ({1})",
					actionName, ActionNameTemplates.RestoreWithoutChildObjects);
			}

			context.ResultBuilder.SetPrimaryItem(actionName);
		}

		/// <summary>
		/// Strips DN escaping backslashes, then parses the result as an RDN to keep only its value;
		/// for example, NewName "CN=Jo Smith" would yield "Jo Smith".
		/// </summary>
		private string GetNewNameRdnValue()
		{
			if (IsNewNameNullOrEmpty)
			{
				return Strings.NotAvailable;
			}

			// newName may be a DN or a single RDN.
			string cn = AdsPath.RemoveBackslashesInDN(NewName);
			try
			{
				Rdn rdn = new Rdn(cn);
				return rdn.Value;
			}
			catch (InvalidDNException)
			{
				// RDN value might have several "=", hence InvalidDNException in Rdn ctor.
				// Just return this.NewName in such case.
				return cn;
			}
		}

		/// <summary>
		/// With ObjTypeFormat the context supplies the name. Otherwise the class display name, or a
		/// placeholder when the type is unknown, is combined with the name taken from the
		/// pre-deletion path. When there is no such path, the live object's name is used instead,
		/// formatted for XML or enclosed in symbols.
		/// </summary>
		private string GetTargetObjectName(BuildDisplayDataContext context)
		{
			if (context.ObjTypeFormat)
			{
				return context.GetTargetObjectDisplayName();
			}

			string objectTypeDisplayName = context.TargetObjectType;
			objectTypeDisplayName = !string.IsNullOrEmpty(objectTypeDisplayName) ?
				ObjectClassNameHelper.GetObjectClassDisplayName(
					objectTypeDisplayName, 
					ServiceDirectorySchemaProvider.Schema, 
					true)
				: Strings.GetObjectNameObjectTypeIfNoClass;

			AdsPath lastKnownPath = GetLastKnownDeletedObjectPath(context.TargetObject);
			// NOTE: Explicitly set to 'None' to let the objects name be built from
			//       the StringDN format.
			string lastKnownObjectName;
			if (lastKnownPath != null)
			{
				lastKnownObjectName = context.DisplayDataHelper.GetObjectDisplayName(
					lastKnownPath, ObjectDisplayNameOptions.None);
				return 
					string.Format(CultureInfo.CurrentCulture, 
					ActionNameTemplates.DeletedObjectNameTemplate, objectTypeDisplayName,
					lastKnownObjectName);
			}

			ObjectNameFormattingOptions targetObjectNameOptions =
				ObjectNameFormattingOptions.None;

			// An empty string is needed for empty attribute elements.
			if ((context.Options & BuildDisplayDataOptions.Xml) != 0)
			{
				targetObjectNameOptions |= ObjectNameFormattingOptions.FormattedMessageXml;
			}
			else
			{
				// Object type is already prepended.
				targetObjectNameOptions |= ObjectNameFormattingOptions.SurroundWithEnclosingSymbols;
			}

			return
				string.Format(CultureInfo.CurrentCulture,
					ActionNameTemplates.DeletedObjectTypeTemplate,
					ObjectNameHelper.GetObjectName(
						(Adsi.IADs)context.TargetObject, targetObjectNameOptions));
		}

		/// <summary>
		/// Reading TargetContainer may bind from containerGuid, which is where the COM error below
		/// can arise.
		/// </summary>
		private IAdmObject GetTargetContainer()
		{
			// The container may not exist on the server, in which case binding
			// to it fails with "There is no such object on the server." (0x80072030)
			// and no container is returned.
			try
			{
				return (IAdmObject) TargetContainer;
			}
			catch (COMException exc)
			{
				if (exc.ErrorCode == ComHresult.FromWin32(8240))
				{
					return null;
				}
				throw;
			}
		}

		#endregion

		#region Private Static Methods

		/// <summary>
		/// Does nothing for null. Only entries already present in each view's property cache are
		/// reset.
		/// </summary>
		private static void ClearPropertiesAfterRestore(IAdmObject admTargetObject)
		{
			if (admTargetObject == null)
			{
				return;
			}
			// Moving target objects is done as cut-n-paste,
			// so clear all parent name attributes.
			string[] parentAttributes =
				[
					"adm-ParentName",
					"adm-ParentDisplayName",
					"adm-ParentDN"
				];

			// It is necessary to update all cached propertyies
			// as the new parent is a different container
			// while in RestoreHere() we use current container as a template object.
			// Clear cache for both pipelined and non-pipelined modes.
			foreach (IAdmObject currentEntry in new IAdmObject[]
				{ 
					admTargetObject.AsNonPipelined(), admTargetObject.AsPipelined() 
				})
			{
				// NOTE: Setting an empty Guid or StringDN (DirectoryString) with 
				//			AdmPropertyList.ResetPropertyValue() would result in an exception:
				//			"ADSI error: 12297. Source: Daldalio - Adaxes. Underlying message: 
				//			StringDN syntax: A disallowed null value was found in 
				//			the parameter adm-ParentDN".
				if (currentEntry is IADsPropertyList propertyList)
				{
					foreach (string attribute in parentAttributes)
					{
						if (AdmPropertyList.IsEntryInCache(propertyList, attribute))
						{
							propertyList.ResetPropertyItem(attribute);
						}
					}
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		///		Builds AdsPath corresponding to the deleted object
		///		from its DN before deletion.
		/// </summary>
		private AdsPath GetLastKnownDeletedObjectPath(Adsi.IAdmTop deletedObject)
		{
			// Prefers the stored DnBeforeDeletion and otherwise computes it from the object. If
			// that fails or yields nothing, it falls back to the object's current path. It returns
			// null only when there is no stored DN and no object.
			string deletedObjectDN = DnBeforeDeletion;
			if (string.IsNullOrEmpty(deletedObjectDN))
			{
				if (deletedObject == null)
				{
					return null;
				}
				IAdmObject deletedAdmObject = (IAdmObject)deletedObject;
				try
				{
					deletedObjectDN =
						DeletedObjectsHelper.BuildObjectDnBeforeItWasDeleted(
							deletedAdmObject);
				}
				catch (Exception)
				{
				}
				if (string.IsNullOrEmpty(deletedObjectDN))
				{
					return deletedAdmObject.ObjectInfo.Path;
				}
			}
			return new AdsPath("Adaxes:", null, deletedObjectDN);
		}

		private void TargetContainer_ExecutionEventOccur(object sender, ExecutionEventOccurEventArgs e)
		{
			// Just relay this event.
			OnExecutionEventOccur(e);
		}

		#endregion

		#region Private Fields

		private const string currentVersion = "1.0";
		private const string attrRestoreChildObjects = "restoreChildObjects";
		private const string attrContainerGuid = "containerGuid";
		private const string tagNewName = "newName";
		private const string tagDnBeforeDeletion = "dnBeforeDeletion";
		private const string xsdType = "RestoreDeletedObjectAction";

		private static readonly XmlQualifiedName xsdTypeQualifiedName =
			new XmlQualifiedName(xsdType,
				XmlSerializationHelper.AdaxesCoreNamespace);

		/// <summary>
		/// An empty GUID together with a null targetContainer means no destination was chosen, so
		/// the restore goes to the last known parent.
		/// </summary>
		private Guid containerGuid = Guid.Empty;
		private Adsi.IADsContainer targetContainer;
		private string newName;
		/// <summary>
		/// False in a new instance; while it stays false, the display text carries the
		/// without-child-objects note.
		/// </summary>
		private bool restoreChildObjects;
		/// <summary>
		/// Filled by ExecuteAction or from XML, and preferred by the display code over rebuilding
		/// the DN from the object.
		/// </summary>
		private string dnBeforeDeletion;

		#endregion
	}
}
