using System;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap.Filter;
using Daldalio.Adaxes.Web.Core.Directory.Schema;

namespace Daldalio.Adaxes.Utils.FilterDescription
{
	/// <summary>
	/// Provides LDAP filter description context for searching.
	/// </summary>
	internal class CriteriaFilterDescriptionContext : IFilterDescriptionContext
	{
		#region Member variables

		private IDirectorySchema directorySchema;
		private readonly INtdsServiceSchema ntdsServiceSchema;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="CriteriaFilterDescriptionContext"/> class.
		/// </summary>
		public CriteriaFilterDescriptionContext(IDirectorySchema directorySchema, INtdsServiceSchema ntdsServiceSchema)
		{
			this.directorySchema = directorySchema;
			this.ntdsServiceSchema = ntdsServiceSchema;
		}

		#endregion

		#region IFilterDescriptionContext members

		/// <summary>Gets the NTDS service schema for descriptions of filters referencing the defaultNamingContext, grandParentID, parent, rDNAttID and systemPossibleSuperiors attributes. </summary>
		/// <returns>The NTDS service schema.</returns>
		public INtdsServiceSchema GetNtdsServiceSchema()
		{
			return ntdsServiceSchema;
		}

		/// <summary>Gets the display name (localized name) of a property with the specified LDAP name.</summary>
		/// <returns>The display name of a property with the specified LDAP name.</returns>
		/// <param name="propertyName">The LDAP name of a property.</param>
		/// <param name="objectTypes">Object types the property may apply to.</param>
		public string GetPropertyDisplayName(string propertyName, string[] objectTypes)
		{
			// With no object types the display name is looked up without a type, so the name is
			// not tied to any class.
			if (objectTypes.IsNullOrEmpty())
			{
				return directorySchema.GetPropertyDisplayName(propertyName, null);
			}
			if (objectTypes.Length == 1)
			{
				return directorySchema.GetPropertyDisplayName(propertyName, objectTypes[0]);
			}
			// With several types a single name is shown only if every type gives the same one,
			// compared ignoring case; any disagreement falls back to the type-independent name.
			string displayName = null;
			var comparer = StringComparer.OrdinalIgnoreCase;
			foreach (string objectType in objectTypes)
			{
				string otDisplayName = directorySchema.GetPropertyDisplayName(propertyName, objectType);
				// A null or empty name from one type is replaced by the next type's name, so types
				// that give no name do not force the fallback.
				if (string.IsNullOrEmpty(displayName))
				{
					displayName = otDisplayName;
				}
				else
				{
					if (!comparer.Equals(displayName, otDisplayName))
					{
						return directorySchema.GetPropertyDisplayName(propertyName, null);
					}
				}
			}
			// Null or empty here only when every type gave no name.
			return displayName;
		}

		/// <summary>Gets a localization context for the current request.</summary>
		/// <returns>A localization context for the current request.</returns>
		public LocalizationContext GetLocalizationContext()
		{
			return LocalizationContext.Current;
		}

		#endregion
	}
}
