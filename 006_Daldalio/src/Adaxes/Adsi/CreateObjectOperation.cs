/*
 * Creates a directory object as a pipelined operation from the values set on its parent object.
 * Before the command is built, CreateCommand makes sure a DN path has a leaf value, taking it from
 * the property list or, failing that, from property patterns. CreateAction then copies the set
 * entries, adds RDN parts from the DN, and renames the path when a single name value differs from
 * the leaf. After execution, ProcessResult purges the parent's property list.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PropertyPatterns;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	internal class CreateObjectOperation : PipelinedObjectOperation
	{
		/// <summary>
		/// Must be null; CreateAction throws a DirectoryComException for any other value.
		/// </summary>
		private readonly object propertyNamesObj;
		/// <summary>
		/// Set by CreateAction and cleared by EnsureObjectNameIsNotEmpty after its trial command;
		/// while it is null, the operation name falls back to the generic template.
		/// </summary>
		private AdmPropertyList propertyList;

		public CreateObjectOperation(AdmObjectPipelined parentObject,
			object propertyNamesObj)
			: base(parentObject)
		{
			this.propertyNamesObj = propertyNamesObj;
		}

		protected override string BuildOperationNameWithoutCommand()
		{
			//В этом случае npo может не содержать (не использовать) команду, поэтому
			//выводим сообщение, полученное из property list, как и при выполнении команды.
			if (propertyList != null)
			{
				ICommand command = new CreateObjectAction(propertyList,
					ParentObject.ObjectInfo.ClientContext, false)
					.ToCommand(ParentObject.NonPipelinedObject,
						CommandSender.Client, ParentObject.ObjectInfo.ClientContext);
				return this.BuildOperationName(command);
			}
			return string.Format(CultureInfo.CurrentCulture,
				ActionNameTemplates.CreateObjectPresentGeneralCapitalized,
					this.ObjectNameForOperationName);
		}

		/// <summary>
		/// The name check runs first so that CreateAction sees a leaf with a value, because RDN
		/// parts with an empty value are not added to the property list.
		/// </summary>
		protected override ICommand CreateCommand(bool resolveValueRefs)
		{
			EnsureObjectNameIsNotEmpty();
			ICommand command = CreateCommandCore();
			return command;
		}

		protected override void ProcessResult(ICommand command)
		{
			// Clears the values set on the parent once the creation command has run.
			ParentObject.PropertyList.PurgePropertyList();
		}

		internal CreateObjectAction CreateAction()
		{
			if (propertyNamesObj != null)
			{
				string message = AdsiStrings.ErrorParameterMustBeNullObjCreated;
				throw new DirectoryComException(message, unchecked((int)0x80005008));
			}

			propertyList = new AdmPropertyList();

			ServiceSchemaPropertySyntaxDetector detector =
				new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);

			// Entries with ADS_PROPERTY_NONE are skipped; the rest are converted to the types the
			// schema gives them and copied along with any mask.
			for (int i = 0; i < ParentObject.PropertyList.PropertyCount; ++i)
			{

				AdsPropertyEntry entry = ParentObject.PropertyList.GetEntryWithoutCloning(i);
				if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
				{
					continue;
				}
				entry = AdsiHelper.ConvertEntryValuesToCorrectType(entry, detector);
				propertyList.PutPropertyItem(entry);
				if (ParentObject.PropertyList.ContainsMask(entry.Name))
				{
					propertyList.PutPropertyItemMask(entry.Name,
						ParentObject.PropertyList.GetPropertyItemMask(entry.Name)
						);
				}
			}

			// Each RDN part of a DN path becomes an update entry unless it is already set or its
			// value is empty, e.g. a leaf CN=Ann with no cn entry adds cn = Ann.
			if (ParentObject.ObjectInfo.Path.PathType == AdsPathType.DN)
			{
				foreach (RdnPart rdnPart in ParentObject.ObjectInfo.DN.Leaf.Parts)
				{
					if (!propertyList.ContainsEntry(rdnPart.Type)
						&& !string.IsNullOrEmpty(rdnPart.Value)
					)
					{
						AdsPropertyEntry entry = new AdsPropertyEntry(rdnPart.Type,
							AdsType.GetAdsType(rdnPart.Value).Type,
							ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
							new object[] { rdnPart.Value });
						propertyList.PutPropertyItem(entry);
					}
				}
			}

			// When there is nothing to set, null is returned instead of an action.
			if (propertyList.PropertyCount == 0)
			{
				return null;
			}

			ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();
			CreateObjectAction createObjectAction =
				new CreateObjectAction(propertyList,
					ParentObject.ObjectInfo.ClientContext, false);

			// A single update or append value of name that differs from the leaf renames the path.
			// For example, a leaf CN=Temp under OU=Staff with name Ann becomes CN=Ann,OU=Staff on
			// the same server, and any cn entry is reset.
			if (propertyList.ContainsEntry("name"))
			{
				AdsPropertyEntry entry = propertyList.GetEntryWithoutCloning("name");
				if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
					|| entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND
				)
				{
					string[] rawValues = entry.ExtractRawValues<string>(false);
					if (rawValues.Length == 1)
					{
						Rdn leaf = ParentObject.ObjectInfo.DN.Leaf;
						if (leaf.Value != rawValues[0])
						{
							DN parentDN = ParentObject.ObjectInfo.DN.Parent;
							parentDN.AddLeaf(new Rdn(leaf.Type, rawValues[0]));
							AdsPath path =
								new AdsPath(ParentObject.ObjectInfo.Path.Server,
									parentDN.ToString());
							ParentObject.NonPipelinedObject.ObjectInfo.Path = path;
							if (propertyList.ContainsEntry("cn"))
							{
								propertyList.ResetPropertyItem("cn");
							}
						}
					}
				}
			}

			return createObjectAction;
		}

		/// <summary>
		/// Fills in an empty leaf value of a DN path, first from the property entry named by the
		/// RDN type, then from the values that property patterns generate. A path that is not a DN,
		/// or that already has a leaf value, is left as is. If neither source gives a string, the
		/// leaf stays empty.
		/// </summary>
		private void EnsureObjectNameIsNotEmpty()
		{
			if (ParentObject.ObjectInfo.Path.PathType != AdsPathType.DN)
			{
				return;
			}

			Rdn newEntryRdn = ParentObject.ObjectInfo.DN.Leaf;
			if (!string.IsNullOrEmpty(newEntryRdn.Value))
			{
				// The name has bee specified without path in PutObject
				return;
			}

			string objectName = GetObjectNameFromPropertyList
				(newEntryRdn.Type, ParentObject.PropertyList);
			if (!string.IsNullOrEmpty(objectName))
			{
				SetParentObjectName(objectName);
				return;
			}

			// Not direct assignments to the name (such as DISPLAY <value>,
			// GIVEN-NAME <value>, etc.) and not template assignments.
			// Try to generate name
			// via the patterns and templates

			ICommand command = CreateCommandCore();
			// Drops the list from this trial build; the command that CreateCommand builds next
			// sets it again.
			propertyList = null;

			PropertyPatternApplier applier = new PropertyPatternApplier(command);
			applier.Apply(ApplyPropertyPatternOptions.GenerateDefaultValues);

			// The patterns are applied to the command, so the name is read from the action's
			// property list rather than from the parent's.
			IAdmSetPropertiesAction createAction = (IAdmSetPropertiesAction)command.Action;
			objectName = GetObjectNameFromPropertyList
				(newEntryRdn.Type, createAction.PropertyList);

			// Template assignments (cn <template>) might not be to the actual
			// property being set as rdn value (such as name <value>)
			if (!string.IsNullOrEmpty(objectName))
			{
				SetParentObjectName(objectName);
			}
		}

		/// <summary>
		/// Replaces the leaf value of the path and keeps its RDN type, parent DN and server.
		/// </summary>
		private void SetParentObjectName(string newName)
		{
			DN dn = ParentObject.ObjectInfo.DN;
			DN newEntryParentDN = dn.Parent;
			newEntryParentDN.AddLeaf(new Rdn(dn.Leaf.Type, newName));
			ParentObject.ObjectInfo.Path =
				new AdsPath(
					ParentObject.ObjectInfo.Path.Server,
					newEntryParentDN.ToString());
		}

		/// <summary>
		/// Returns the first value of the named entry when it is a string, and null when the entry
		/// is not cached, has no values, or its first value is of another type.
		/// </summary>
		private static string GetObjectNameFromPropertyList(string rdnType,
			IAdmPropertyList propertyList)
		{
			if (!AdmPropertyList.IsEntryInCache(propertyList, rdnType))
			{
				return null;
			}
			object[] rawValues = AdsPropertyEntry.ExtractRawValues<object>(
				(IADsPropertyEntry)((IADsPropertyList)propertyList).Item(rdnType), false);
			if (rawValues.Length == 0)
			{
				return null;
			}
			return rawValues[0] as string;
		}

		private ICommand CreateCommandCore()
		{
			return CreateAction().ToCommand(
				ParentObject.NonPipelinedObject,
				CommandSender.Client, ParentObject.ObjectInfo.ClientContext
				);
		}
	}
}
