using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Helper class that contains contextual information about currently processing
	/// readonly <see cref="T:IADsPropertyList"/> operation.
	/// </summary>
	public class ReadPropertiesContext : PropertiesOperationContextBase
	{
		#region Data

		/// <summary>
		/// Keys are matched case-insensitively, as LDAP attribute names are.
		/// </summary>
		private readonly Dictionary<string, string> targetObjectRequestedProperties =
			new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> extendingObjectRequestedProperties =
			new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly bool allUserPropertiesAreRequested;
		/// <summary>
		/// Maps the LDAP attribute name to the name the caller requested, so results can be
		/// reported under the caller's spelling.
		/// </summary>
		private readonly Dictionary<string, string> explicitlyRequestedProperties;
		private AdmSearchResult targetObjectSearchResult;
		private AdmSearchResult extendingObjectSearchResult;

		#endregion

		#region Constructors

		internal ReadPropertiesContext(AdmObject targetObject, bool allUserPropertiesAreRequested,
			Dictionary<string, string> explicitlyRequestedProperties) : base(targetObject)
		{
			this.allUserPropertiesAreRequested = allUserPropertiesAreRequested;
			this.explicitlyRequestedProperties = explicitlyRequestedProperties;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the requested properties of the target object.
		/// </summary>
		/// <value>The target object requested properties.</value>
		public Dictionary<string, string> TargetObjectRequestedProperties
		{
			get
			{
				return targetObjectRequestedProperties;
			}
		}

		/// <summary>
		/// Gets the requested properties of the extending object.
		/// </summary>
		/// <value>The extending object requested properties.</value>
		public Dictionary<string, string> ExtendingObjectRequestedProperties
		{
			get
			{
				return extendingObjectRequestedProperties;
			}
		}

		/// <summary>
		/// Gets the target object search result.
		/// </summary>
		/// <value>The target object search result.</value>
		public AdmSearchResult TargetObjectSearchResult
		{
			get
			{
				return targetObjectSearchResult;
			}
			set
			{
				targetObjectSearchResult = value;
			}
		}

		/// <summary>
		/// Gets the extending object search result.
		/// </summary>
		/// <value>The extending object search result.</value>
		public AdmSearchResult ExtendingObjectSearchResult
		{
			get
			{
				return extendingObjectSearchResult;
			}
			set
			{
				extendingObjectSearchResult = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether all user defined attributes is requested.
		/// </summary>
		/// <value>
		/// <c>true</c> if all user defined attributes should be loaded; otherwise, <c>false</c>.
		/// </value>
		public bool AllUserPropertiesAreRequested
		{
			get
			{
				return allUserPropertiesAreRequested;
			}
		}

		/// <summary>
		/// Gets the explicitly requested properties
		/// </summary>
		/// <value>The explicitly requested properties.</value>
		public Dictionary<string, string> ExplicitlyRequestedProperties
		{
			get
			{
				return explicitlyRequestedProperties;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Creates <see cref="ReadPropertiesContext"/> for a specified <paramref name="targetObject"/> and
		/// a list of specified requested properties.
		/// </summary>
		public static ReadPropertiesContext CreateContext(AdmObject targetObject, string[] requestedProperties)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}
			bool allUserPropertiesAreRequested = false;
			Dictionary<string, string> explicitlyRequestedProperties =
				new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			// A null list means all properties were requested, the same as listing "*".
			if (requestedProperties == null)
			{
				allUserPropertiesAreRequested = true;
			}
			else
			{
				for (int i = 0; i < requestedProperties.Length; i++)
				{
					string propName = requestedProperties[i];
					// "*" sets the all-properties flag and is not added as a name; other names in
					// the same list are still recorded.
					if (propName == "*")
					{
						allUserPropertiesAreRequested = true;
					}
					else
					{
						// Different aliases of one attribute map to the same LDAP name; the first
						// requested spelling is kept and later duplicates are ignored.
						string ldapName = AdsiHelper.GetAttributeDescription(propName);
						if (!explicitlyRequestedProperties.ContainsKey(ldapName))
						{
							explicitlyRequestedProperties.Add(ldapName, propName);
						}
					}
				}
			}
			return new ReadPropertiesContext(targetObject, allUserPropertiesAreRequested,
				explicitlyRequestedProperties);
		}

		#endregion
	}
}
