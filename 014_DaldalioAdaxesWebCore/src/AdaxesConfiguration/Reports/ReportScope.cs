/*
 * Two immutable descriptions of where a report runs. ReportScope holds a scope's id, type, title
 * and list text, a specific base object with a flag for using it, and predefined and plain lists
 * of base objects. It also holds whether a base object may be selected and with which selection
 * parameters, include options, a default flag, and a settable Warnings array.
 * ReportScopeIncludeOptions holds whether all descendants are included, whether the scope may be
 * changed, and a scope title. Its constructor is marked so that Json.NET deserializes through it.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	public class ReportScope
	{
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

			// specificBaseObject may be null, and nothing ties it to useSpecificBaseObject; the
			// two are stored independently.
			this.specificBaseObject = specificBaseObject;
			this.useSpecificBaseObject = useSpecificBaseObject;
			// Null becomes an empty array, so PredefinedBaseObjects is never null. A given array
			// is stored without copying, so the caller's later changes show through the read-only
			// list.
			this.predefinedBaseObjects = predefinedBaseObjects ?? new PredefinedDirectoryObject[0];
			this.allowSelectingBaseObject = allowSelectingBaseObject;
			// Kept even when allowSelectingBaseObject is false; the two values are not checked
			// against each other.
			this.parametersForBaseObjectSelection = parametersForBaseObjectSelection;

			this.includeOptions = includeOptions;
			this.useByDefault = useByDefault;

			// Same null-to-empty rule as predefinedBaseObjects, so BaseObjects is never null
			// either. For example, passing null for both lists yields two separate empty arrays.
			this.baseObjects = baseObjects ?? new PredefinedDirectoryObject[0];
		}

		#region Properties

		public string Id
		{
			get
			{
				return id;
			}
		}

		public ADM_REPORTSCOPETYPE_ENUM Type
		{
			get
			{
				return type;
			}
		}

		public string Title
		{
			get
			{
				return title;
			}
		}

		public string ListItemText
		{
			get
			{
				return listItemText;
			}
		}

		public DirectoryObjectReference SpecificBaseObject
		{
			get
			{
				return specificBaseObject;
			}
		}

		public bool UseSpecificBaseObject
		{
			get
			{
				return useSpecificBaseObject;
			}
		}

		public IReadOnlyList<PredefinedDirectoryObject> PredefinedBaseObjects
		{
			get
			{
				return predefinedBaseObjects;
			}
		}

		public bool AllowSelectingBaseObject
		{
			get
			{
				return allowSelectingBaseObject;
			}
		}

		public SelectObjectParameters ParametersForBaseObjectSelection
		{
			get
			{
				return parametersForBaseObjectSelection;
			}
		}


		public ReportScopeIncludeOptions IncludeOptions
		{
			get
			{
				return includeOptions;
			}
		}

		public bool UseByDefault
		{
			get
			{
				return useByDefault;
			}
		}


		public IReadOnlyList<PredefinedDirectoryObject> BaseObjects
		{
			get
			{
				return baseObjects;
			}
		}

		/// <remarks>
		/// Can be null.
		/// </remarks>
		public string[] Warnings { get => warnings; set => warnings = value; }

		#endregion Properties

		private readonly string id;
		private readonly ADM_REPORTSCOPETYPE_ENUM type;
		private readonly string title;
		private readonly string listItemText;

		private readonly DirectoryObjectReference specificBaseObject;
		private readonly bool useSpecificBaseObject;
		private readonly PredefinedDirectoryObject[] predefinedBaseObjects;
		private readonly bool allowSelectingBaseObject;
		private readonly SelectObjectParameters parametersForBaseObjectSelection;

		private readonly ReportScopeIncludeOptions includeOptions;
		private readonly bool useByDefault;
		private readonly PredefinedDirectoryObject[] baseObjects;
		/// <summary>
		/// The only field that can change after construction; a null value is allowed.
		/// </summary>
		private string[] warnings;
	}

	public class ReportScopeIncludeOptions
	{
		/// <summary>
		/// The properties have no setters, so Json.NET must call this constructor when it
		/// deserializes. It matches JSON property names to parameter names without regard to case.
		/// </summary>
		[JsonConstructor]
		public ReportScopeIncludeOptions(
			bool includeAllDescendants,
			bool allowChangeScope,
			string scopeTitle)
		{
			this.includeAllDescendants = includeAllDescendants;
			this.allowChangeScope = allowChangeScope;
			this.scopeTitle = scopeTitle;
		}

		#region Properties

		public bool IncludeAllDescendants
		{
			get
			{
				return includeAllDescendants;
			}
		}

		public bool AllowChangeScope
		{
			get
			{
				return allowChangeScope;
			}
		}

		public string ScopeTitle
		{
			get
			{
				return scopeTitle;
			}
		}

		#endregion Properties

		private readonly bool includeAllDescendants;
		private readonly bool allowChangeScope;
		private readonly string scopeTitle;
	}
}
