/*
 * Migrates the reset password operation after the base migration. The password reset parameters
 * come from the grid view element, and the custom message comes from the section's password
 * management settings. Each goes through a dedicated migrator that fills an object read from the
 * target, which is then assigned back. SetDefaultsCore resets both through the same migrators.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ResetPassword;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Operations
{
	class ResetPasswordOperationMigrator : OperationMigrator
	{
		private readonly IAdmWebUIResetPasswordOperation target;

		public ResetPasswordOperationMigrator(IAdmWebUIResetPasswordOperation target, string operationName)
			: base(target, operationName)
		{
			if (target == null)
				throw new ArgumentNullException(nameof(target));

			this.target = target;
		}

		protected override void MigrateCore(object source)
		{
			var wiSettings = (WebInterfaceSection)source;
			base.MigrateCore(source);

								
			// Only the grid view element is used here, so parameters attached to a general object
			// view element are not read.
			if (operationInfo.GridViewElement != null && operationInfo.GridViewElement.Parameters != null)
			{
				var opearationParameters = (ResetPasswordOperationParametersElement)operationInfo.GridViewElement.Parameters;
				using (new SectionMark("Parameters"))
				{
					var target2 = target.Parameters;
					new ResetPasswordSettingsMigrator(target2).Migrate(opearationParameters.Parameters);
					target.Parameters = target2;
				}
			}

			// Depends on the whole legacy section rather than on operationInfo, so it runs even
			// when the operation itself was not found.
			if (wiSettings.PasswordManagementSettings != null && wiSettings.PasswordManagementSettings.ResetPasswordCustomMessage != null)
			{
				using (new SectionMark("CustomMessage"))
				{
					var target2 = target.CustomMessage;
					new CustomMessageMigrator(target2).Migrate(wiSettings.PasswordManagementSettings.ResetPasswordCustomMessage);
					target.CustomMessage = target2;
				}
			}
			
		}

		protected override void SetDefaultsCore()
		{
			base.SetDefaultsCore();

			using (new SectionMark("Parameters"))
			{
				var target2 = target.Parameters;
				new ResetPasswordSettingsMigrator(target2).SetDefaults();
				target.Parameters = target2;
			}

			using (new SectionMark("CustomMessage"))
			{
				var target2 = target.CustomMessage;
				new CustomMessageMigrator(target2).SetDefaults();
				target.CustomMessage = target2;
			}
		}
	}
}
