/*
 * Modifies a directory object's properties. The requested modifications are prepared first. If no
 * rename is requested, the first modification of the class's RDN attribute is rewritten as "name".
 * Every modification is then checked against the host app's per-class modify permissions, and so
 * is any Microsoft 365 block. Only after all checks pass does ApplyModifications in the base class
 * stage and commit the changes.
 */
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class ModifyDirectoryObjectOperation(ModifyDirectoryObjectRequest request)
	: ModifyDirectoryObjectOperationBase<ModifyDirectoryObjectRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.Modify);
	}

	protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
	{
		// Null properties become an empty array, so the loops below never see null. The prepared
		// array replaces the one on the request, and ApplyModifications later reads it from there.
		Request.Properties = Request.Properties != null
			? await ModificationPreparer.PrepareAsync(Request.Properties)
			: [];

		var objectClass = obj.Class;

		// Pre-v4, rename property was provided as name inside properties collection
		// so it is required for compatibility
		if (!HasPropertyNameModification(Request.Properties))
		{
			// The class's RDN attribute is looked up by name. For example, if it is "cn", a "cn"
			// modification becomes "name" with the same type and values. The loop stops at the
			// first match, so any later duplicates are left as they are.
			var objClass = Context.SchemaOps.GetObjectClass(objectClass, false);
			for (var i = 0; i < Request.Properties.Length; i++)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(Request.Properties[i].PropertyName,
					    objClass.RdnAttribute.ItemName))
				{
					Request.Properties[i] = new(
						"name",
						Request.Properties[i].PropertyType,
						Request.Properties[i].Values);
					break;
				}
			}
		}

		// The first modification whose property is not allowed for this class aborts the whole
		// request, so nothing is applied.
		foreach (var modification in Request.Properties)
		{
			if (!Context.HostAppOperationsSettings.Modify.IsPropertyModificationAllowed(
				    objectClass,
				    modification.PropertyName))
			{
				string errorMessage;
				// A disallowed "name" gets a rename-specific message; any other property gets a
				// formatted message that includes its name.
				if (StringComparer.OrdinalIgnoreCase.Equals(modification.PropertyName,
					    "name"))
				{
					errorMessage = Strings.ErrorObjectCannotBeRenamed;
				}
				else
				{
					errorMessage = string.Format(CultureInfo.CurrentCulture,
						Strings.PropertyModificationNotAllowedTemplate,
						modification.PropertyName);
				}

				throw new ActionNotAllowedException(errorMessage);
			}
		}

		if (Request.M365 != null && !Context.HostAppOperationsSettings.Modify.IsO365PropertiesModificationAllowed())
		{
			throw new ActionNotAllowedException();
		}

		return await ApplyModifications(obj);
	}

	/// <summary>
	/// Uses a case-insensitive ordinal compare, so "Name" or "NAME" also counts as a rename.
	/// </summary>
	private static bool HasPropertyNameModification(DirectoryPropertyModificationDto[] modifications)
	{
		foreach (var modification in modifications)
		{
			if (StringComparer.OrdinalIgnoreCase.Equals(modification.PropertyName,
				    "name"))
			{
				return true;
			}
		}

		return false;
	}
}
