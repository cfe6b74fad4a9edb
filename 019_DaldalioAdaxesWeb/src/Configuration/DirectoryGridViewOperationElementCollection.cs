using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// The operations of the object lists ("operations" of the directoryGridView element), keyed by
	/// operation name.
	/// </summary>
	public class DirectoryGridViewOperationElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new DirectoryGridViewOperationElement();
		}

		protected override Object GetElementKey(ConfigurationElement element)
		{
			return ((DirectoryGridViewOperationElement)element).OperationName;
		}

		public void Add(DirectoryGridViewOperationElement element)
		{
			BaseAdd(element);
		}

		public void Clear()
		{
			BaseClear();
		}

		/// <summary>
		/// Returns the operation of the given name, or null when the lists have none of that name.
		/// </summary>
		public DirectoryGridViewOperationElement GetElement(String operationName)
		{
			return (DirectoryGridViewOperationElement)BaseGet(OperationNames.GetNormalizedOperationName(operationName));
		}
	}
}
