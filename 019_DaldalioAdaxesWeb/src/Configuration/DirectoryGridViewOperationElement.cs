/*
 * Reads and writes one object-list operation: the inherited display settings, a normalized
 * operation name that keys it in its collection, per-list overrides, and an optional parameters
 * object whose concrete class is named in the file. The parameters live in a plain field rather
 * than a declared configuration property. The class therefore handles their reading, writing,
 * change detection and unmerging itself.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using Daldalio.Adaxes.Web.Resources;
using Strings = Daldalio.Adaxes.Web.Resources.Strings;
using System.Xml;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Configuration
{
	[DebuggerDisplay("OperationName: {OperationName}, DisplayedInMoreActions: {DisplayedInMoreActions}, Visible: {Visible}")]
	public class DirectoryGridViewOperationElement : DirectoryGridViewOperationBaseElement
	{
		/// <summary>
		/// Filled from the file by OnDeserializeUnrecognizedElement or by the Parameters setter;
		/// while null, SerializeElement writes no parameters element.
		/// </summary>
		OperationParametersBaseElement parameters;
		bool isParametersChanged;

		/// <summary>
		/// Type name taken from the type attribute of the parameters element; CreateDefault
		/// resolves it to the class to create.
		/// </summary>
		string parametersTypeName;
		const string TypeAttributeName = "type";
		const string ParametersElementName = "parameters";

		/// <summary>
		/// The base class tracks only declared properties, so the parameters need these two checks:
		/// whether the object was replaced, or whether it was changed inside.
		/// </summary>
		protected override bool IsModified()
		{
			if (isParametersChanged)
			{
				return true;
			}
			if (Parameters != null && Parameters.IsParametersModified())
			{
				return true;
			}

			return base.IsModified();
		}

		protected override bool OnDeserializeUnrecognizedElement(string elementName, XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			if (StringComparer.Ordinal.Equals(elementName, ParametersElementName))
			{
				parametersTypeName = reader.GetAttribute(TypeAttributeName) ?? string.Empty;
				try
				{
					// The field is replaced only after the new object has read the whole element,
					// so a failure leaves the earlier parameters in place and is rethrown as a
					// configuration error carrying the inner message.
					OperationParametersBaseElement newParams = CreateDefault();
					newParams.Deserialize(reader);
					this.parameters = newParams;
				}
				catch (Exception exc)
				{
					CreateDefault();
					throw new ConfigurationErrorsException
						(String.Format(CultureInfo.CurrentCulture, Strings.InvalidToDeserializeOperationParameters, exc.Message), exc);
				}
				// Returning true tells the base reader that this element was consumed.
				return true;
			}
			else
			{
				return base.OnDeserializeUnrecognizedElement(elementName, reader);
			}
		}

		private OperationParametersBaseElement CreateDefault()
		{
			Type parametersType = Type.GetType(parametersTypeName, true);
			if (parametersType == null)
			{
				throw new InvalidOperationException("parameters Type");
			}
			else
			{
				// The named type needs a public parameterless constructor, and the cast fails
				// unless it derives from OperationParametersBaseElement.
				return (OperationParametersBaseElement)Activator.CreateInstance(parametersType);
			}
		}

		protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
		{
			// A null writer only asks whether anything would be written; present parameters make
			// the answer true without writing them.
			var retValue = base.SerializeElement(writer, serializeCollectionKey);
			if (this.parameters != null)
			{
				if (writer != null)
				{
					writer.WriteStartElement(ParametersElementName);
					this.parameters.Serialize(writer);
					writer.WriteEndElement();
				}
				retValue = true;
			}
			return retValue;
		}

		protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode)
		{
			base.Unmerge(sourceElement, parentElement, saveMode);
			// The base Unmerge copies only declared properties, so the parameters reference is
			// taken over from the source element.
			this.parameters = ((DirectoryGridViewOperationElement)sourceElement).parameters;
		}

		[ConfigurationProperty("operationName", IsRequired = true)]
		public string OperationName
		{
			get
			{
				// Reads and writes both go through the same normalization, and the collection keys
				// elements by this getter, so stored keys and GetElement lookups agree.
				return OperationNames.GetNormalizedOperationName((string)this["operationName"]);
			}

			set
			{
				this["operationName"] = OperationNames.GetNormalizedOperationName(value);
			}
		}

		[ConfigurationProperty("overrides")]
		public DirectoryGridViewOperationOverrideElementCollection Overrides
		{
			get
			{
				return ((DirectoryGridViewOperationOverrideElementCollection)(base["overrides"]));
			}
		}


		public OperationParametersBaseElement Parameters
		{
			get
			{
				return this.parameters;
			}
			set
			{
				// Sets the flag even when the same object is assigned again, so IsModified then
				// reports true.
				this.isParametersChanged = true;
				this.parameters = value;
			}
		}

	}
}
