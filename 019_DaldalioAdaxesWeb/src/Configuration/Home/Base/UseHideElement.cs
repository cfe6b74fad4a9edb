/*
 * Adds an optional "useValue" flag, default false, to the value-and-hide element, so one element
 * carries all three settings.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home.Base {
	public class UseHideElement<TValue> : HideFromUIElement<TValue> {
		private const string useValuePropName = "useValue";

		[ConfigurationProperty(useValuePropName, DefaultValue = false, IsRequired = false)]
		public bool UseValue {
			get { return (bool)this[useValuePropName]; }
			set { this[useValuePropName] = value; }
		}
	}
}
