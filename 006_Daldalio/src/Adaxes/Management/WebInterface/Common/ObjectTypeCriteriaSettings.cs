/*
 * Holds one object type's criteria settings: a type name, an enabled flag and criteria, read and
 * written as XML attributes and an element, and copied to and from the web interface DTO.
 */
#nullable disable
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	public class ObjectTypeCriteriaSettings
	{
		public ObjectTypeCriteriaSettings()
		{
		}

		[XmlAttribute("type")]
		public string Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

		[XmlElement("criteria", Namespace = "http://daldalio.com/adaxes")]
		public CriteriaItemSettings Criteria
		{
			// Created empty on first read, so this getter never returns null; after that read,
			// XmlSerializer also writes a criteria element.
			get { return (criteria ?? (criteria = new CriteriaItemSettings())); }
			set { criteria = value; }
		}

		#region Fields

		private string type;
		private CriteriaItemSettings criteria;
		/// <summary>
		/// New instances are enabled until XML or FromDto sets false.
		/// </summary>
		private bool enabled = true;

		#endregion Fields

		#region WebInterfaceConfiguration type in TypeScript

		public ObjectTypeCriteriaSettingsDto ToDto()
		{
			return new ObjectTypeCriteriaSettingsDto()
			{
				Type = Type,
				Enabled = Enabled,
				Criteria = Criteria?.ToDto()
			};
		}

		public void FromDto(ObjectTypeCriteriaSettingsDto dto)
		{
			Type = dto.Type;
			Enabled = dto.Enabled;
			// Type and Enabled are always overwritten, but a DTO without criteria leaves the
			// current criteria unchanged.
			if (dto.Criteria != null)
			{
				if (Criteria == null) { Criteria = new CriteriaItemSettings(); }
				Criteria.FromDto(dto.Criteria);
			}
		}

		#endregion WebInterfaceConfiguration type in TypeScript
	}
}
