#region Using directives

using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// Holds the default message text and whether it overrides what the user types.
	/// </summary>
	public class SendSmsHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName { get { return "sendSms"; } }

		/// <summary>
		/// Gets or sets default text for sending.
		/// </summary>
		/// <value>The default text.</value>
		[ConfigurationProperty("defaultText", DefaultValue = "")]
		public string DefaultText {
			get { return (string)this["defaultText"]; }
			set { this["defaultText"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether default message should be always used instead of any user-entered.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if default text is forced to be used, <c>false</c> otherwise.
		/// </value>
		[ConfigurationProperty("forceUseDefaultText", DefaultValue = false)]
		public bool ForceUseDefaultText {
			get { return (bool)this["forceUseDefaultText"]; }
			set { this["forceUseDefaultText"] = value; }
		}

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new SendSmsHomeAction(this, context);
		}
	}
}
