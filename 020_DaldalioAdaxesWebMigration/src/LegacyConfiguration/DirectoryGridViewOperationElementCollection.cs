using System;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
	/// <summary>
	/// Legacy operations on selected list rows in their configured order, keyed by operation name.
	/// </summary>
	public class DirectoryGridViewOperationElementCollection :
		ConfigurationElementCollection<string, DirectoryGridViewOperationElement>
	{
		protected override string ElementName
		{
			get { return "add"; }
		}

		protected override string GetElementKey(DirectoryGridViewOperationElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return element.OperationName;
		}

		/// <summary>
		/// Returns the operation named <paramref name="operationName"/>, or null when the list has none.
		/// </summary>
		public DirectoryGridViewOperationElement GetElement(string operationName)
		{
			return (DirectoryGridViewOperationElement)BaseGet(operationName);
		}
	}
}
