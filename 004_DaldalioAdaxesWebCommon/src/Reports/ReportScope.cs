using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Represents a report scope (base objects for report to be performed against).
	/// </summary>
	public class ReportScope
	{
		#region Constructors

		public ReportScope(
			string id,
			ADM_REPORTSCOPETYPE_ENUM type,
			string title,
			string listItemText,
			DirectoryObjectReference specificBaseObject,
			bool useSpecificBaseObject,
			PredefinedDirectoryObject[] predefinedBaseObjects,
			bool allowSelectingBaseObject,
			SelectObjectParameters parametersForBaseObjectSelection,
			ReportScopeIncludeOptions includeOptions,
			bool useByDefault,
			PredefinedDirectoryObject[] baseObjects)
		{
			this.id = id;
			this.type = type;
			this.title = title;
			this.listItemText = listItemText;

			this.specificBaseObject = specificBaseObject;
			this.useSpecificBaseObject = useSpecificBaseObject;
			
			// Null becomes an empty array so PredefinedBaseObjects never returns null.
			this.predefinedBaseObjects = predefinedBaseObjects ?? new PredefinedDirectoryObject[0];
			this.allowSelectingBaseObject = allowSelectingBaseObject;
			this.parametersForBaseObjectSelection = parametersForBaseObjectSelection;
			
			// May be null; CopyToRawScope then leaves the raw include options unchanged.
			this.includeOptions = includeOptions;
			this.useByDefault = useByDefault;

			// Null becomes an empty array so BaseObjects is never null; CopyToRawScope reads its
			// Count without checking.
			this.baseObjects = baseObjects ?? new PredefinedDirectoryObject[0];
		}

		#endregion

		#region Properties

		/// <summary>
		/// Unique identifier of a report scope across all report scopes within
		/// parent report configuration.
		/// </summary>
		public string Id
		{
			get { return id; }
		}
		
		/// <summary>
		/// Scope type: <see cref="ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_MAIN"/>
		/// or <see cref="ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_SUB"/>.
		/// </summary>
		public ADM_REPORTSCOPETYPE_ENUM Type
		{
			get { return type; }
		}
		
		/// <summary>
		/// Gets the scope title that can be used on UI.
		/// </summary>
		public string Title
		{
			get { return title; }
		}
		
		/// <summary>
		/// Gets text that can be shown in the scope list items.
		/// </summary>
		public string ListItemText
		{
			get { return listItemText; }
		}
		
		/// <summary>
		/// The specific base object of a report scope.
		/// </summary>
		public DirectoryObjectReference SpecificBaseObject
		{
			get { return specificBaseObject; }
		}
		
		/// <summary>
		/// Defines whether a specific base object is used and cannot be changed by a user.
		/// </summary>
		public bool UseSpecificBaseObject
		{
			get { return useSpecificBaseObject; }
		}
		
		/// <summary>
		/// Gets the collection of a report's predefined base objects.
		/// </summary>
		/// <remarks>
		/// Predefined base objects are not explicitly defined objects to be used as base objects for a scope,
		/// but instead they are choices of well-known containers that can be determined at run-time.
		/// They are used in case when a specified scope list doesn't have any item, for example,
		/// in case of the AD module, any sub report doesn't include any predefined scope item. Then,
		/// at run-time, for each domain, site (etc.) the scope's list is automatically completed
		/// with predefined items (default naming context, site base container) depending on the type
		/// of container of a main scope object.
		/// </remarks>
		public System.Collections.Generic.IReadOnlyList<PredefinedDirectoryObject> PredefinedBaseObjects
		{
			get { return predefinedBaseObjects; }
		}
		
		/// <summary>
		/// Defines whether changing of the scope base object is allowed.
		/// </summary>
		public bool AllowSelectingBaseObject
		{
			get { return allowSelectingBaseObject; }
		}
		
		/// <summary>
		/// Gets parameters for selecting base object of the scope in UI.
		/// </summary>
		public SelectObjectParameters ParametersForBaseObjectSelection
		{
			get { return parametersForBaseObjectSelection; }
		}
		
		/// <summary>
		/// Gets options of including of a reported scope: base object and/or its child objects.
		/// </summary>
		public ReportScopeIncludeOptions IncludeOptions
		{
			get { return includeOptions; }
		}
		
		/// <summary>
		/// Defines whether the scope is default among all other scopes of the current report configuration.
		/// </summary>
		public bool UseByDefault
		{
			get { return useByDefault; }
		}
		
		/// <summary>
		/// Gets the collection of a report's base objects specified in the report/scope's XML template.
		/// </summary>
		public System.Collections.Generic.IReadOnlyList<PredefinedDirectoryObject> BaseObjects
		{
			get { return baseObjects; }
		}
		
		/// <summary>
		/// Gets/sets the array of warnings.
		/// </summary>
		public string[] Warnings
		{
			// Not set by the constructor and null until assigned; it is not copied to a raw scope.
			get { return warnings; }
			set { warnings = value; }
		}

		#endregion

		#region Private Fields

		string id;
		ADM_REPORTSCOPETYPE_ENUM type;
		string title;
		private string listItemText;
		DirectoryObjectReference specificBaseObject;
		bool useSpecificBaseObject;
		PredefinedDirectoryObject[] predefinedBaseObjects;
		bool allowSelectingBaseObject;
		SelectObjectParameters parametersForBaseObjectSelection;
		ReportScopeIncludeOptions includeOptions;
		bool useByDefault;
		PredefinedDirectoryObject[] baseObjects;
		string[] warnings;
		#endregion
	}
}
