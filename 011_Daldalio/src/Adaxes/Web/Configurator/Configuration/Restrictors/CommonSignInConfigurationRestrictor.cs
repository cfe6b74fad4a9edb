/*
 * Limits the common sign-in configuration to the user object type and its configured username
 * properties, and refuses report generation for every report id.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using System;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Restrictors;

internal class CommonSignInConfigurationRestrictor : ConfigurationRestrictor
{
	public CommonSignInConfigurationRestrictor(CommonSignInConfiguration configuration)
	{
		// With no username properties, this constructor adds no object type or property.
		if (!configuration.SignInUsernameSettings.UsernameProperties.IsNullOrEmpty())
		{
			SchemaRestrictor.AddAllowedObjectType("user");
			SchemaRestrictor.AddAllowedProperties(configuration.SignInUsernameSettings.UsernameProperties);
		}
	}

	public override bool IsReportGenerationAllowed(Guid reportId)
	{
		return false;
	}
}
