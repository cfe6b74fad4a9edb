using System;
using System.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Represents collection of exchange server names and theirs remoting settings
	/// </summary>
	public class ExchangePowerShellServerSettingsElementCollection : ConfigurationElementCollection
	{
		/// <summary>
		/// Clears (removes) all elements
		/// </summary>
		public void Clear()
		{
			BaseClear();
		}

		/// <summary>
		/// Adds specified configuration element to collection
		/// </summary>
		/// <param name="itemConfigElement"></param>
		public void Add(ExchangePowerShellServerSettingsElement itemConfigElement)
		{
			if (itemConfigElement == null)
				throw new ArgumentNullException(nameof(itemConfigElement));

			// BaseAdd uses GetElementKey to find the key.
			BaseAdd(itemConfigElement);
		}

		/// <summary>
		/// Creates new Exchange Server Remoting settings element instance
		/// </summary>
		/// <returns></returns>
		protected override ConfigurationElement CreateNewElement()
		{
			return new ExchangePowerShellServerSettingsElement();
		}

		/// <summary>
		/// Returns the key of specified <see cref="ConfigurationElement"/> 
		/// </summary>
		/// <param name="element">The child element to retrieve the key of</param>
		/// <returns></returns>
		protected override object GetElementKey(ConfigurationElement element)
		{
			if (element == null)
				throw new ArgumentNullException(nameof(element));

			// Uses the server name as the key, so GetRemotingSettings looks up by server name.
			return ((ExchangePowerShellServerSettingsElement)element).ServerName;
		}
	}
}
