using System;
using System.Configuration;
using System.Linq;

using Daldalio.Adaxes.Web.Configuration.ResetPassword;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
	/// <summary>
	/// Parameters for ResetPassword operation. There are two modes:
	/// (default is true) values are taken from the default reset password parameters, or
	/// values can be set regardless of them.
	/// </summary>
	public sealed class ResetPasswordHomeActionParametersElement: Daldalio.Adaxes.Web.Configuration.ResetPassword.ResetPasswordParametersElement
	{
		private const string useDefaultPropName = "default";

		/// <summary>
		/// The configuration attribute is named "default". When it is absent, UseDefault reads
		/// true.
		/// </summary>
		[ConfigurationProperty(useDefaultPropName, IsRequired = false, DefaultValue = true)]
		public bool UseDefault
		{
			get
			{
				return (Boolean)base[useDefaultPropName];
			}
			set
			{
				base[useDefaultPropName] = value;
			}
		}
	}
}
