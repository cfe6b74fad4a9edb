/*
 * Settings for a directory object type selector: the allowed object types, whether the selector is
 * visible, and a search-by-default flag, mapped to XML attributes and elements and to a DTO.
 */
using System;
using System.Xml.Serialization;
using System.Linq;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	public class SearchObjectType
	{
		private string[] objectTypes;
		private bool visible;
		private bool searchByDefault;

		public SearchObjectType() { }

		public SearchObjectType(string[] objectTypes, bool visible, bool searchByDefault)
		{
			// The constructor stores the caller's array as given, without the filtering the
			// property setter applies.
			this.objectTypes = objectTypes;
			this.visible = visible;
			this.searchByDefault = searchByDefault;
		}

		/// <summary>
		/// Is Directory Object Type selector visible.
		/// </summary>
		[XmlAttribute("visible")]
		public bool Visible
		{
	        get
			{
		        return this.visible;
	        }
	        set
			{
		        this.visible = value;
	        }
        }

		/// <summary>
		/// Allowed object types to search for.
		/// </summary>
		[XmlArray("objectTypes", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add")]
		public string[] DirectoryObjectTypes
		{
			get
			{
				// Returns a copy, so changes to the returned array do not alter the settings. A
				// null field reads as an empty array, so ToDto never sends null.
				return this.objectTypes != null ? (string[])this.objectTypes.Clone() : [];
			}
			set
			{
				// Null and empty names are dropped on assignment, so ["user", "", null] is stored
				// as ["user"]; a null value stays null.
				this.objectTypes = value != null ? value.Where(item => !string.IsNullOrEmpty(item)).ToArray() : null;
			}
		}

		/// <summary>
		/// Are searhing settings by default.
		/// </summary>
		[XmlAttribute("searchByDefault")]
		public bool SearchByDefault
		{
			get
			{
				return this.searchByDefault;
			}
			set
			{
				this.searchByDefault = value;
			}
		}

		public SearchObjectTypeDto ToDto()
		{
			return new SearchObjectTypeDto
					{
						ObjectTypes = DirectoryObjectTypes,
						Visible = Visible,
						Default = SearchByDefault,
					};
		}

		public void FromDto(SearchObjectTypeDto dto)
		{
			DirectoryObjectTypes = dto.ObjectTypes;
			Visible = dto.Visible;
			SearchByDefault = dto.Default;
		}
	}
}
