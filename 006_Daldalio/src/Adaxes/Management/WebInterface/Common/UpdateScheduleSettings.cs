/*
 * Settings for a schedule section: visibility, a read-only flag and a default recurrence pattern.
 * The XML serializer skips the pattern property itself. Instead, the pattern passes through
 * DefaultValueElement, which writes it by hand inside a defaultValue wrapper and reads it back the
 * same way. The DTO methods convert the pattern with AdmRecurrencePattern's own DTO helpers.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	public class UpdateScheduleSettings
	{
		private bool isVisible;
		private bool isReadOnly;
        private AdmRecurrencePattern defaultValue;

		public UpdateScheduleSettings(){}

		public UpdateScheduleSettings(bool isVisible, bool isReadOnly, AdmRecurrencePattern defaultValue)
		{
			this.isVisible = isVisible;
			this.isReadOnly = isReadOnly;
			this.defaultValue = defaultValue;
		}

		/// <summary>
		/// Gets or sets value indicating whether schedule section should be visible.
		/// </summary>
		[XmlAttribute("isVisible")]
		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				isVisible = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether schedule section should be readonly.
		/// </summary>
		[XmlAttribute("isReadOnly")]
		public bool IsReadOnly
		{
			get
			{
				return isReadOnly;
			}
			set
			{
				isReadOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets default value for schedule.
		/// </summary>
		[XmlIgnore]
		public IAdmRecurrencePattern DefaultValue
		{
			// Reading creates an empty pattern on first access, so after any read the XML getter
			// no longer returns null. The setter's cast requires an AdmRecurrencePattern.
			get { return this.defaultValue ??= new AdmRecurrencePattern(); }
			set { this.defaultValue = (AdmRecurrencePattern)value; }
		}

		/// <summary>
		/// Contains serialized AdmRecurrencePattern
		/// </summary>
		[XmlElement("defaultValueContainer", Namespace = AdaxesXml.NamespaceUri)]
		public XElement DefaultValueElement
		{
			get
			{
				// Only the raw field is checked, so a pattern that was never set or read is left
				// out of the XML.
				if (this.defaultValue == null)
				{
					return null;
				}

				using (MemoryStream stream = new MemoryStream())
				{
					// CloseOutput false keeps the MemoryStream open after the writer is disposed,
					// so it can be rewound and loaded below.
					XmlWriterSettings settings = new XmlWriterSettings
						{
							CloseOutput = false,
							OmitXmlDeclaration = true
						};

					// The writer must be disposed before loading, so that buffered output reaches
					// the stream.
					using (XmlWriter writer = XmlWriter.Create(stream, settings))
					{
						writer.WriteStartElement("defaultValue", AdaxesXml.NamespaceUri);
						XmlSerializationHelper.SerializeObject(this.defaultValue, writer, false);
						writer.WriteEndElement();
					}

					stream.Flush();
					stream.Seek(0, SeekOrigin.Begin);
					// The element returned is the defaultValue wrapper, which the serializer
					// places inside defaultValueContainer.
					return XElement.Load(stream);
				}
			}
			set
			{
				// A null element leaves the current pattern unchanged instead of clearing it.
				if (value == null)
				{
					return;
				}

				using (MemoryStream stream = new MemoryStream())
				{
					value.Save(stream);
					stream.Seek(0, SeekOrigin.Begin);

					XmlReaderSettings settings = new XmlReaderSettings
						{
							IgnoreComments = true,
							IgnoreProcessingInstructions = true
						};
				
					using (XmlReader reader = XmlReader.Create(stream, settings))
					{
						// MoveToContent skips any leading non-content nodes so the reader sits on
						// the first element before deserializing.
						reader.MoveToContent();
						this.defaultValue = (AdmRecurrencePattern)XmlSerializationHelper.DeserializeObject(reader, false);
						reader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Reading DefaultValue here creates an empty pattern if none exists, so the DTO always
		/// carries one.
		/// </summary>
		public UpdateScheduleSettingsDto ToDto()
		{
			return new UpdateScheduleSettingsDto
						{
							Visible = IsVisible,
							ReadOnly = IsReadOnly,
							DefaultValue = AdmRecurrencePattern.ToDto(DefaultValue, null),
						};
		}

		public void FromDto(UpdateScheduleSettingsDto dto)
		{
			IsReadOnly = dto.ReadOnly;
			IsVisible = dto.Visible;
            if (dto.DefaultValue != null)
            {
                // The existing pattern is updated in place, or a new one is made when none exists;
                // a null DTO pattern leaves the current one untouched.
                var tempPattern = this.defaultValue ?? new AdmRecurrencePattern();
                tempPattern.FromDto(dto.DefaultValue, null);
                DefaultValue = tempPattern;
            }
		}
	}
}
