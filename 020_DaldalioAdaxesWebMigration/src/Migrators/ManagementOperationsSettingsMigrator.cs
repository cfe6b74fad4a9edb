/*
 * Copies the management-operation settings of a legacy web interface section into a new operations
 * settings object, and can also reset that object to defaults. For each operation, it looks up the
 * target operation with GetOperation, wraps it in an operation-specific migrator, and calls either
 * Migrate with the legacy section or SetDefaults. Each step runs inside nested SectionMark scopes
 * named after the area being processed. Both paths use the same target and configurationName,
 * taken from the constructor. SetDefaultsCore also enables the vCard, upload-file and
 * download-file operations directly and marks them persisted through SetOperationIsPersisted.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Migrators.Operations;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class ManagementOperationsSettingsMigrator : MigratorBase
	{
		/// <summary>
		/// Every per-operation migrator writes into an operation fetched from this object; the
		/// constructor rejects null.
		/// </summary>
		private IAdmWebUIManagementOperationsSettings target;
		/// <summary>
		/// Only the ChangePassword and ExportVCard migrators receive this value, and it is not
		/// checked for null.
		/// </summary>
		private string configurationName;

		public ManagementOperationsSettingsMigrator(IAdmWebUIManagementOperationsSettings target, string configurationName)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			this.target = target;
			this.configurationName = configurationName;
		}
		
		protected override void MigrateCore(object source)
		{
			// The source must be a WebInterfaceSection; any other type throws InvalidCastException
			// before any operation is touched.
			var oldSettings = (WebInterfaceSection) source;
			using (new SectionMark("Operations"))
			{
				using (new SectionMark("AddMembers"))
				{
					// The cast to the specialised interface throws InvalidCastException if
					// GetOperation returns an object that does not implement it, and every later
					// operation is then left unmigrated.
					new AddMembersOperationMigrator(
						(IAdmWebUIAddMembersOperation) target.GetOperation(EnumsConverter.ConvertOperationName("addMembers")),
						"addMembers")
							.Migrate(oldSettings);
				}
				using (new SectionMark("AddToGroup"))
				{
					new AddToGroupOperationMigrator(
						(IAdmWebUIAddToGroupOperation) target.GetOperation(EnumsConverter.ConvertOperationName("addToGroup")),
						"addToGroup")
							.Migrate(oldSettings);
				}
				using (new SectionMark("ChangePassword"))
				{
					// Change password is the only operation in this group whose migrator also
					// takes the configuration name.
					IAdmWebUIChangePasswordOperation newOperation = (IAdmWebUIChangePasswordOperation) target.GetOperation(EnumsConverter.ConvertOperationName("changePassword"));
					new ChangePasswordOperationMigrator(
						configurationName,
						newOperation,
						"changePassword")
							.Migrate(oldSettings);
				}
				using (new SectionMark("Copy"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("copy")),
						"copy")
							.Migrate(oldSettings);
				}
				using (new SectionMark("Delete"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("delete")),
						"delete")
							.Migrate(oldSettings);
				}
				using (new SectionMark("DisableAccount"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("disableAccount")),
						"disableAccount")
							.Migrate(oldSettings);
				}
				using (new SectionMark("View"))
				{
					// View is looked up by its enum value directly rather than through
					// EnumsConverter, and its migrator takes no legacy operation name.
					new ViewOperationMigrator(
						target.GetOperation(Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations.ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_VIEW))
							.Migrate(oldSettings);
				}
				using (new SectionMark("Edit"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("edit")),
						"edit")
							.Migrate(oldSettings);
				}
				using (new SectionMark("EditUserAdvancedParameters"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("editUserAdvancedParameters")),
						"editUserAdvancedParameters")
							.Migrate(oldSettings);
				}
				using (new SectionMark("EnableAccount"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("enableAccount")),
						"enableAccount")
							.Migrate(oldSettings);
				}
				using (new SectionMark("ExchangeTask"))
				{
					// The section mark is "ExchangeTask", while the legacy name passed to the
					// converter and migrator is "exchangeTasks".
					new ExchangeTasksOperationMigrator(
						(IAdmWebUIExchangeTasksOperation) target.GetOperation(EnumsConverter.ConvertOperationName("exchangeTasks")),
						"exchangeTasks")
							.Migrate(oldSettings);
				}
				using (new SectionMark("Export"))
				{
					// The legacy "export" settings feed two target operations: the general export
					// first, then the vCard export below.
					new ExportOperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("export")),
						"export")
							.Migrate(oldSettings);

					// The vCard export operation has no converter name of its own, so it is
					// fetched by enum value but migrated from the same "export" legacy entry.
					IAdmWebUIOperation vCardOperation = target.GetOperation(Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations.ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXPORT_VCARD);
					new ExportVCardOperationMigrator(
						configurationName,
						vCardOperation,
						"export")
							.Migrate(oldSettings);
				}
				using (new SectionMark("Move"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("move")),
						"move")
							.Migrate(oldSettings);
				}
				using (new SectionMark("Print"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("print")),
						"print")
							.Migrate(oldSettings);
				}
				using (new SectionMark("Rename"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("rename")),
						"rename")
							.Migrate(oldSettings);
				}
				using (new SectionMark("ResetAccount"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("resetAccount")),
						"resetAccount")
							.Migrate(oldSettings);
				}
				using (new SectionMark("ResetPassword"))
				{
					new ResetPasswordOperationMigrator(
						(IAdmWebUIResetPasswordOperation) target.GetOperation(EnumsConverter.ConvertOperationName("resetPassword")),
						"resetPassword")
							.Migrate(oldSettings);
				}
				using (new SectionMark("SendMail"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("sendMail")),
						"sendMail")
							.Migrate(oldSettings);
				}
				using (new SectionMark("SendSms"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("sendSms")),
						"sendSms")
							.Migrate(oldSettings);
				}
				using (new SectionMark("UnlockAccount"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("unlockAccount")),
						"unlockAccount")
							.Migrate(oldSettings);
				}
			}
			// Custom commands are migrated from the whole legacy section, outside the "Operations"
			// mark.
			using (new SectionMark("CustomCommandOperations"))
			{
				new CustomCommandOperationCollectionMigrator(target.CustomCommandOperations).Migrate(oldSettings);
			}
		}

		/// <summary>
		/// Walks the same operations in the same order as MigrateCore, calling SetDefaults with no
		/// source; the final steps have no counterpart in MigrateCore.
		/// </summary>
		protected override void SetDefaultsCore()
		{
			using (new SectionMark("Operations"))
			{
				using (new SectionMark("AddMembers"))
				{
					new AddMembersOperationMigrator(
						(IAdmWebUIAddMembersOperation) target.GetOperation(EnumsConverter.ConvertOperationName("addMembers")),
						"addMembers")
							.SetDefaults();
				}
				using (new SectionMark("AddToGroup"))
				{
					new AddToGroupOperationMigrator(
						(IAdmWebUIAddToGroupOperation) target.GetOperation(EnumsConverter.ConvertOperationName("addToGroup")),
						"addToGroup")
							.SetDefaults();
				}
				using (new SectionMark("ChangePassword"))
				{
					IAdmWebUIChangePasswordOperation newOperation = (IAdmWebUIChangePasswordOperation) target.GetOperation(EnumsConverter.ConvertOperationName("changePassword"));
					new ChangePasswordOperationMigrator(
						configurationName,
						newOperation,
						"changePassword")
							.SetDefaults();
				}
				using (new SectionMark("Copy"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("copy")),
						"copy")
							.SetDefaults();
				}
				using (new SectionMark("Delete"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("delete")),
						"delete")
							.SetDefaults();
				}
				using (new SectionMark("DisableAccount"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("disableAccount")),
						"disableAccount")
							.SetDefaults();
				}
				using (new SectionMark("View"))
				{
					new ViewOperationMigrator(
						target.GetOperation(Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations.ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_VIEW))
							.SetDefaults();
				}
				using (new SectionMark("Edit"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("edit")),
						"edit")
							.SetDefaults();
				}
				using (new SectionMark("EditUserAdvancedParameters"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("editUserAdvancedParameters")),
						"editUserAdvancedParameters")
							.SetDefaults();
				}
				using (new SectionMark("EnableAccount"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("enableAccount")),
						"enableAccount")
							.SetDefaults();
				}
				using (new SectionMark("ExchangeTask"))
				{
					new ExchangeTasksOperationMigrator(
						(IAdmWebUIExchangeTasksOperation) target.GetOperation(EnumsConverter.ConvertOperationName("exchangeTasks")),
						"exchangeTasks")
							.SetDefaults();
				}
				using (new SectionMark("Export"))
				{
					new ExportOperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("export")),
						"export")
							.SetDefaults();

					IAdmWebUIOperation vCardOperation = target.GetOperation(Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations.ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXPORT_VCARD);
					new ExportVCardOperationMigrator(
						configurationName,
						vCardOperation,
						"export")
							.SetDefaults();
				}
				using (new SectionMark("Move"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("move")),
						"move")
							.SetDefaults();
				}
				using (new SectionMark("Print"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("print")),
						"print")
							.SetDefaults();
				}
				using (new SectionMark("Rename"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("rename")),
						"rename")
							.SetDefaults();
				}
				using (new SectionMark("ResetAccount"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("resetAccount")),
						"resetAccount")
							.SetDefaults();
				}
				using (new SectionMark("ResetPassword"))
				{
					new ResetPasswordOperationMigrator(
						(IAdmWebUIResetPasswordOperation) target.GetOperation(EnumsConverter.ConvertOperationName("resetPassword")),
						"resetPassword")
							.SetDefaults();
				}
				using (new SectionMark("SendMail"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("sendMail")),
						"sendMail")
							.SetDefaults();
				}
				using (new SectionMark("SendSms"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("sendSms")),
						"sendSms")
							.SetDefaults();
				}
				using (new SectionMark("UnlockAccount"))
				{
					new OperationMigrator(
						target.GetOperation(EnumsConverter.ConvertOperationName("unlockAccount")),
						"unlockAccount")
							.SetDefaults();
				}
			}
			// Unlike in MigrateCore, the custom command defaults are not wrapped in a SectionMark.
			new CustomCommandOperationCollectionMigrator(target.CustomCommandOperations).SetDefaults();

			// This is the VCARD operation, distinct from the EXPORT_VCARD one handled above; it
			// has no migrator, so its defaults are set here field by field.
			IAdmWebUIOperation vCardOp = target.GetOperation(Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations.ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_VCARD);
			vCardOp.Enabled = true;
			// The all-object-types flag is set only when the operation implements
			// IAdmWebUICreateOperation; otherwise only Enabled and the visibility reset apply.
			IAdmWebUICreateOperation vCardCreateOp = vCardOp as IAdmWebUICreateOperation;
			if (vCardCreateOp != null)
				vCardCreateOp.AllObjectTypesEnabled = true;
			// Assigning null clears any per-object-type visibility customizations.
			vCardOp.ObjectTypeVisibilityCustomizations = null;
			SetOperationIsPersisted(vCardOp);

			// Upload and download file get no other defaults beyond being enabled and marked
			// persisted.
			IAdmWebUIOperation uploadFileOp = target.GetOperation(Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations.ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_UPLOAD_FILE);
			uploadFileOp.Enabled = true;
			SetOperationIsPersisted(uploadFileOp);

			IAdmWebUIOperation downloadFileOp = target.GetOperation(Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations.ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_DOWNLOAD_FILE);
			downloadFileOp.Enabled = true;
			SetOperationIsPersisted(downloadFileOp);
		}

		/// <summary>
		/// Sets IsPersisted only when the operation implements IAdmWebUIOperation2 and a probe call
		/// on that interface succeeds; otherwise the operation is left unchanged and no error is
		/// raised.
		/// </summary>
		private static void SetOperationIsPersisted(IAdmWebUIOperation operation)
		{
			IAdmWebUIOperation2 operation2 = operation as IAdmWebUIOperation2;
			if (operation2 != null)
			{
				try
				{
					// The ping probes whether the IAdmWebUIOperation2 members can actually be
					// called on this object.
					operation2.PingIAdmWebUIOperation2();
				}
				catch(Exception)
				{
					// Any exception from the probe makes the method skip setting IsPersisted
					// instead of propagating.
					operation2 = null;
				}
			}
			if (operation2 != null)
				operation2.IsPersisted = true;
		}
	}
}
