/*
 * Builds the operation permissions used when objects are created or modified through the REST API,
 * starting from the web interface configuration. Most grants are widened to every object type
 * listed in the configuration's browsing filter rather than narrowed per operation. The Add to
 * Group, Copy and Exchange properties operations are overridden to grant nothing here. The
 * constructor runs the operation handlers first and then marks each browsing-filter type as
 * readable.
 */
using System;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	/// <summary>
	/// Represents the restrictor that is applied to the web app configuration that is used to create or modify objects via the REST API.
	/// </summary>
	public class RestApiConfigurationRestrictor : AppConfigurationRestrictor
	{
		/// <summary>
		/// Constructs new instance.
		/// </summary>
		/// <param name="configuration">The configuration to restrict.</param>
		public RestApiConfigurationRestrictor(WebInterfaceConfiguration configuration)
		{
			if (configuration == null)
				throw new ArgumentNullException(nameof(configuration));

			// Handlers below receive this same configuration, so its browsing filter must already
			// be populated.
			InitFromOperations(configuration.Operations, configuration);

			// in case a certain object type is not presented in any operation restrictions
			foreach (var type in configuration.BrowsingFilter.ObjectTypes)
			{
				// Covers types that no operation granted anything for, so they still remain
				// readable.
				AddReadableObjectType(type.ObjectType);
			}
		}

		/// <inheritdoc/>
		protected override void InitFromAddMemberOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
				throw new ArgumentNullException(nameof(operation));
			if (configuration == null)
				throw new ArgumentNullException(nameof(configuration));

			base.InitFromAddMemberOperation(operation, configuration);

			// Granting Add Member also grants Remove Member.
			RemoveMember.SetIsAllowed();
		}

		/// <inheritdoc/>
		protected override void InitFromAddToGroupOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration) { }

		/// <inheritdoc/>
		protected override void InitFromCopyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration) { }

		/// <inheritdoc/>
		protected override void InitFromCreateOperation(CreateOperationDto operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
				throw new ArgumentNullException(nameof(operation));
			if (configuration == null)
				throw new ArgumentNullException(nameof(configuration));

			// Otherwise only the operation's own type list applies, even if it is empty.
			if (operation.AllowSpecificTypesOnly == false)
			{
				foreach (var type in configuration.BrowsingFilter.ObjectTypes)
				{
					Create.AddAllowedType(type.ObjectType);
				}
				return;
			}

			foreach (string type in operation.SpecificObjectTypes)
			{
				Create.AddAllowedType(type);
			}
		}

		/// <inheritdoc/>
		protected override void InitFromModifyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
				throw new ArgumentNullException(nameof(operation));
			if (configuration == null)
				throw new ArgumentNullException(nameof(configuration));

			foreach (var type in configuration.BrowsingFilter.ObjectTypes)
			{
				// This grants every property of the type, not a chosen list.
				Modify.AllowAllPropertiesModification(type.ObjectType);

				// For example, "inetOrgPerson" counts as a user here, so it also gets the Office
				// 365 flag. Its three Office 365 properties are added explicitly.
				if (IsUser(type.ObjectType))
					Modify.SetIsO365PropertiesModificationAllowed(type.ObjectType);
			}
		}

		/// <inheritdoc/>
		protected override void InitFromEditExchangePropertiesConfiguration(EditExchangePropertiesOperationDto operation, WebInterfaceConfiguration configuration) { }

		/// <inheritdoc/>
		protected override void InitFromRenameOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
		{
			if (operation == null)
				throw new ArgumentNullException(nameof(operation));
			if (configuration == null)
				throw new ArgumentNullException(nameof(configuration));

			foreach (var type in configuration.BrowsingFilter.ObjectTypes)
			{
				// Renaming is treated as permission to modify only the "name" property of each
				// browsing-filter type.
				Modify.AllowPropertiesModification(type.ObjectType, new[] { "name" });
			}
		}

		private static bool IsUser(string objectType)
		{
			// Ordinal, case-insensitive match, so "User" and "INETORGPERSON" also qualify.
			return StringComparer.OrdinalIgnoreCase.Equals(objectType, "user") ||
				StringComparer.OrdinalIgnoreCase.Equals(objectType, "inetOrgPerson");
		}

		private static bool IsGroup(string objectType)
		{
			return StringComparer.OrdinalIgnoreCase.Equals(objectType, "group");
		}
	}
}
