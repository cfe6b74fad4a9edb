/*
 * Gives the custom command operation collection a serializable form: a default enabled flag as an
 * attribute, plus one add element for each operation.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	public class CustomCommandOperationCollectionDocument
	{
		private CustomCommandOperation[] customCommandOperations;
		private bool defaultEnabledState;

		public CustomCommandOperationCollectionDocument()
		{
		}

		public CustomCommandOperationCollectionDocument(CustomCommandOperation[] customCommandOperations, bool defaultEnabledState)
		{
			this.customCommandOperations = customCommandOperations;
			this.defaultEnabledState = defaultEnabledState;
		}

		[XmlAttribute("defaultEnabledState")]
		public bool DefaultEnabledState
		{
			get { return defaultEnabledState; }
			set { defaultEnabledState = value; }
		}

		[XmlElement("add", Type = typeof(CustomCommandOperation))]
		public CustomCommandOperation[] CustomCommandOperations
		{
			// Returns an empty array instead of null, so callers can enumerate the operations
			// after deserialization without a null check.
			get { return customCommandOperations ?? Array.Empty<CustomCommandOperation>(); }
			set { customCommandOperations = value; }
		}
	}
}
