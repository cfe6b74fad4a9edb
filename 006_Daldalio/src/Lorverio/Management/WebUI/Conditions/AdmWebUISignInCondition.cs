/*
 * Base class for sign-in conditions: subclasses supply the condition type and the check against an
 * access token, and the explicit interface method forwards to that check. Each condition's GUID is
 * created on first read and then kept, unless deserialization assigns one.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Management.WebUI.Conditions
{
	public abstract class AdmWebUISignInCondition : AdmWebUIConfigurationSettingsContainer, IAdmWebUISignInCondition, IWebUISignInCondition
	{
		internal const string IdAttrName = "id";

		private Guid? id;

		public abstract ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType { get; }
		internal abstract bool IsConditionMet(AccessToken accessToken);


		public string Id
		{
			// Formats the identifier as hyphenated digits without braces, creating it first if
			// none exists yet.
			get { return IdInternal.ToString("D", CultureInfo.InvariantCulture); }
		}

		bool IWebUISignInCondition.IsConditionMet(AccessToken accessToken)
		{
			return IsConditionMet(accessToken);
		}


		[XmlAttribute("id")]
		public Guid IdInternal
		{
			get
			{
				if (!this.id.HasValue)
				{
					this.id = Guid.NewGuid();
				}
				return this.id.Value;
			}
			set { this.id = value; }
		}
	}
}
