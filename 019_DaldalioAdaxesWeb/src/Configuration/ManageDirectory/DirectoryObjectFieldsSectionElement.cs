/*
 * Section of directory object fields with the tag fieldsSection. Its fields come either as child
 * elements of the default collection or from a comma-separated fields attribute, which the
 * unrecognized-attribute hook turns into field elements.
 */
using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	/// <summary>
	/// Represents element FieldsSection of Daldalio.Adaxes.Web.ObjectControlDesigner.config.
	/// </summary>
	public class DirectoryObjectFieldsSectionElement : DirectoryObjectSectionElement
	{
		private const string FieldsAttributeName = "fields";

		protected override bool OnDeserializeUnrecognizedAttribute(string name, string value)
		{
			// The comparison is ordinal, so only the exact lowercase name fields is handled here;
			// other names go to the base.
			if (StringComparer.Ordinal.Equals(name, FieldsAttributeName))
			{
				if (string.IsNullOrEmpty(value) == false)
				{
					// Example: fields="a,b" clears the collection and adds fields built from a and
					// b; pieces are not trimmed, so "a, b" gives " b", and an empty value leaves
					// the collection unchanged while still being accepted.
					var sepFields = value.Split(",".ToCharArray());
					SectionFields.Clear();
					foreach (var s in sepFields)
					{
						var field = new DirectoryObjectFieldElement(s);
						SectionFields.Add(field);
					}
				}

				return true;
			}

			return base.OnDeserializeUnrecognizedAttribute(name, value);
		}

		public override string ElementName
		{
			get 
			{ 
				return "fieldsSection"; 
			}
		}

		#region ConfigurationProperty

		/// <summary>
		/// Gets the user section fields collection.
		/// </summary>
		[ConfigurationProperty("", IsDefaultCollection = true)]
		[ConfigurationCollection(typeof(DirectoryObjectFieldElementCollection))]
		public DirectoryObjectFieldElementCollection SectionFields
		{
			get
			{
				return (DirectoryObjectFieldElementCollection)this[""];
			}
		}
		#endregion
	}
}
