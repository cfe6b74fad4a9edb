/*
 * Builds and keeps an in-memory map of web interface operation settings, keyed by operation name,
 * from a WebInterfaceSection and writes it back again. The section must first be assigned through
 * ConfigurationObject, which also caches the standard, additional and grid view operation
 * collections. Load rebuilds the map from the built-in operation lists, adds custom commands found
 * in the grid view section, then applies the object-type and grid view elements on top.
 * LoadDataFromService can later merge custom commands fetched from the live service, and Save
 * writes the map back into the cached collections in their existing order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Configuration;

using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Custom commands are flagged CustomCommand | GridView, so Save writes them both to the grid
	/// view collection and, with the Additional operations, to the additional operations
	/// collection.
	/// </summary>
	internal class WebInterfaceOperationsSettings : WebInterfaceSettingsImpl
	{
		#region Constructor

		public WebInterfaceOperationsSettings( string configurationType ) : base( configurationType )
		{
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Set only by the ConfigurationObject setter; Load, Save and IsModified check it for null
		/// before doing anything.
		/// </summary>
		private WebInterfaceSection section;
		/// <summary>
		/// Cached from the section when ConfigurationObject is set, so Save and
		/// AreObjectTypesOperationsModified work on the same collections the section holds.
		/// </summary>
		private DirectoryObjectOperationElementCollection standardOperations;
		private DirectoryObjectAdditionalOperationElementCollection additionalOperations;
		private DirectoryGridViewOperationElementCollection gridViewOperations;

		/// <summary>
		/// Map key comparer: names are normalized first and then compared case-insensitively, so
		/// any two spellings that normalize to the same string count as one operation.
		/// </summary>
		private class OperationNameComparer : IEqualityComparer<string>
		{
			private OperationNameComparer()
			{
			}

			public bool Equals( string x, string y )
			{
				// Two nulls are equal and a null never equals a non-null, so normalization only
				// runs on real strings.
				if( x == null )
					return ( y == null );

				if( y == null )
					return ( x == null );

				string normalizedX = OperationNames.GetNormalizedOperationName( x );
				string normalizedY = OperationNames.GetNormalizedOperationName( y );

				return StringComparer.OrdinalIgnoreCase.Equals( normalizedX, normalizedY );
			}

			/// <summary>
			/// Hashes the normalized name with the same case-insensitive comparer Equals uses, so
			/// equal keys land in the same bucket.
			/// </summary>
			public int GetHashCode( string obj )
			{
				string normalized = OperationNames.GetNormalizedOperationName( obj );
				return StringComparer.OrdinalIgnoreCase.GetHashCode( normalized );
			}

			private static readonly OperationNameComparer instance = new OperationNameComparer();

			public static OperationNameComparer Instance
			{
				get { return OperationNameComparer.instance; }
			}
		}

		/// <summary>
		/// Compares raw names case-insensitively without normalization; used where names are
		/// matched against section elements or fetched commands.
		/// </summary>
		private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
		private const StringComparison oic = StringComparison.OrdinalIgnoreCase;

		/// <summary>
		/// Every lookup and write, including TryGetValue on names read from config elements, goes
		/// through OperationNameComparer, so a normalized and a raw spelling hit the same entry.
		/// </summary>
		private readonly Dictionary< string, WebInterfaceOperationSettings > operationSettingsMap =
			new Dictionary< string, WebInterfaceOperationSettings >( OperationNameComparer.Instance )
			;

		/// <summary>
		/// Returns the live values view, so it reflects later Load, merge or AddOperation calls on
		/// this instance.
		/// </summary>
		public IEnumerable< WebInterfaceOperationSettings > Operations
		{
			get
			{
				return operationSettingsMap.Values;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The error callback passed to the manager does nothing, so failures surface only through
		/// a null result or an exception, which IsOffline turns into offline.
		/// </summary>
		private static IAdmService GetService( string configurationType )
		{
			IAdmService service = WebInterfaceConfigurationManager.Instance.GetService( configurationType,
																						e => { }
			);

			return service;
		}

		/// <summary>
		/// The new entry takes this instance's ConfigurationType, but its parameters are built from
		/// the source's ConfigurationType and name. CopyTo then copies the source's remaining state
		/// onto it, and any existing entry with an equal name is replaced.
		/// </summary>
		public void AddOperation( WebInterfaceOperationSettings operationSettings )
		{
			WebInterfaceOperationSettings newOpSettings = new WebInterfaceOperationSettings( ConfigurationType, operationSettings.OperationType, operationSettings.Name, operationSettings.DisplayName );
			newOpSettings.Parameters = Builder.CreateOperationParameters( operationSettings.ConfigurationType, operationSettings.Name );
			this.operationSettingsMap[operationSettings.Name] = newOpSettings;

			operationSettings.CopyTo( this.operationSettingsMap[operationSettings.Name] );
		}

		/// <summary>
		/// The result is "custom:" followed by the command Id; for Id 42 it is "custom:42".
		/// </summary>
		private static string GetCustomCommandName( CustomCommandInfo customCommand )
		{
			StringBuilder opName = new StringBuilder( "custom" );

			opName.Append( ':' );
			opName.Append( customCommand.Id );

			return opName.ToString();
		}

		/// <summary>
		/// Each name from AllOperations gets exactly one type: Standard if listed there, otherwise
		/// GridView if listed there, otherwise Additional.
		/// </summary>
		private void CreateStandardAndAdditionalOperations()
		{
			foreach( string operationName in OperationNames.AllOperations )
			{
				string displayName = OperationNames.GetOperationDisplayName( operationName );

				// Falls back to the raw operation name so no entry is left without a display name.
				if( string.IsNullOrEmpty( displayName ) )
					displayName = operationName;
		
				if( OperationNames.StandardOperations.Contains( operationName ) )
				{
					WebInterfaceOperationSettings operSettings = new WebInterfaceOperationSettings( ConfigurationType,
																									WebInterfaceOperationType.Standard,
																									operationName,
																									displayName );
					
					operationSettingsMap[ operationName ] = operSettings;
				}
				else if( OperationNames.GridViewOperations.Contains( operationName ) )
				{
					WebInterfaceOperationSettings gridViewOperation = new WebInterfaceOperationSettings( ConfigurationType,
																										 WebInterfaceOperationType.GridView,
																										 operationName,
																										 displayName );
					operationSettingsMap[ operationName ] = gridViewOperation;
				}
				else
				{
					WebInterfaceOperationSettings operSettings = new WebInterfaceOperationSettings( ConfigurationType,
																									WebInterfaceOperationType.Additional,
																									operationName,
																									displayName );

					operationSettingsMap[ operationName ] = operSettings;
				}
			}
		}

		/// <summary>
		/// Treats a null service and any exception from lookup or EnsureAvailable alike as offline,
		/// so callers never see the error.
		/// </summary>
		private bool IsOffline()
		{
			try
			{
				IAdmService service = GetService( ConfigurationType );

				if( service == null )
					return true;

				service.EnsureAvailable();
				return false;
			}
			catch
			{
				return true;
			}
		}


		private void MergeOnlineCustomCommands()
		{
			// With no reachable service the map keeps what Load built from the configuration file.
			if( IsOffline() )
				return;

			IAdmService service = GetService( ConfigurationType );
			ReadOnlyCollection< CustomCommandInfo > customCommands = CustomCommandInfo.FetchCustomCommands( service );

			// Removal runs in a second pass because removing from a Dictionary while enumerating
			// it throws InvalidOperationException.
			List< string > cmdsToDelete = new List< string >( operationSettingsMap.Count );

			foreach( KeyValuePair< string, WebInterfaceOperationSettings > kvp in operationSettingsMap )
			{
				string operationName = kvp.Key;
				WebInterfaceOperationSettings settings = kvp.Value;

				// Custom-command entries whose key matches no fetched command's Name, compared
				// case-insensitively, are marked for removal.
				if( settings.OperationType.Has( WebInterfaceOperationType.CustomCommand ) && !customCommands.Any( new Func< CustomCommandInfo, bool >( o => cmp.Equals( o.Name, operationName ) ) ) )
				{
					cmdsToDelete.Add( operationName );
				}
			}

			foreach( string operationName in cmdsToDelete )
			{
				WebInterfaceOperationSettings oldCmd;

				if( operationSettingsMap.TryGetValue( operationName, out oldCmd ) )
					operationSettingsMap.Remove( operationName );
			}

			// Each fetched command is stored under "custom:" plus its Id with its Name as display
			// name, replacing any entry with an equal normalized key.
			foreach( CustomCommandInfo c in customCommands )
			{
				string operationName = GetCustomCommandName( c );

				WebInterfaceOperationSettings operationSettings =
					new WebInterfaceOperationSettings( ConfigurationType,
													   WebInterfaceOperationType.CustomCommand | WebInterfaceOperationType.GridView,
													   operationName,
													   c.Name
					);

				operationSettingsMap[ operationSettings.Name ] = operationSettings;
				// Set before the overrides are built so new per-object-type overrides copy
				// DisplayInOther as true.
				operationSettings.DisplayInOther = true;

				List< string > cmdObjectTypes = c.ObjectTypes.ToList();

				LoadOfflineObjectTypesOverrides( operationSettings, cmdObjectTypes );
			}
		}

		/// <summary>
		/// Used both for offline and for fetched custom commands. Each object type is bound to an
		/// override taken from an existing config element if one exists, or to a fresh override,
		/// which replaces any previous one.
		/// </summary>
		private void LoadOfflineObjectTypesOverrides( 
			WebInterfaceOperationSettings operationSettings, 
			List< string > objectTypes )
		{
			foreach( string ot in objectTypes )
			{
				// inetOrgPerson is skipped unless the section already has an element for that
				// object type.
				if( "inetOrgPerson".Equals( ot, StringComparison.OrdinalIgnoreCase ) && !IsObjectTypeElementPresent( ot ) )
					continue;//do not serialize it and save it into config file. This type is equal to user type which is already serialized

				WebInterfaceObjectTypeAdditionalOperationOverrideSettings ovr = GetObjectTypeOverride( operationSettings, ot );

				if( ovr == null )
				{
					ovr = new WebInterfaceObjectTypeAdditionalOperationOverrideSettings( operationSettings, ot );
					ovr.DisplayInOther = operationSettings.DisplayInOther;
				}

				operationSettings.ObjectTypeOverrides[ ot ] = ovr;
			}

			// When a grid view element with the same name exists, it becomes this command's
			// configuration object and is loaded, so stored grid settings override the defaults
			// set above.
			DirectoryGridViewOperationElement gridElement = section.DirectoryGridView.Operations.OfType< DirectoryGridViewOperationElement >().FirstOrDefault( new Func< DirectoryGridViewOperationElement, bool >( o => cmp.Equals( o.OperationName, operationSettings.Name ) ) );

			if( gridElement == null )
				return;

			operationSettings.ConfigurationObject = gridElement;
			operationSettings.Load();
		}

		/// <summary>
		/// Returns null when the section has no element for the object type or that element has no
		/// additional operation matching the name; otherwise returns an override already loaded
		/// from that element.
		/// </summary>
		private WebInterfaceObjectTypeAdditionalOperationOverrideSettings GetObjectTypeOverride(
			WebInterfaceOperationSettings operationSettings, 
			string objectTypeName )
		{
			DirectoryObjectTypeElement objectType =
				section.ManageActiveDirectorySettings.ObjectTypes.OfType< DirectoryObjectTypeElement >()
					.FirstOrDefault( new Func< DirectoryObjectTypeElement, bool >( delegate( DirectoryObjectTypeElement o )
					{
						return cmp.Equals( objectTypeName, o.Name );
					} ) );

			if( objectType == null )
				return null;

			DirectoryObjectAdditionalOperationElement customCmdElement =
				objectType.Operations.AdditionalOperations.OfType< DirectoryObjectAdditionalOperationElement >()
					.FirstOrDefault( new Func< DirectoryObjectAdditionalOperationElement, bool >( delegate( DirectoryObjectAdditionalOperationElement o )
					{
						return OperationNames.IsNamesEqual( operationSettings.Name, o.Name );
					} ) );

			if( customCmdElement == null )
				return null;

			WebInterfaceObjectTypeAdditionalOperationOverrideSettings ovr =
				new WebInterfaceObjectTypeAdditionalOperationOverrideSettings( operationSettings, objectType.Name );

			ovr.ConfigurationObject = customCmdElement;
			ovr.Load();

			return ovr;
		}

		/// <summary>
		/// Without a service, custom commands are recovered only from grid view elements whose name
		/// passes IsCustomCommandName.
		/// </summary>
		private void LoadOfflineCustomCommands()
		{
			List<DirectoryGridViewOperationElement> cmdElements = section.DirectoryGridView.Operations.Cast<DirectoryGridViewOperationElement>()
				.Where( delegate( DirectoryGridViewOperationElement o )
				{
					return OperationNames.IsCustomCommandName( o.OperationName );
				} ).ToList();

			if( cmdElements.Count == 0 )
				return;

			foreach( DirectoryGridViewOperationElement cmd in cmdElements )
			{
				// The normalized name is used as both key and display name because no fetched
				// command name is available here.
				string opName = OperationNames.GetNormalizedOperationName( cmd.OperationName );

				WebInterfaceOperationSettings operationSettings =
					new WebInterfaceOperationSettings( ConfigurationType,
													   WebInterfaceOperationType.CustomCommand | WebInterfaceOperationType.GridView,
													   opName,
													   opName );

				operationSettingsMap[ operationSettings.Name ] = operationSettings;
				operationSettings.DisplayInOther = true;

				// The command's object types are those whose additional operations contain an
				// element with exactly this normalized name, ignoring case.
				List< string > cmdObjectTypes =
					section.ManageActiveDirectorySettings.ObjectTypes.OfType< DirectoryObjectTypeElement >()
						.Where( delegate( DirectoryObjectTypeElement o )
						{
							return o.Operations.AdditionalOperations.OfType< DirectoryObjectAdditionalOperationElement >()
								.Any( new Func< DirectoryObjectAdditionalOperationElement, bool >(
									delegate( DirectoryObjectAdditionalOperationElement e )
									{
										return opName.Equals( e.Name, StringComparison.OrdinalIgnoreCase );
									} ) );
						} )
						.Select( new Func< DirectoryObjectTypeElement, string >( o => o.Name ) ).ToList();

				LoadOfflineObjectTypesOverrides( operationSettings, cmdObjectTypes );
			}
		}
		
		/// <summary>
		/// Only inetOrgPerson can answer true; every other type, and null or empty input, gives
		/// false.
		/// </summary>
		private bool IsObjectTypeElementPresent( string objectType )
		{
			if( string.IsNullOrEmpty( objectType ) )
				return false;

			//elements must be presented for only these object types
			if( !"inetOrgPerson".Equals( objectType, StringComparison.OrdinalIgnoreCase ) )
				return false;

			foreach( DirectoryObjectTypeElement o in section.ManageActiveDirectorySettings.ObjectTypes )
			{
				if( StringComparer.OrdinalIgnoreCase.Equals( o.Name, objectType ) )
					return true;
			}

			return false;
		}

		#endregion

		#region Loading into the object model

		/// <summary>
		/// Grid view elements with no matching entry in the map are ignored, so they are dropped on
		/// the next Save.
		/// </summary>
		private void LoadGridViewOperations()
		{
			foreach( DirectoryGridViewOperationElement element in section.DirectoryGridView.Operations )
			{
				WebInterfaceOperationSettings operationSettings;

				if( operationSettingsMap.TryGetValue( element.OperationName, out operationSettings ) )
				{
					operationSettings.ConfigurationObject = element;
					operationSettings.Load();
				}
			}
		}

		/// <summary>
		/// Standard runs first, then additional; both only update entries that already exist in the
		/// map.
		/// </summary>
		private void LoadObjectTypeOperations()
		{
			LoadStandardOperations();
			LoadAdditionalOperations();
		}

		private void LoadStandardOperations()
		{
			foreach( DirectoryObjectOperationElement element in section.ManageActiveDirectorySettings.Operations.StandardOperations )
			{
				WebInterfaceOperationSettings operationSettings;

				// A missing Enabled value in the element means enabled.
				if( operationSettingsMap.TryGetValue( element.Name, out operationSettings ) )
					operationSettings.Enabled = NullableTypeHelper.GetValue( element.Enabled, defaultValue: true );
			}

			WebInterfaceOperationSettings operationsSettingsOfOverride;
			WebInterfaceObjectTypeOperationOverrideSettings overrideSettings;

			// Each object type's standard operation element becomes a new override bound to that
			// element, replacing any earlier override for the same type.
			foreach( DirectoryObjectTypeElement objectType in section.ManageActiveDirectorySettings.ObjectTypes )
			{
				foreach( DirectoryObjectOperationElement element in objectType.Operations.StandardOperations )
				{
					//if element is not present we skip it in order to use default settings from DefaultTemplates.txt.
					if( !operationSettingsMap.TryGetValue( element.Name, out operationsSettingsOfOverride ) )
						continue;

					overrideSettings = new WebInterfaceObjectTypeOperationOverrideSettings( operationsSettingsOfOverride, objectType.Name );
					overrideSettings.ConfigurationObject = element;
					overrideSettings.Load();

					operationsSettingsOfOverride.ObjectTypeOverrides[ objectType.Name ] = overrideSettings;
				}
			}
		}

		private void LoadAdditionalOperations()
		{
			WebInterfaceOperationSettings operationSettings;

			foreach( DirectoryObjectAdditionalOperationElement element in section.ManageActiveDirectorySettings.Operations.AdditionalOperations )
			{
				if( operationSettingsMap.TryGetValue( element.Name, out operationSettings ) )
				{
					// Unset Enabled reads as true and unset DisplayInOther as false, matching
					// SaveAdditionalObjectTypeOperations, which writes DisplayInOther only when it
					// is true.
					operationSettings.Enabled = element.Enabled ?? true;
					operationSettings.DisplayInOther = element.DisplayInOther ?? false;
				}
			}

			foreach( DirectoryObjectTypeElement objectType in section.ManageActiveDirectorySettings.ObjectTypes )
			{
				foreach( DirectoryObjectAdditionalOperationElement element in objectType.Operations.AdditionalOperations )
				{
					//if element is not present we skip it in order to use default settings from DefaultTemplates.txt.
					if( !operationSettingsMap.TryGetValue( element.Name, out operationSettings ) )
						continue;

					WebInterfaceObjectTypeOperationOverrideSettings overrideSettings;

					// An existing override, for example one made while loading custom commands, is
					// reused and rebound to this element.
					if( !operationSettings.ObjectTypeOverrides.TryGetValue( objectType.Name, out overrideSettings ) )
						overrideSettings = new WebInterfaceObjectTypeAdditionalOperationOverrideSettings( operationSettings, objectType.Name );

					overrideSettings.ConfigurationObject = element;
					overrideSettings.Load();

					operationSettings.ObjectTypeOverrides[ objectType.Name ] = overrideSettings;
				}
			}
		}

		#endregion

		#region Save to the configuration object

		/// <summary>
		/// Keeps the order of the existing collection. Example: existing [A, B] gives A=0, B=1,
		/// last=2; if the map holds grid operations B and C, B keeps slot 1 and C takes slot 2, so
		/// the rebuilt collection is [B, C] and A is dropped.
		/// </summary>
		private void SaveGridViewOperations()
		{
			int indexInCollection = 0;

			Dictionary< string, int > indexes = new Dictionary< string, int >();

			foreach( DirectoryGridViewOperationElement element in gridViewOperations )
			{
				indexes[ element.OperationName ] = indexInCollection;

				indexInCollection++;
			}

			int last = gridViewOperations.Count;
			SortedDictionary< int, DirectoryGridViewOperationElement > sortedGridOperations = new SortedDictionary< int, DirectoryGridViewOperationElement >();

			foreach( WebInterfaceOperationSettings setting in operationSettingsMap.Values )
			{
				if( !setting.OperationType.Has( WebInterfaceOperationType.GridView ) )
					continue;

				// Save writes the setting into its own ConfigurationObject, which is the element
				// placed into the rebuilt collection.
				setting.Save();

				if( !indexes.TryGetValue( setting.Name, out indexInCollection ) )
					indexInCollection = last++;

				sortedGridOperations[ indexInCollection ] = setting.ConfigurationObject as DirectoryGridViewOperationElement;
			}

			// Cleared only after all settings are saved, then refilled in slot order by the
			// SortedDictionary.
			gridViewOperations.Clear();

			foreach( DirectoryGridViewOperationElement element in sortedGridOperations.Values )
				gridViewOperations.Add( element );
		}

		/// <summary>
		/// Standard and additional lists are written first, then the per-object-type overrides,
		/// which clear and rebuild each object type's own lists.
		/// </summary>
		private void SaveObjectTypeOperations()
		{
			SaveStandardObjectTypeOperations();
			SaveAdditionalObjectTypeOperations();
			SaveObjectTypeOperationsOverrides();
		}

		/// <summary>
		/// Builds fresh elements holding only Name and Enabled, ordered by the same
		/// index-preserving scheme as SaveGridViewOperations.
		/// </summary>
		private void SaveStandardObjectTypeOperations()
		{
			int index = 0;

			Dictionary< string, int > indexes = new Dictionary< string, int >();

			foreach( DirectoryObjectOperationElement element in standardOperations )
			{
				indexes[ element.Name ] = index;

				index++;
			}

			int last = standardOperations.Count;
			SortedDictionary< int, DirectoryObjectOperationElement > sortedStandardOperations = new SortedDictionary< int, DirectoryObjectOperationElement >();

			foreach( WebInterfaceOperationSettings setting in operationSettingsMap.Values )
			{
				if( !( setting.OperationType ).Has( WebInterfaceOperationType.Standard ) )
					continue;

				DirectoryObjectOperationElement element = new DirectoryObjectOperationElement();
				element.Name = setting.Name;
				element.Enabled = setting.Enabled;

				if( !indexes.TryGetValue( setting.Name, out index ) )
					index = last++;

				sortedStandardOperations[ index ] = element;
			}

			standardOperations.Clear();

			foreach( DirectoryObjectOperationElement element in sortedStandardOperations.Values )
				standardOperations.Add( element );
		}

		private void SaveAdditionalObjectTypeOperations()
		{
			int index = 0;

			Dictionary< string, int > indexes = new Dictionary< string, int >();

			foreach( DirectoryObjectOperationElement element in additionalOperations )
			{
				indexes[ element.Name ] = index;

				index++;
			}

			int last = additionalOperations.Count;
			SortedDictionary< int, DirectoryObjectOperationElement > sortedAdditionalOperations = new SortedDictionary< int, DirectoryObjectOperationElement >();

			// Custom commands are written into the additional operations list along with the
			// Additional entries.
			foreach( WebInterfaceOperationSettings setting in operationSettingsMap.Values )
			{
				if( ( setting.OperationType ).Has( WebInterfaceOperationType.Additional ) ||
					( setting.OperationType ).Has( WebInterfaceOperationType.CustomCommand ) )
				{
					DirectoryObjectAdditionalOperationElement element = new DirectoryObjectAdditionalOperationElement();
					element.Name = setting.Name;
					element.Enabled = setting.Enabled;

					// Left unset when false; on load an unset value reads as false, so the saved
					// file only records the non-default case.
					if( setting.DisplayInOther )
					{
						element.DisplayInOther = setting.DisplayInOther;
					}

					if( !indexes.TryGetValue( setting.Name, out index ) )
						index = last++;

					UpdateElement( setting, element );

					sortedAdditionalOperations[ index ] = element;
				}
			}

			additionalOperations.Clear();

			foreach( DirectoryObjectOperationElement element in sortedAdditionalOperations.Values )
				additionalOperations.Add( element );
		}

		/// <summary>
		/// Deep-copies the parameters element so the saved element does not share one instance with
		/// the settings object; skipped when there are no parameters or they have no configuration
		/// object.
		/// </summary>
		private static void UpdateElement(
			WebInterfaceOperationSettings settings,
			DirectoryObjectOperationElement element
		)
		{
			if( settings.Parameters == null || settings.Parameters.ConfigurationObject == null )
				return;

			element.Parameters = ( OperationParametersBaseElement )( ( OperationParametersBaseElement )settings.Parameters.ConfigurationObject ).GetDeepCopy();
		}

		/// <summary>
		/// Each object type's lists are emptied first and then refilled only from the overrides in
		/// the map.
		/// </summary>
		private void SaveObjectTypeOperationsOverrides()
		{
			foreach( DirectoryObjectTypeElement objectTypeElement in section.ManageActiveDirectorySettings.ObjectTypes )
			{
				objectTypeElement.Operations.StandardOperations.Clear();

				ClearObjectTypeOperations( objectTypeElement.Operations.AdditionalOperations );
			}

			foreach( WebInterfaceOperationSettings operationSettings in operationSettingsMap.Values )
			{
				foreach( WebInterfaceObjectTypeOperationOverrideSettings overrideSettings in operationSettings.ObjectTypeOverrides.Values )
				{
					//if the object type override of the custom command is not present (i.e. 'configurationObject' is null) 
					//and values of the override are equal to the common settings of the custom command
					// we can safety skip such override;
					//otherwise it has to be serialized.
					if( operationSettings.OperationType.Has( WebInterfaceOperationType.CustomCommand ) &&
						overrideSettings.ConfigurationObject == null &&
						!overrideSettings.DefaultSettingsOverridden() )
						continue;
					else
						overrideSettings.Save();

					// An object type named by an override but missing from the section is created
					// with its well-known defaults. Its default standard operations are cleared so
					// only overrides fill it, and the object type settings are reloaded to pick up
					// the new element.
					DirectoryObjectTypeElement objectTypeElement = section.ManageActiveDirectorySettings.ObjectTypes.GetExactObjectTypeElement( overrideSettings.ObjectType );

					if( objectTypeElement == null )
					{
						objectTypeElement = new DirectoryObjectTypeElement();
						objectTypeElement.Name = overrideSettings.ObjectType;
						WellKnownObjectTypeDefaultSettingsHelper.SetDefaultObjectTypeElementSettings( objectTypeElement );
						objectTypeElement.Operations.StandardOperations.Clear();
						section.ManageActiveDirectorySettings.ObjectTypes.Add( objectTypeElement );

						var info = WebInterfaceConfigurationManager.Instance.GetConfiguration( ConfigurationType );
						info.ConfigurationSettings.ObjectTypesSettings.Load(); 
					}

					if( overrideSettings is WebInterfaceObjectTypeAdditionalOperationOverrideSettings )
					{
						DirectoryObjectAdditionalOperationElement additionalOperation = overrideSettings.ConfigurationObject as DirectoryObjectAdditionalOperationElement;

						if( additionalOperation != null )
						{
							// An existing element of the same name is removed first so the object
							// type never holds two entries for one operation.
							DirectoryObjectOperationElement oldOperation =
								objectTypeElement.Operations.AdditionalOperations.GetOperation( additionalOperation.Name );

							if( oldOperation != null )
								objectTypeElement.Operations.AdditionalOperations.Remove( oldOperation );

							objectTypeElement.Operations.AdditionalOperations.Add( additionalOperation );
						}
					}
					else
					{
						DirectoryObjectOperationElement standardOperation = overrideSettings.ConfigurationObject as DirectoryObjectOperationElement;

						if( standardOperation != null )
							objectTypeElement.Operations.StandardOperations.Add( standardOperation );
					}
				}
			}
		}

		/// <summary>
		/// Offline, elements passing IsCustomCommandName are kept because the map may not hold
		/// every custom command; online, everything is cleared.
		/// </summary>
		private void ClearObjectTypeOperations( DirectoryObjectOperationElementCollection operations )
		{
			if( IsOffline() )
			{
				List<DirectoryObjectOperationElement> lst = new List<DirectoryObjectOperationElement>();

				foreach( DirectoryObjectOperationElement e in operations )
				{
					if( OperationNames.IsCustomCommandName( e.Name ) )
						lst.Add( e );
				}

				//keep the custom commands and only them.
				operations.Clear();

				foreach( DirectoryObjectOperationElement e in lst )
					operations.Add( e );
			}
			else
				operations.Clear();
		}

		/// <returns>
		/// <c>true</c>, if 'StandardOperations', 'AdditionalOperations', 
		/// 'CustomCommands(ObjectType overrides)' have been modified 
		/// and have to deserialize this file.
		/// </returns>
		private bool AreObjectTypesOperationsModified()
		{
			WebInterfaceOperationSettings setting;

			// An element whose Enabled differs from its entry, with unset read as true, counts as
			// a change; elements with no entry are ignored.
			foreach( DirectoryObjectOperationElement element in standardOperations )
			{
				if( operationSettingsMap.TryGetValue( element.Name, out setting ) )
				{
					if( NullableTypeHelper.GetValue( element.Enabled, defaultValue: true ) != setting.Enabled )
						return true;
				}
			}

			foreach( DirectoryObjectAdditionalOperationElement element in additionalOperations )
			{
				if( operationSettingsMap.TryGetValue( element.Name, out setting ) )
				{
					if( NullableTypeHelper.GetValue( element.Enabled, defaultValue: true ) != setting.Enabled )
						return true;
				}
			}

			// Any changed per-object-type override also counts as a change.
			foreach( WebInterfaceOperationSettings operation in operationSettingsMap.Values )
			{
				foreach( WebInterfaceObjectTypeOperationOverrideSettings ovr in operation.ObjectTypeOverrides.Values )
				{
					if( ovr.IsModified() )
						return true;
				}
			}

			return false;
		}

		#endregion

		#region WebInterfaceSettingsImpl

		public override object ConfigurationObject
		{
			get
			{
				return this.section;
			}
			set
			{
				// A value that is not a WebInterfaceSection goes through the helper, and the throw
				// that follows makes sure the setter never continues with a null section.
				this.section = value as WebInterfaceSection;

				if( this.section == null )
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException( typeof( WebInterfaceSection ) );
					throw new InvalidOperationException();
				}

				DirectoryObjectOperationsElement operations = this.section.ManageActiveDirectorySettings.Operations;
				this.standardOperations = operations.StandardOperations;
				this.additionalOperations = operations.AdditionalOperations;
				this.gridViewOperations = this.section.DirectoryGridView.Operations;
			}
		}

		/// <summary>
		/// Only GridView-flagged operations are checked one by one; standard and additional
		/// operations are checked through their Enabled values and overrides.
		/// </summary>
		public override bool IsModified()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( this.section );

			foreach( WebInterfaceOperationSettings operation in operationSettingsMap.Values )
			{
				if( operation.OperationType.Has( WebInterfaceOperationType.GridView ) && operation.IsModified() )
					return true;
			}

			if( AreObjectTypesOperationsModified() )
				return true;

			return false;
		}

		/// <summary>
		/// The order matters: the lookups in the later loaders only update entries that already
		/// exist, so built-in and custom-command entries must be created first.
		/// </summary>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( this.section );

			operationSettingsMap.Clear();
			CreateStandardAndAdditionalOperations();
			LoadOfflineCustomCommands();

			this.LoadObjectTypeOperations();
			this.LoadGridViewOperations();

			// Computed last, after every element has been applied to each setting.
			foreach( WebInterfaceOperationSettings operationSettings in operationSettingsMap.Values )
				operationSettings.OverrideDefaultSettings = operationSettings.AreDefaultSettingsOverridden();
		}

		/// <summary>
		/// Needs Load to have run first, since Load clears the map and would throw away merged
		/// commands.
		/// </summary>
		internal void LoadDataFromService()
		{
			this.MergeOnlineCustomCommands();
		}

		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull( this.section );

			this.SaveGridViewOperations();
			this.SaveObjectTypeOperations();
		}

		/// <summary>
		/// Does nothing when the target is not this type. Otherwise the target's map is replaced by
		/// new settings objects filled through each original's CopyTo, while the target's section
		/// and cached collections stay as they were.
		/// </summary>
		public override void CopyTo( object copy )
		{
			WebInterfaceOperationsSettings copySettings = copy as WebInterfaceOperationsSettings;

			if( copySettings == null )
				return;

			copySettings.operationSettingsMap.Clear();

			foreach( KeyValuePair< string, WebInterfaceOperationSettings > kvp in operationSettingsMap )
			{
				WebInterfaceOperationSettings original = kvp.Value;
				WebInterfaceOperationSettings operSettings = new WebInterfaceOperationSettings( original.ConfigurationType,
																								original.OperationType,
																								original.Name,
																								original.DisplayName );

				kvp.Value.CopyTo( operSettings );

				copySettings.operationSettingsMap[ kvp.Key ] = operSettings;
			}
		}

		#endregion
	}
}
