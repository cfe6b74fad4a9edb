using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Provides information for <see cref="AdmObject.RefreshProperties"/> event
	/// </summary>
	public class RefreshPropertiesEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RefreshPropertiesEventArgs"/> class.
		/// </summary>
		/// <param name="allUserPropertiesAreRequested">
		///	if set to <c>true</c>, all user defined attributes should be loaded.
		/// </param>
		/// <param name="explicitlyRequestedProperties">The explicitly requested properties.</param>
		/// <exception cref="ArgumentNullException"><i>explicitlyRequestedProperties</i> is <i>null</i>.</exception>
		public RefreshPropertiesEventArgs(bool allUserPropertiesAreRequested,
			ICollection<string> explicitlyRequestedProperties)
		{
			if (explicitlyRequestedProperties == null)
			{
				throw new ArgumentNullException("explicitlyRequestedProperties");
			}
			this.allUserPropertiesAreRequested = allUserPropertiesAreRequested;
			// The set is copied, so later changes to the caller's collection do not affect these
			// arguments; duplicates that differ only in case merge.
			this.explicitlyRequestedProperties = new HashSet<string>(explicitlyRequestedProperties,
				StringComparer.OrdinalIgnoreCase);
		}

		#endregion

		#region Public properties

		private readonly bool allUserPropertiesAreRequested;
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

		private readonly HashSet<string> explicitlyRequestedProperties;
		/// <summary>
		/// Gets the explicitly requested properties.
		/// </summary>
		/// <value>The explicitly requested properties.</value>
		public HashSet<string> ExplicitlyRequestedProperties
		{
			get
			{
				return explicitlyRequestedProperties;
			}
		}

		#endregion
	}
}
