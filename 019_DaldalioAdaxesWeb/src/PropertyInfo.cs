using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web
{
	namespace ManageDirectory
	{
		/// <summary>
		/// Provides property information.
		/// </summary>
		public class PropertyInfo
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="PropertyInfo"/> class.
			/// </summary>
			/// <param name="name">The property name.</param>
			/// <param name="schemaInfo">The property schema information.</param>
			public PropertyInfo(string name, PropertySchemaInfo schemaInfo)
			{
				// The name check runs before the schema check, so a bad name is reported first.
				ExceptionHelper.FormatMessage(name, "name");

				if (schemaInfo == null)
				{
					throw new ArgumentNullException("schemaInfo");
				}

				// Name and schema are fixed for the life of the object; only the flags, pattern
				// item and value lists change.
				this.name = name;
				this.schemaInfo = schemaInfo;
			}

			/// <summary>
			/// Gets or sets a value indicating whether property is editable.
			/// </summary>
			/// <value><c>true</c> if property is editable; otherwise, <c>false</c>.</value>
			public bool Editable
			{
				get { return editable; }
				set { editable = value; }
			}
			private bool editable;


			/// <summary>
			/// Gets or sets a value indicating whether this <see cref="PropertyInfo"/> is modified.
			/// </summary>
			/// <value><c>true</c> if modified; otherwise, <c>false</c>.</value>
			public bool IsModified
			{
				get { return isModified; }
				set { isModified = value; }
			}
			private bool isModified;


			/// <summary>
			/// Gets the property name.
			/// </summary>
			public string Name
			{
				get { return name; }
			}
			private readonly string name;


			/// <summary>
			/// Gets the property schema information.
			/// </summary>
			public PropertySchemaInfo SchemaInfo
			{
				get { return schemaInfo; }
			}
			private readonly PropertySchemaInfo schemaInfo;


			/// <summary>
			/// Gets or sets the property pattern item.
			/// </summary>
			public PropertyPatternItemInfo PropertyPatternItemInfo
			{
				get { return propertyPatternItemInfo; }
				set { propertyPatternItemInfo = value; }
			}
			private PropertyPatternItemInfo propertyPatternItemInfo;

			/// <summary>
			/// Gets a value indicating whether corresponding property must be specified.
			/// </summary>
			public bool Required
			{
				get
				{
					// A property counts as required when the schema requires it, when it is the
					// RDN attribute, or when the attached pattern item demands it; a null pattern
					// item adds nothing.
					return SchemaInfo.Required ||
						SchemaInfo.IsRdnType ||
						(propertyPatternItemInfo != null && propertyPatternItemInfo.IsPropertyRequired);
				}

			}


			/// <summary>
			/// Gets the collection of property values.
			/// </summary>
			public IList<object> Values
			{
				get
				{
					// Both value lists are created lazily on first access, so callers never see
					// null and an untouched property allocates nothing.
					if (values == null)
					{
						// Capacity 3 is only an initial size; multivalued properties grow past it
						// as needed.
						values = new List<object>(3);
					}
					return values;
				}
			}
			private List<object> values;

			/// <summary>
			/// Gets the collection of the current object's property original values.
			/// </summary>
			public IList<object> OriginalValues
			{
				get
				{
					// OriginalValues is a separate list from Values, so edits to Values leave it
					// as it was.
					if (originalValues == null)
					{
						originalValues = new List<object>(3);
					}
					return originalValues;
				}
			}
			private List<object> originalValues;
		}
	}
}
