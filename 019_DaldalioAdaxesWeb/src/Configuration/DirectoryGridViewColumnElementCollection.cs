using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Legacy list columns in their configured order, keyed by property name.
	/// </summary>
	public class DirectoryGridViewColumnElementCollection :
		ConfigurationElementCollection<string, DirectoryGridViewColumnElement>
	{
		protected override string ElementName
		{
			get { return "add"; }
		}

		protected override string GetElementKey(DirectoryGridViewColumnElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			return element.PropertyName;
		}
	}
}
