/*
 * Mail-enables groups through the shared Exchange task executor, which selects rows by object
 * class. This override also drops groups that are not universal. It then switches the no-objects
 * message, so that if nothing is left the user is told why.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class GroupMailEnableOperationExecutor : ExchangeTaskCrossPageDataOperationExecutor
	{
		static GroupMailEnableOperationExecutor()
		{
			supportedObjectClasses = new HashSet<string>(new[] { "group" }, StringComparer.OrdinalIgnoreCase);
			// groupType is needed by ExtractDataItem's universal check.
			requiredFieldNames = new[] { "objectClass", "groupType" };
		}

		protected override ExchangeTask ExchangeTask
		{
			get { return ExchangeTask.GroupMailEnable; }
		}

		protected override HashSet<string> SupportedObjectClasses
		{
			get { return supportedObjectClasses; }
		}

		protected override string NoObjectsErrorMessage
		{
			get { return noObjectsErrorMessage; }
		}

		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredFieldNames;
		}

		protected override DirectoryObjectInfo ExtractDataItem(GridViewRowDataItem rowDataItem)
		{
			DirectoryObjectInfo result = base.ExtractDataItem(rowDataItem);
			if (result == null)
			{
				return null;
			}

			// Check if group is universal. Universal groups can be mail-enabled only.
			const ADS_GROUP_TYPE_ENUM UniversalType = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
			// A bit test, so flags such as security-enabled don't matter. For example, 0x80000008
			// AND 0x8 gives 0x8, which passes.
			var groupType = (ADS_GROUP_TYPE_ENUM)result.GetPropertyValue<int>("groupType");
			if ((groupType & UniversalType) == UniversalType)
			{
				return result;
			}

			// Once any group is rejected, this message stays for the rest of this instance's use.
			noObjectsErrorMessage = ManageDirectoryStrings.ErrorUniversalGroupCanBeMailEnabled;
			return null;
		}

		private static readonly HashSet<string> supportedObjectClasses;

		private static readonly string[] requiredFieldNames;

		/// <summary>
		/// The default message, used while no group has been rejected for being non-universal.
		/// </summary>
		private string noObjectsErrorMessage = CommonStrings.ErrorCanNotEstablishEmailAddress;
	}
}
