/*
 * Picks and builds the line editor control for a directory property. ResolveType checks, in order,
 * an empty name, a fixed name table, the schema's ADSI syntax and, for large integers, a list of
 * timestamp names, falling back to the default editor wherever a check gives no answer. Create
 * then returns a matching editor from the caller's cache or makes a new one of that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Bool;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.DnString;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Default;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.GroupType;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Timestamp;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.UserAccountControl;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.UtcTime;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors
{
	internal static class PropertyEditorControlFactory
	{
		private static Type defaultEditorType =
			typeof( DefaultLineEditorView );
		private static Type boolEditorType =
			typeof( BoolLineEditor );
		private static Type dnEditorType =
			typeof( DnStringLineEditor );
		private static Type groupTypeEditorType =
			typeof( GroupTypeLineEditor );
		private static Type uacEditorType =
			typeof( UserAccountControlLineEditor );
		private static Type utcEditorType =
			typeof( UtcTimeLineEditor );
		private static Type timestampEditorType =
			typeof( TimestampLineEditor );
		private static Type logonHoursEditorType =
			typeof( LogonHoursLineEditor );

		/// <summary>
		/// Names here win before any schema lookup and match case-insensitively, so LOGONHOURS also
		/// gets the logon hours editor; objectCategory is pinned to the default editor whatever its
		/// syntax.
		/// </summary>
		private static Dictionary<string, Type> editorByName =
			new Dictionary<string, Type>( StringComparer.OrdinalIgnoreCase )
				{
					{"objectCategory", defaultEditorType},
					{"groupType", groupTypeEditorType},
					{"homeMDB", dnEditorType},
					{"userAccountControl", uacEditorType},
					{"logonHours", logonHoursEditorType}
				};

		/// <summary>
		/// This list is consulted only for properties whose schema syntax is large integer; a
		/// listed name with any other syntax does not get the timestamp editor.
		/// </summary>
		private static readonly string[] timestampAttributes =
			new[]
				{
					"accountExpires",
					"badPasswordTime",
					"creationTime",
					"lastLogoff",
					"lastLogon",
					"lastLogonTimestamp",
					"lastSetTime",
					"priorSetTime",
					"pwdLastSet",

					"lockoutTime",
					"adm-CurrentDateTime",
					"adm-PasswordExpires",
					"adm-CustomAttributeTimestamp1",
					"adm-CustomAttributeTimestamp2",
					"adm-CustomAttributeTimestamp3",
					"adm-CustomAttributeTimestamp4",
					"adm-CustomAttributeTimestamp5"
				};


		internal static AbstractLineEditor Create(
			Dictionary<Type, AbstractLineEditor> cache,
			IAdmServiceSchema schema,
			string propertyName )
		{
			AbstractLineEditor lineEditor;

			Type type = ResolveType( schema,
				propertyName );
			// A null cache skips the lookup. Entries are keyed by editor type, so properties that
			// resolve to the same type share one cached editor.
			if ( cache != null )
			{
				if ( cache.TryGetValue( type, out lineEditor ) )
				{
					return lineEditor;
				}
			}

			lineEditor =
				(AbstractLineEditor)Activator.CreateInstance( type );
			return lineEditor;
		}

		internal static Type ResolveType( IAdmServiceSchema schema,
			string propertyName )
		{
			if ( string.IsNullOrEmpty( propertyName ) )
			{
				return defaultEditorType;
			}

			Type type;
			// For example, logonHours resolves here without touching the schema, while pwdLastSet
			// has no entry and goes on to the schema.
			if ( editorByName.TryGetValue( propertyName,
				out type ) )
			{
				return type;
			}

			if ( schema == null )
			{
				return defaultEditorType;
			}

			try
			{
				// Any exception from the property lookup or from reading its syntax is swallowed,
				// and the default editor is returned.
				var property = AdsiSchemaHelper.GetPropertyByName( schema, propertyName );

				ADSTYPEENUM propertySyntax =
					AdsiSchemaHelper.GetPropertyAdsType( property );

				switch ( propertySyntax )
				{
					case ADSTYPEENUM.ADSTYPE_DN_STRING:
						{
							return dnEditorType;
						}

					case ADSTYPEENUM.ADSTYPE_BOOLEAN:
						{
							return boolEditorType;
						}

					case ADSTYPEENUM.ADSTYPE_LARGE_INTEGER:
						{
							// A large-integer property named pwdLastSet, which is in
							// timestampAttributes, gets the timestamp editor; a large-integer
							// property that is not listed gets the default editor.
							return ResolveLargeIntegerEditor( schema,
								propertyName );
						}

					case ADSTYPEENUM.ADSTYPE_UTC_TIME:
						{
							return utcEditorType;
						}

					// the next syntaxes are edited the same way as distinguished names
					case ADSTYPEENUM.ADSTYPE_DN_WITH_STRING:
					case ADSTYPEENUM.ADSTYPE_DN_WITH_BINARY:
						{
							return dnEditorType;
						}

					default:
						{
							return defaultEditorType;
						}
				}
			}
			catch ( Exception )
			{
			}

			return defaultEditorType;
		}

		private static Type ResolveLargeIntegerEditor( IAdmServiceSchema schema,
			string propertyName )
		{
			if ( schema == null )
			{
				return defaultEditorType;
			}

			if ( string.IsNullOrEmpty( propertyName ) )
			{
				return defaultEditorType;
			}

			// Uses the same case-insensitive matching as editorByName.
			bool isTimestampAttribute =
				timestampAttributes.Contains( propertyName,
					StringComparer.OrdinalIgnoreCase );

			if ( isTimestampAttribute )
			{
				return timestampEditorType;
			}

			return defaultEditorType;
		}

	}
}
