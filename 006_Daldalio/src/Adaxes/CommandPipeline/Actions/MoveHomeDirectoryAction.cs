/*
 * Moves a user's home directory to a new path, optionally renaming its share, and then applies any
 * other property changes the action carries. The destination path is stored in the inherited
 * property list under "homeDirectory", while the share name lives in a private field that is
 * persisted both as an XML element and as the directory attribute "adm-ShareName". Before
 * execution, value references in the share name are resolved ahead of the base resolution of the
 * property list. ExecuteAction requires a user target and a specified destination, performs the
 * move, removes "homeDirectory" from the property copy and passes any remaining properties to the
 * base property-setting logic. The display text is picked from whether a destination and a share
 * name are present and how the context asks for the target to be named.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Represents an action that moves and renames a shared user home directory.
	/// </summary>
	[ComVisible(true),
	 DirectorySerializable,
	 XmlSchemaProvider("GetSchema")]
	public class MoveHomeDirectoryAction : SetPropertiesAction, IAdmMoveHomeDirectoryAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveHomeDirectoryAction"/> class.
		/// </summary>
		public MoveHomeDirectoryAction()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveHomeDirectoryAction"/> class.
		/// </summary>
		public MoveHomeDirectoryAction( ClientContext clientContext, bool pipelined )
			: base( clientContext, pipelined )
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns or sets new path to home folder.
		/// </summary>
		public string DestinationFolder
		{
			get
			{
				// If "homeDirectory" was never added, this read can surface a COMException;
				// DestinationFolderName turns the E_ADS_PROPERTY_NOT_FOUND case into an empty
				// string for display.
				return GetValueFromPropertyList<string>( "homeDirectory" );
			}
			set
			{
				// The path is checked before it reaches the property list, so it is validated at
				// assignment time rather than at execution.
				HomeDirectoryArgumentValidator.CheckDestinationFolderPathArg( value, "value", true );
				// Keeping the destination as an ordinary "homeDirectory" entry lets the base class
				// resolve value references in it; ExecuteAction strips it again so the base does
				// not write it as a plain attribute after the move.
				AddValueToPropertyList( "homeDirectory", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
					value );
			}
		}

		/// <summary>
		/// Gets or sets new share name.
		/// </summary>
		public string ShareName
		{
			get
			{
				return shareName;
			}
			set
			{
				// Null or empty means no share rename and is stored without validation; WriteXml
				// then omits the element and the display text uses the move-only templates.
				if ( !string.IsNullOrEmpty( value ) )
				{
					HomeDirectoryArgumentValidator.CheckShareNameArg( value, "value", true );
				}

				shareName = value;
			}
		}

		#endregion

		#region IPipedAction Members

		/// <summary>
		/// Returns a value indicating whether the action performs the operation of the specified
		/// type on the specified object.
		/// </summary>
		public override bool IsOperationOfType( IAdmTop targetObjectArg, string typeArg )
		{
			// Matches this action's own type case-insensitively, so "Move Home Directory" is
			// accepted; any other type is left to the property-setting checks of the base class.
			if ( string.Compare( operationType, typeArg,
				StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				return true;
			}

			return base.IsOperationOfType( targetObjectArg, typeArg );
		}

		#endregion

		#region IXmlSerializable Members

		/// <summary>
		/// Serializes the object to XML.
		/// </summary>
		public override void WriteXml( XmlWriter writer )
		{
			if ( writer == null )
			{
				throw new ArgumentNullException( "writer" );
			}

			base.WriteXml( writer );

			// Null and empty share names both produce no element, and ReadXmlPrepare resets the
			// field to null, so either one reads back as null.
			if ( !string.IsNullOrEmpty( ShareName ) )
			{
				writer.WriteElementString( tagShareName, XmlSerializationHelper.AdaxesNamespace, ShareName );
			}
		}

		/// <summary>
		/// Returns an XML Schema definition for the serialized data.
		/// </summary>
		public static XmlQualifiedName GetSchema( XmlSchemaSet schemas )
		{
			if ( schemas == null )
			{
				throw new ArgumentNullException( "schemas" );
			}

			// Add common Adaxes types into the specified schemas collection.
			schemas.Add( XmlSerializationHelper.AdaxesCoreSchema );

			return xsdTypeQualifiedName;
		}

		#endregion

		#region ParsableGroup members

		/// <inheritdoc />
		protected override void ReadXmlPrepare( out object state )
		{
			base.ReadXmlPrepare( out state );
			// Clearing the share name before parsing ensures that XML without a shareName element
			// does not keep a value from earlier use of the same instance.
			ShareNameAttr = null;
		}

		/// <inheritdoc />
		protected override bool ReadXmlSubElement( XmlReader reader, object? state )
		{
			if ( base.ReadXmlSubElement( reader, state ) )
			{
				return true;
			}

			if ( reader.IsStartElement( tagShareName, XmlSerializationHelper.AdaxesNamespace ) )
			{
				// An empty shareName element leaves the field null but still counts as handled.
				if ( !reader.IsEmptyElement )
				{
					ShareNameAttr = reader.ReadString();
				}

				return true;
			}

			// Returning false tells the caller that neither this class nor its base recognised the
			// element.
			return false;
		}

		#endregion

		#region AdmAction members

		/// <inheritdoc />
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		/// <inheritdoc />
		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		/// <summary>
		/// Gets the destination folder, or an empty string if it is not specified.
		/// </summary>
		private string DestinationFolderName
		{
			get
			{
				// Used only for display text, where a missing destination must produce an empty
				// string rather than an exception; any other COM error is rethrown unchanged.
				try
				{
					return DestinationFolder;
				}
				catch ( COMException ex )
				{
					if ( ex.ErrorCode == Daldalio.Adaxes.Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND )
					{
						return string.Empty;
					}

					throw;
				}
			}
		}

		#endregion

		#region DirectorySerializable members properties

		/// <summary>
		/// Gets or sets admin share name.
		/// </summary>
		[DirectorySerializableMember( "adm-ShareName" )]
		internal string ShareNameAttr
		{
			get
			{
				return shareName;
			}
			set
			{
				shareName = value;
			}
		}

		#endregion

		#region -- Overrides --

		/// <inheritdoc />
		protected override void BuildOperationTypes( IAdmTop targetObject, IList<string> operationTypes )
		{
			if ( operationTypes == null )
			{
				throw new ArgumentNullException( "operationTypes" );
			}

			base.BuildOperationTypes( targetObject, operationTypes );
			// Appended after the base types, so the list holds the property-setting operations
			// followed by "move home directory".
			operationTypes.Add( operationType );
		}

		/// <inheritdoc />
		protected override object? ExecuteAction( IAdmTop targetObject,
			AdmPropertyList propertyListCopy )
		{
			if ( targetObject == null )
			{
				throw new ArgumentNullException( "targetObject" );
			}

			CheckTargetObject( targetObject, true );

			if ( propertyListCopy == null )
			{
				throw new ArgumentNullException( "propertyListCopy" );
			}

			// Only user objects can have their home directory moved; any other target type fails
			// with a cast error naming IAdmUser.
			IAdmUser sourceUser = targetObject as IAdmUser;

			if ( sourceUser == null )
			{
				throw new InvalidCastException( string.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
					typeof( IAdmUser ) ) );
			}

			// When the destination is missing, an error is reported and null is returned before
			// the move, so none of the other queued properties are applied either.
			if ( !CheckAllRequiredPropertiesSpecified() )
			{
				return null;
			}

			// ShareName may be null or empty here, which leaves the share name unchanged apart
			// from the move.
			sourceUser.MoveHomeDirectory( DestinationFolder, ShareName );

			// Removing the entry prevents the base step from setting "homeDirectory" a second time
			// as a plain attribute after the move has already happened.
			if ( AdmPropertyList.IsEntryInCache( propertyListCopy, "homeDirectory" ) )
			{
				propertyListCopy.ResetPropertyItem( "homeDirectory" );
			}

			// For example, an action that carries only "homeDirectory" has zero properties left at
			// this point and skips the base call entirely.
			if ( propertyListCopy.PropertyCount > 0 )
			{
				base.ExecuteAction( targetObject, propertyListCopy );
			}

			return null;
		}

		/// <inheritdoc />
		protected override void ResolveContainedInPropertyListValueReferences( IAdmTop targetObject,
			IPropertyValueRetriever customRetriever, List<string> warnings )
		{
			if ( targetObject == null )
			{
				throw new ArgumentNullException( "targetObject" );
			}

			if ( warnings == null )
			{
				throw new ArgumentNullException( "warnings" );
			}

			// The helper is given share-name-specific messages for a single bad reference, several
			// bad references and a share name that becomes empty after resolution.
			var valReferencesHelper = new ValueReferencesHelper(
				Strings.ErrorInvalidReferenceInShareNameTemplate,
				Strings.ErrorInvalidReferencesInShareNameTemplate,
				Strings.ErrorEmptyShareNameAfterResolvingReferencesTemplate );

			// Assigning through the ShareName setter means that a non-empty resolved value is
			// validated as a share name again.
			ShareName = valReferencesHelper.ResolveValueReference( ShareName,
				targetObject, customRetriever );

			if ( valReferencesHelper.Warnings is not null && valReferencesHelper.Warnings.Length != 0 )
			{
				warnings.AddRange( valReferencesHelper.Warnings );
			}

			// The share name is resolved before the property list, which includes the destination
			// path stored under "homeDirectory".
			base.ResolveContainedInPropertyListValueReferences( targetObject, customRetriever,
				warnings );
		}

		/// <inheritdoc />
		protected override void BuildOperationDisplayData( BuildDisplayDataContext context )
		{
			ExceptionHelper.ThrowIfNull( context, nameof( context ) );

			// The short "the user" wording is used only when type-based formatting is requested
			// and the target really is a user; a non-user target in type format still receives its
			// display name.
			bool objTypeFormat = context.ObjTypeFormat
				&& context.IsTargetObjectOfType( "user" );
			string displayName;

			// The branches cover four cases: destination with share, destination only, share only
			// and neither; within each, the wording varies by format, own account or a named
			// target.
			if ( !string.IsNullOrEmpty( DestinationFolderName ) )
			{
				if ( !string.IsNullOrEmpty( ShareName ) )
				{
					if ( objTypeFormat )
					{
						displayName = string.Format( CultureInfo.CurrentCulture,
							ActionNameTemplates.ManageHomeDirectoryActionMoveAndRenameShareToTheUserCapitalized,
							context.Formatter.EnclosePropertyValue( DestinationFolderName ),
							context.Formatter.EnclosePropertyValue( ShareName ) );
					}
					else if ( context.ObjTypeFormat )
					{
						// Type format was requested but the target is not a user, so the template
						// also includes the target's display name.
						displayName = string.Format( CultureInfo.CurrentCulture,
							ActionNameTemplates.ManageHomeDirectoryActionMoveAndRenameSharePresentSpecificCapitalized,
							context.GetTargetObjectDisplayName(),
							context.Formatter.EnclosePropertyValue( DestinationFolderName ),
							context.Formatter.EnclosePropertyValue( ShareName ) );
					}
					else if ( context.IsTargetObjectOwnAccount )
					{
						displayName = string.Format( CultureInfo.CurrentCulture,
							ActionNameTemplates.ManageHomeDirectoryActionMoveAndRenameShareOwnAccountCapitalized,
							context.Formatter.EnclosePropertyValue( DestinationFolderName ),
							context.Formatter.EnclosePropertyValue( ShareName ) );
					}
					else
					{
						displayName = string.Format( CultureInfo.CurrentCulture,
							ActionNameTemplates.ManageHomeDirectoryActionMoveAndRenameShareTargetObjectDefinedCapitalized,
							context.GetTargetObjectDisplayName(),
							context.Formatter.EnclosePropertyValue( DestinationFolderName ),
							context.Formatter.EnclosePropertyValue( ShareName ) );
					}
				}
				else
				{
					if ( objTypeFormat )
					{
						displayName = string.Format( CultureInfo.CurrentCulture,
							ActionNameTemplates.ManageHomeDirectoryActionMoveToTheUserCapitalized,
							context.Formatter.EnclosePropertyValue( DestinationFolderName ) );
					}
					else if ( context.ObjTypeFormat )
					{
						displayName = string.Format( CultureInfo.CurrentCulture,
							ActionNameTemplates.ManageHomeDirectoryActionMovePresentSpecificCapitalized,
							context.GetTargetObjectDisplayName(),
							context.Formatter.EnclosePropertyValue( DestinationFolderName ) );
					}
					else if ( context.IsTargetObjectOwnAccount )
					{
						displayName = string.Format( CultureInfo.CurrentCulture,
							ActionNameTemplates.ManageHomeDirectoryActionMoveOwnCapitalized,
							context.Formatter.EnclosePropertyValue( DestinationFolderName ) );
					}
					else
					{
						displayName = string.Format( CultureInfo.CurrentCulture,
							ActionNameTemplates.ManageHomeDirectoryActionMoveTargetObjectDefinedCapitalized,
							context.GetTargetObjectDisplayName(),
							context.Formatter.EnclosePropertyValue( DestinationFolderName ) );
					}
				}
			}
			else if ( objTypeFormat )
			{
				// Without a destination, the templates contain no path; when a share name is
				// present, a rename wording is chosen instead of a plain move.
				displayName = string.IsNullOrEmpty( ShareName )
					? ActionNameTemplates.ManageHomeDirectoryActionMoveTheUserCapitalized
					: ActionNameTemplates.ManageHomeDirectoryActionMoveAndRenameShareTheUserCapitalized;
			}
			else if ( string.IsNullOrEmpty( ShareName ) )
			{
				if ( context.IsTargetObjectOwnAccount )
				{
					displayName = ActionNameTemplates.ManageOwnHomeDirectoryActionMoveCapitalized;
				}
				else
				{
					displayName = string.Format( CultureInfo.CurrentCulture,
						ActionNameTemplates.ManageHomeDirectoryActionMovePresentGeneralCapitalized,
						context.GetTargetObjectDisplayName() );
				}
			}
			else if ( context.IsTargetObjectOwnAccount )
			{
				displayName = ActionNameTemplates.ManageOwnMoveHomeDirectoryActionRenameCapitalized;
			}
			else
			{
				displayName = string.Format( CultureInfo.CurrentCulture,
					ActionNameTemplates.ManageMoveHomeDirectoryActionRenameTargetObjectDefinedCapitalized,
					context.GetTargetObjectDisplayName() );
			}

			context.ResultBuilder.SetPrimaryItem( displayName );
		}

		/// <inheritdoc />
		protected override bool CanOperationNameContainAdditionalData( IAdmObject targetObject )
		{
			// The operation name built above is the complete text, and no extra data is appended
			// to it.
			return false;
		}

		#endregion

		#region Implementation

		private bool CheckAllRequiredPropertiesSpecified()
		{
			// Only the destination is mandatory; the share name may be absent.
			var requiredPropsClientNames = new string[] { "homeDirectory" };
			// A result of -1 means every listed property is set; otherwise it is the index of the
			// first missing one, here always 0.
			int propNameIndex = IndexOfFirstUnspecifiedProperty( requiredPropsClientNames );

			if ( propNameIndex == -1 )
			{
				return true;
			}

			string propName = FormattedMessageUtils.EnclosePropertyName(
				requiredPropsClientNames[propNameIndex], false );
			string errMsg = string.Format( CultureInfo.CurrentCulture,
				Strings.ErrorCantMoveHomeDirectoryAttributeNotSpecifiedTemplate, propName );
			// The error entry carries the same E_ADS_PROPERTY_NOT_FOUND code used for an absent
			// property and names this action as its source.
			AdmExecutionLogEntry log = new AdmExecutionLogEntry(
				Daldalio.Adaxes.Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND, MessageType.Error, errMsg, name );

			// The failure is reported through the execution event and also written to the system
			// log with the enclosed property name.
			OnExecutionEventOccur( new ExecutionEventOccurEventArgs( log ) );
			Logger.Log( 1109, propName );

			return false;
		}

		#endregion

		#region Private members

		/// <summary>
		/// Backing field for both ShareName and ShareNameAttr; only the ShareName setter validates,
		/// so values loaded through ShareNameAttr during deserialization are stored as they are.
		/// </summary>
		private string shareName;

		/// <summary>
		/// Serves both as the XSD type name and as the source name on execution log entries.
		/// </summary>
		private const string name = "MoveHomeDirectoryAction";
		private const string operationType = "move home directory";
		private const string currentVersion = "1.0";
		private const string tagShareName = "shareName";

		/// <summary>
		/// The schema type name that GetSchema and XsdTypeQualifiedName both return, qualified with
		/// the Adaxes namespace.
		/// </summary>
		private static readonly XmlQualifiedName xsdTypeQualifiedName
			= new XmlQualifiedName( name, XmlSerializationHelper.AdaxesNamespace );

		#endregion

	}
}
