/*
 * Defines the directory object for a custom command and the argument set used when running one.
 * AdmCustomCommand extends the business rule base. On create and modify it ties the object id to
 * the bytes in adm-CustomCommandID. On delete and restore it marks or unmarks the command's
 * permissions, and after each change it resets the shared CustomCommandsCache so lookups see the
 * new state. AdmCustomCommandArguments stores parameter values under prefix-stripped names,
 * compared case-insensitively, and knows its command only by ID. It looks that command up on first
 * need to read the parameter definitions, which are used for formatting, display names and
 * resolving value references. It also round-trips itself to XML, writing each non-null value as a
 * Base64-serialized object.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.CustomCommands.Parameters;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.CustomCommands
{
	#region AdmCustomCommand

	[DirectoryObjectType( "adm-CustomCommand" )]
	public class AdmCustomCommand: AdmBusinessRule, IAdmCustomCommand
	{
		/// <summary>
		/// Shared by every instance and returned by ObjectTypeInfo; it pairs the pipelined wrapper
		/// type created by CreatePipelinedObject with the COM interface.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo( typeof( AdmCustomCommandPipelined ), typeof( IAdmCustomCommand ) );

		#region ctor

		public AdmCustomCommand()
		{
		}
		
		public AdmCustomCommand( AdmObjectInfo objectInfo, AdmSearchResult entry )
			: base( objectInfo, entry )
		{

		}

		#endregion

		#region Overrides

		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}

		/// <summary>
		/// The ID is captured before the base deletion so it is still available for the permission
		/// step afterwards. A failure to read or parse it is logged and leaves it as Guid.Empty,
		/// which skips the permission step but still lets the entry be deleted.
		/// </summary>
		protected override void DeleteEntry( bool deleteSubtree )
		{
			Guid commandID = Guid.Empty;
			try
			{
				commandID = new Guid( CommandID );
			}
			catch ( Exception ex )
			{
				Logger.Log( 1510, new LogMessageOptions { Exception = ex } );
			}

			// Not wrapped in a try block, so if the deletion throws, neither the permission
			// marking nor the cache reset runs.
			base.DeleteEntry( deleteSubtree );

			if ( commandID != Guid.Empty )
			{
				try
				{
					AdmCustomCommandHelper.MarkCustomCommandPermissionsAsWaitingForDeletion( commandID );
				}
				catch ( Exception ex )
				{
					Logger.Log( 1511, new LogMessageOptions { Exception = ex } );
				}
			}

			CustomCommandsCache.Instance.Reset();
		}

		/// <summary>
		/// Reverses the permission marking done in DeleteEntry once the base restore handling has
		/// finished, then drops cached command data so the restored command is visible again.
		/// </summary>
		internal override void NotifyRestoreComplete( RestoreObjectArgs args )
		{
			if ( args == null )
			{
				throw new ArgumentNullException( "args" );
			}

			base.NotifyRestoreComplete( args );

			AdmCustomCommandHelper.UnmarkCustomCommandPermissionsAsWaitingForDeletion( this );
			
			CustomCommandsCache.Instance.Reset();
		}

		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmCustomCommandPipelined(this);
		}

        /// <summary>
        /// A new command always ends up with an ID. If the caller did not supply
        /// adm-CustomCommandID, a random GUID is added to the write as a single octet-string value.
        /// Either way that GUID becomes the object id before the base class writes the entry.
        /// </summary>
        protected override void CreateObject( WritePropertiesContext writePropertiesContext )
		{
			if ( writePropertiesContext == null )
			{
				throw new ArgumentNullException( "writePropertiesContext" );
			}

			// If this is a new custom command make sure it has an ID.
			PropertyModification idModification;
			if ( !writePropertiesContext.PropertiesToWrite.TryGetValue( "adm-CustomCommandID", out idModification ) )
			{
				idModification = new PropertyModification( "adm-CustomCommandID",
					ADSTYPEENUM.ADSTYPE_OCTET_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					new object[] { Guid.NewGuid().ToByteArray() } );
				writePropertiesContext.PropertiesToWrite.Add( "adm-CustomCommandID", idModification );
			}

			// Only the first value is read. A caller-supplied value must be a 16-byte array, or
			// the cast or the Guid constructor throws before anything is written.
			byte[] idBytes = (byte[])idModification.Values[ 0 ];
			Guid commandID = new Guid( idBytes );
			// Explicitly set the object id, because it is generated outside the base class'
			// implementation of CreateObject()
			AdmBusinessRuleHelper.SetObjectId( writePropertiesContext, commandID );

			base.CreateObject( writePropertiesContext );

			CustomCommandsCache.Instance.Reset();
		}
		
		/// <summary>
		/// Unlike CreateObject, no ID is generated here; the object id is set only when this write
		/// carries a command ID, otherwise the base class works with the existing one.
		/// </summary>
		protected override void ModifyObject( WritePropertiesContext writePropertiesContext )
		{
			// If the command ID is being written, use it as the object id.
			PropertyModification idModification;
			if ( writePropertiesContext.PropertiesToWrite.TryGetValue( "adm-CustomCommandID", out idModification ) )
			{
				byte[] idBytes = (byte[])idModification.Values[ 0 ];
				Guid commandID = new Guid( idBytes );
				// Explicitly set the object id, because it is generated outside the base class'
				// implementation of ModifyObject()
				AdmBusinessRuleHelper.SetObjectId( writePropertiesContext, commandID );
			}

			base.ModifyObject( writePropertiesContext );

			CustomCommandsCache.Instance.Reset();
		}

		#endregion

		#region IAdmCustomCommand Members

		/// <summary>
		/// Name is parsed as a relative name and only its value part is returned, so the
		/// attribute-type prefix in Name does not appear in the result.
		/// </summary>
		public string CommandName
		{
			get
			{
				string name = Name;
				Rdn rdn = new Rdn( name );
				return rdn.Value;
			}
		}

		/// <summary>
		/// Format "B" yields the braced form, for example {00000000-0000-0000-0000-000000000000}
		/// for an all-zero ID; DeleteEntry parses this string back with the Guid constructor, which
		/// accepts that form.
		/// </summary>
		public string CommandID
		{
			get
			{
				Guid commandId = new Guid( (byte[])Get( "adm-CustomCommandID" ) );
				return commandId.ToString( "B" );
			}
		}

		public string Confirmation
		{
			get
			{
				return Get( "adm-CustomCommandConfirmation" ) as string;
			}
			set
			{
				Put( "adm-CustomCommandConfirmation", value );
			}
		}

		public object CommandIcon
		{
			get
			{
				return AdmCustomCommandHelper.GetIcon( this );
			}
			set
			{
				AdmCustomCommandHelper.SetIcon( this, value );
			}
		}

		public IAdmParameter[] Parameters
		{
			get
			{
				return AdmCustomCommandHelper.GetParameters( this );
			}
			set
			{
				AdmCustomCommandHelper.SetParameters( this, value );
			}
		}

		public IAdmParameter CreateParameter( ADM_PARAMETERTYPE_ENUM typeArg )
		{
			return CustomCommandParameters.Create( typeArg );
		}

		/// <summary>
		/// The arguments hold only this command's ID string and look the command up again by that
		/// ID when they need parameter definitions.
		/// </summary>
		public IAdmCustomCommandArguments CreateArguments()
		{
			return new AdmCustomCommandArguments( CommandID );
		}

		public string ResolveValueReferences( IAdmTop targetObjectArg,
			IAdmCustomCommandArguments argumentsArg, string textArg,
			out string[] warningsArg )
		{
			return AdmCustomCommandHelper.ResolveValueReferences( targetObjectArg,
				argumentsArg, textArg, out warningsArg );
		}

		#endregion
	}

	#endregion

	#region AdmCustomCommandArguments

	/// <summary>
	/// A remotable, COM-visible set of parameter values for one custom command, serializable to XML
	/// and able to resolve value references in its values.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( true )]
	public class AdmCustomCommandArguments: Remoting.AdmMarshalByRefObject, IAdmCustomCommandArguments,
		System.Xml.Serialization.IXmlSerializable, Utils.ValueReferences.IValueReferenceHolder
	{
		#region Xml serialization tags

		private const string xmlAttributeCommandId = "commandId";
		private const string xmlAttributeParamName = "paramName";
		private const string xmlElementParams = "params";
		private const string xmlElementParam = "param";

		#endregion

		/// <summary>
		/// Set by the constructor or by ReadXml; it is the only link to the command.
		/// </summary>
		string commandId;
		/// <summary>
		/// Bound lazily by the Command property and kept once found.
		/// </summary>
		IAdmCustomCommand command;

		/// <summary>
		/// Keys are parameter names with the prefix removed, compared case-insensitively, so names
		/// differing only in case share one entry and a later SetParameterValue replaces the
		/// earlier value.
		/// </summary>
		private Dictionary<string, object> paramValues = new Dictionary<string, object>( 0,
			StringComparer.OrdinalIgnoreCase );
		/// <summary>
		/// Definitions cached from the command; ResolveContainedValueReferences replaces them with
		/// resolved copies.
		/// </summary>
		private IAdmParameter[] parameters;

		#region ctor

		public AdmCustomCommandArguments()
		{
		}

		public AdmCustomCommandArguments( string commandId )
		{
			this.commandId = commandId;
		}

		#endregion

		#region IAdmCustomCommandTargetArgs Members

		/// <summary>
		/// The value is stored as given, including null; no check is made against the command's
		/// parameter definitions.
		/// </summary>
		public void SetParameterValue( string paramNameArg, object valueArg )
		{
			string key = AdmParameterBase.RemoveParameterPrefix( paramNameArg );
			paramValues[ key ] = valueArg;
		}

		/// <summary>
		/// Returns null when no value is stored under the name or when no parameter definition
		/// matches it. Otherwise a DateTime value is first converted to local time, and the
		/// matching parameter formats the value for the requested target.
		/// </summary>
		public string GetParameterValue( string paramNameArg, ADM_VALUETARGET_ENUM valueTargetArg )
		{
			string key = AdmParameterBase.RemoveParameterPrefix( paramNameArg );

			object paramValue;
			if ( !paramValues.TryGetValue( key, out paramValue ) )
			{
				return null;
			}
			paramValue = PreprocessValue( paramValue );

			IAdmParameter parameter = GetParameter( key );
			return parameter?.ValueToString( paramValue, valueTargetArg );
		}

		/// <summary>
		/// Unlike GetParameterValue, no date conversion or formatting is applied; an absent name
		/// yields null.
		/// </summary>
		public object GetParameterValueAsIs(string paramNameArg)
		{
			string key = AdmParameterBase.RemoveParameterPrefix(paramNameArg);

			object value;
			paramValues.TryGetValue(key, out value);
			return value;
		}

		public void ResetAllParameterValues()
		{
			paramValues.Clear();
		}

		/// <summary>
		/// A linear search that strips the prefix from both sides and compares case-insensitively;
		/// null entries are skipped and the first match wins. Reading Parameters here may trigger
		/// the command lookup.
		/// </summary>
		public IAdmParameter GetParameter( string nameArg )
		{
			if ( string.IsNullOrEmpty( nameArg ) )
			{
				return null;
			}

			if ( Parameters == null || Parameters.Length == 0 )
			{
				return null;
			}

			string name = AdmParameterBase.RemoveParameterPrefix( nameArg );

			foreach ( IAdmParameter parameter in Parameters )
			{
				if ( parameter != null )
				{
					string paramName = AdmParameterBase.RemoveParameterPrefix( parameter.Name );
					if ( StringComparer.OrdinalIgnoreCase.Equals( paramName, name ) )
					{
						return parameter;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Each defined parameter gets its stored value, or null when none was set, after the same
		/// date conversion used by GetParameterValue. The formatted result is discarded; any
		/// exception ValueToString raises for a value propagates to the caller.
		/// </summary>
		public void ValidateParameters()
		{
			IAdmParameter[] allParameters = Parameters;
			if ( allParameters == null )
			{
				return;
			}

			foreach ( IAdmParameter parameter in allParameters )
			{
				object value = GetParameterValueAsIs( parameter.Name );
				value = PreprocessValue( value );
				parameter.ValueToString( value, default( ADM_VALUETARGET_ENUM ) );
			}
		}

		#endregion

		/// <summary>
		/// The lookup runs only while no command is bound and an ID is known. If the directory
		/// reports ERROR_DS_NO_SUCH_OBJECT, null is returned and command stays null, so the next
		/// access searches again; any other COMException is rethrown.
		/// </summary>
		private IAdmCustomCommand Command
		{
			get
			{
				if ( command == null && !string.IsNullOrEmpty( commandId ) )
				{
					try
					{
						AdmSearchResult record = CustomCommandQueries.FindCommandById( commandId, true );
						command = (IAdmCustomCommand)AdmObjectBinder.BindToObject( record, null, false );
					}
					catch ( System.Runtime.InteropServices.COMException comException )
					{
						if ( comException.HResult != ComHresult.FromWin32( ComHresult.ERROR_DS_NO_SUCH_OBJECT ) )
						{
							throw;
						}
					}
				}
				return command;
			}
		}

		/// <summary>
		/// Cached after the first successful read from the command; while the command cannot be
		/// found this returns null on every call.
		/// </summary>
		private IAdmParameter[] Parameters
		{
			get
			{
				if ( parameters == null && Command != null )
				{
					parameters = Command.Parameters;
				}

				return parameters;
			}
		}

		/// <summary>
		/// Falls back to the raw name when no parameter definition matches.
		/// </summary>
		private string GetParameterDisplayName( string paramName )
		{
			IAdmParameter parameter = GetParameter( paramName );
			if ( parameter == null )
			{
				return paramName;
			}
			return parameter.DisplayName;
		}

		/// <summary>
		/// Non-DateTime values pass through unchanged, and a DateTime already of Local kind is left
		/// as is by ToLocalTime. Example: 12:00 with Unspecified kind is treated as 12:00 UTC and,
		/// on a machine at UTC+2, becomes 14:00 local.
		/// </summary>
		private static object PreprocessValue( object valObj )
		{
			// convert a date back from UTC to local time
			if ( valObj is DateTime )
			{
				DateTime dt = (DateTime)valObj;
				// For compatibility with logs from older versions of Adaxes, assume
				// any DateTime without kind info is UTC.
				if ( dt.Kind == DateTimeKind.Unspecified )
				{
					dt = DateTime.SpecifyKind( dt, DateTimeKind.Utc );
				}

				valObj = dt.ToLocalTime();
			}

			return valObj;
		}

		#region IAdmCustomCommandArguments Members

		/// <summary>
		/// Works on a copy so this instance keeps its unresolved values. MemberwiseClone(false)
		/// gives the copy its own remoting identity, and the parameters array and value dictionary
		/// are replaced with new collections so that writes on the copy do not land in this
		/// instance's collections. When parameters is still null, the copy loads them lazily
		/// through the shared command reference.
		/// </summary>
		public IAdmCustomCommandArguments ResolveValueReferences(
			IAdmTop targetObjectArg, out string[] warningsArg )
		{
			AdmCustomCommandArguments resolvedArgs = (AdmCustomCommandArguments)
				MemberwiseClone( false );
			if ( parameters != null )
			{
				resolvedArgs.parameters = (IAdmParameter[])parameters.Clone();
			}
			resolvedArgs.paramValues =
				new Dictionary<string, object>( paramValues );

			resolvedArgs.ResolveContainedValueReferences( targetObjectArg, null,
				out warningsArg );

			return resolvedArgs;
		}

		#endregion

		#region IXmlSerializable Members

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public string CustomCommandId
		{
			get { return commandId; }
		}

		/// <summary>
		/// Expects the reader on the element carrying the commandId attribute, with a params child
		/// holding param elements that each have a paramName attribute and optional Base64 content.
		/// Values read earlier are cleared first, and a repeated paramName keeps the last value.
		/// </summary>
		public void ReadXml( System.Xml.XmlReader reader )
		{
			if ( reader == null )
			{
				throw new ArgumentNullException( "reader" );
			}

			if ( reader.NodeType != System.Xml.XmlNodeType.Element )
			{
				throw new ArgumentException( Adsi.Resources.Strings.ErrorCurrentNodeMustBeElement, "reader" );
			}

			commandId = Utils.XmlSerializationHelper.ReadStringAttribute( reader, xmlAttributeCommandId );

			paramValues.Clear();
			reader.ReadToFollowing( xmlElementParams );
			if ( reader.ReadToDescendant( xmlElementParam ) )
			{
				do
				{
					string paramName = Utils.XmlSerializationHelper.ReadStringAttribute( reader, xmlAttributeParamName );

					// Moves inside a non-empty param element before checking for a value; an empty
					// param element yields a null value.
					bool isEmptyParam = reader.IsEmptyElement;
					if ( !isEmptyParam )
					{
						reader.Read();
					}

					object paramValue = null;
					if ( !isEmptyParam && !reader.IsEmptyElement )
					{
						paramValue = Utils.XmlSerializationHelper.ReadSerializedObjectAsBase64( reader );
					}

					paramValues[ paramName ] = paramValue;

				} while ( reader.ReadToNextSibling( xmlElementParam ) );
			}

			// Advances the reader one node past the position the param loop left it on.
			reader.Read();
		}

		/// <summary>
		/// The commandId attribute is written onto the element the caller has already opened. A
		/// null value produces an empty param element, which ReadXml reads back as null, and
		/// entries are written in the dictionary's enumeration order.
		/// </summary>
		public void WriteXml( System.Xml.XmlWriter writer )
		{
			if ( writer == null )
			{
				throw new ArgumentNullException( "writer" );
			}

			writer.WriteAttributeString( xmlAttributeCommandId, commandId );

			writer.WriteStartElement( xmlElementParams );
			if ( paramValues != null )
			{
				foreach ( KeyValuePair<string, object> pair in paramValues )
				{
					writer.WriteStartElement( xmlElementParam );
					writer.WriteAttributeString( xmlAttributeParamName, pair.Key );
					if ( pair.Value != null )
					{
						Utils.XmlSerializationHelper.WriteSerializedObjectAsBase64( writer, pair.Value );
					}
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}

		#endregion

		#region IValueReferenceHolder

		/// <summary>
		/// Parameter definitions are replaced with resolved copies first. Each stored value is then
		/// handled as an array, with a single value wrapped in a one-element array. Only non-empty
		/// strings containing the value-reference delimiter are resolved, and warnings from all
		/// steps are collected. Values of date parameters are parsed to DateTime, and each result
		/// is written back in its original single or multi-valued shape. warnings stays null when
		/// nothing was reported.
		/// </summary>
		public void ResolveContainedValueReferences( IAdmTop targetObject,
			Utils.IPropertyValueRetriever customRetriever, out string[] warnings )
		{
			warnings = null;
			List<string> warningList = new List<string>();

			parameters = GetParametersWithResolvedValueReferences( targetObject, warningList );

			if ( paramValues.Count > 0 )
			{
				// The loop walks a copy because SetParameterValue writes into paramValues during
				// the loop, which would invalidate an enumerator over the dictionary itself.
				Dictionary<string, object> paramValuesCopy = new Dictionary<string, object>( paramValues );
				foreach ( KeyValuePair<string, object> pair in paramValuesCopy )
				{
					string paramName = pair.Key;
					object originalValue = pair.Value;

					object[] originalValues = originalValue as object[];
					bool isMultiValued = (originalValues != null);
					if ( !isMultiValued )
					{
						originalValues = new[] { originalValue };
					}

					for ( int i = 0; i < originalValues.Length; ++i )
					{
						string stringValue = originalValues[i] as string;
						if ( string.IsNullOrEmpty( stringValue ) )
						{
							continue;
						}

						if ( !Utils.ValueReferences.ValueReferenceExpression.ContainsValueReferencesDelimiter( stringValue ) )
						{
							continue;
						}

						string originalParamName = GetParameterDisplayName( paramName );
						originalParamName = originalParamName.Replace( "{", "{{" ); // curly braces need to be
						originalParamName = originalParamName.Replace( "}", "}}" ); // escaped in format strings

						// Each result is itself a format string, so a display name such as A{1} is
						// escaped to A{{1}} and stays literal text when the template is formatted
						// again.
						string errorTemplate = string.Format(
							System.Globalization.CultureInfo.CurrentCulture,
							Resources.Strings.ErrorInvalidReferenceInParameterTemplate,
							originalParamName
						);
						string errorArrayTemplate = string.Format(
							System.Globalization.CultureInfo.CurrentCulture,
							Resources.Strings.ErrorInvalidReferencesInParameterTemplate,
							originalParamName
						);
						var helper = new Utils.ValueReferences.ValueReferencesHelper( errorTemplate, errorArrayTemplate, null );
						originalValues[i] = helper.ResolveValueReference( stringValue, targetObject, customRetriever );
						if ( helper.Warnings.Length > 0 )
						{
							warningList.AddRange( helper.Warnings );
						}
					}

					IAdmParameter parameter = GetParameter( paramName );
					// This runs for every string value of a date parameter, not only resolved
					// ones; strings that do not parse in the current culture stay strings.
					// Unspecified kind becomes Local, so PreprocessValue later leaves the time
					// unchanged instead of treating it as UTC.
					if ( parameter != null && parameter.Type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DATETIME )
					{
						for ( int i = 0; i < originalValues.Length; i++ )
						{
							string stringValue = originalValues[ i ] as string;
							DateTime dtValue;
							if ( stringValue != null &&
								DateTime.TryParse( stringValue,
									System.Globalization.CultureInfo.CurrentCulture,
									System.Globalization.DateTimeStyles.None, out dtValue ) )
							{
								if ( dtValue.Kind == DateTimeKind.Unspecified )
								{
									dtValue = DateTime.SpecifyKind( dtValue, DateTimeKind.Local );
								}
								originalValues[ i ] = dtValue;
							}
						}
					}

					if ( isMultiValued )
					{
						SetParameterValue( paramName, originalValues );
					}
					else
					{
						SetParameterValue( paramName, originalValues[ 0 ] );
					}
				}
			}

			if ( warningList.Count > 0 )
			{
				warnings = warningList.ToArray();
			}
		}

		/// <summary>
		/// Returns an empty array rather than null when there are no definitions, so afterwards
		/// parameters is non-null and Parameters no longer queries the command. Each definition
		/// must implement IAdmCustomCommandParameter, or the cast throws.
		/// </summary>
		private IAdmParameter[] GetParametersWithResolvedValueReferences(
			IAdmTop targetObject, List<string> warnings )
		{
			if ( Parameters == null || Parameters.Length == 0 )
			{
				return new IAdmParameter[] { };
			}

			IAdmParameter[] resolvedParameters = new IAdmParameter[Parameters.Length];
			for ( int i = 0; i < Parameters.Length; i++ )
			{
				string[] localWarnings;
				IAdmParameter resolvedParameter =
					((IAdmCustomCommandParameter)Parameters[i]).ResolveValueReferences(
						targetObject, out localWarnings );
				if ( localWarnings != null )
				{
					warnings.AddRange( localWarnings );
				}
				resolvedParameters[i] = resolvedParameter;
			}

			return resolvedParameters;
		}

		#endregion

		/// <summary>
		/// The formatter is disposed after formatting; Command may be null here if the command
		/// cannot be found.
		/// </summary>
		public string ToString(bool formatForXmlArg)
		{
			using (var formatter = new CommandPipeline.Actions.DisplayData.AdmCustomCommandArgumentsFormatter(formatForXmlArg, false))
				return formatter.FormatArguments(Command, this);
		}
	}

	#endregion
}
