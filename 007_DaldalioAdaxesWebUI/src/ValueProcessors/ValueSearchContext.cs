namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	using System;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Contains context information for the DN of the directory object
	/// editor <see cref="PersistentObjects.AdmObject">AdmObject</see>.
	/// </summary>
	public class ValueSearchContext
	{
		/// <summary>
		/// Creates <see cref="ValueSearchContext">ValueSearchContext</see>
		/// with the specified object types and domain, in which the object is
		/// located.
		/// </summary>
		/// <param name="objectTypes">Types of the object, whose DN must be valid
		/// according to this context.</param>
		/// <param name="baseObjectDomain">Domain, in which the base object is located.</param>
		/// <exception cref="ArgumentNullException">Thrown if
		/// <paramref name="objectTypes"/> equals to <c>null</c>.</exception>
		public ValueSearchContext(string baseObjectDomain, ICollection<string> objectTypes)
		{
			// A null baseObjectDomain is allowed; only the type list is required.
			if (objectTypes == null)
			{
				throw new ArgumentNullException("objectTypes");
			}

			this.baseObjectDomain = baseObjectDomain;
			// Copied so later changes to the caller's collection do not affect this context.
			this.objectTypes = new List<string>(objectTypes);
		}

		/// <summary>
		/// Gets domain, in which the base object is located.
		/// </summary>
		public string BaseObjectDomain
		{
			get
			{
				return this.baseObjectDomain;
			}
		}

		/// <summary>
		/// Gets the collection, containing types of the object, whose
		/// DN must be valid for this context.
		/// </summary>
		public ICollection<string> ObjectTypes
		{
			get
			{
				// A read-only wrapper, so callers cannot change the types through this property.
				return this.objectTypes.AsReadOnly();
			}
		}

		private readonly string baseObjectDomain;
		private readonly List<string> objectTypes;
	}
}
