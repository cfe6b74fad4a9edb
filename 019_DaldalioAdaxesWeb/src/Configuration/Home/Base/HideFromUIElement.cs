/*
 * A generic configuration element that pairs a required "value" attribute of any type with an
 * optional "hideFromUI" flag, which defaults to false.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home.Base {
	public class HideFromUIElement<TValue> : ConfigurationElement {
		private const string valuePropName = "value";
		private const string hideFromUIPropName = "hideFromUI";

		[ConfigurationProperty(valuePropName, IsRequired = true)]
		public TValue Value {
			get { return GetValue<TValue>(valuePropName); }
			set { this[valuePropName] = value; }
		}

		[ConfigurationProperty(hideFromUIPropName, DefaultValue = false, IsRequired = false)]
		public bool HideFromUI {
			get { return (bool)this[hideFromUIPropName]; }
			set { this[hideFromUIPropName] = value; }
		}

		/// <summary>
		/// When nothing is stored this returns default(T), for example null or 0. Casting a null
		/// object straight to a value type would throw.
		/// </summary>
		private T GetValue<T>(string valuePropName) {
			var value = this[valuePropName];
			if (value == null) {
				return default(T);
			}

			return (T)value;
		}
	}
}
