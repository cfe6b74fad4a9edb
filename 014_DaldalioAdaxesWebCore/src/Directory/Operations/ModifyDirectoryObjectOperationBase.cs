/*
 * Shared base for operations whose request carries object modifications. ApplyModifications stages
 * the changes on the object in this order: plain property modifications through a handler,
 * Microsoft 365 account settings, then the photo. It commits them all with a single SetInfoAsync
 * call. When the commit fails with UnwillingToPerform or ValueExists and a modification repeats a
 * value, the error is replaced by a 400 message naming that property.
 */
using System.Net;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365;
using Daldalio.Adaxes.Web.Core.Directory.PropertyValues;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Common.Api;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

public abstract class ModifyDirectoryObjectOperationBase<TParams>(TParams request) : DirectoryRequestOperation<TParams>(request)
	where TParams : OperationRequest, IRequestWithObjectModifications
{
	/// <summary>
	/// These members must be set at initialization; ApplyModifications and derived operations rely
	/// on them.
	/// </summary>
	public required IDirectoryPropertyValueHandlerFactory PropertyHandlerFactory { protected get; init; }
	public required UserImagePropertySettings UserImageProperties { protected get; init; }
	public required IDirectoryPropertyModificationPreparer ModificationPreparer { protected get; init; }

	protected async Task<OperationResult> ApplyModifications(IDirectoryObject directoryObject)
	{
		if (directoryObject == null)
		{
			throw new ArgumentNullException(nameof(directoryObject));
		}

		if (Request.Properties != null)
		{
			// A fresh handler is created for each call and stages the modifications on the object;
			// it does not commit them.
			PropertyHandlerFactory.Create().SetModifications(Request.Properties, directoryObject);
		}

		if (Request.M365 != null)
		{
			IM365Account m365Directory;
			try
			{
				// Objects that are not Microsoft 365 accounts throw
				// InappropriateDirectoryObjectException here, which becomes
				// InvalidRequestException.
				m365Directory = directoryObject.As<IM365Account>();
			}
			catch (InappropriateDirectoryObjectException)
			{
				throw new InvalidRequestException(Strings.ErrorTypeNotSupportedO365Account);
			}

			var m365Properties = new M365AccountPropertiesModification
			{
				Location = Request.M365.LocationName,
				LicensesLegacy = Request.M365.LicenseModifications,
				SignInBlocked = Request.M365.SignInBlocked,
			};

			m365Directory.SetM365Properties(m365Properties);
		}

		if (Request.Photo != null)
		{
			// An empty photo array sends null values, which clears the image property; a non-empty
			// one sends the bytes as a single binary value.
			var propertyModification = new DirectoryPropertyModificationDto(UserImageProperties.PropertyName,
				DirectoryValueType.Binary,
				Request.Photo.Length != 0 ? [Request.Photo] : null);
			directoryObject.PutModifications(
				[propertyModification]);
		}

		// This is the one commit point for everything staged above.
		var operationResult = await directoryObject.SetInfoAsync();
		if (operationResult.Exception is UnwillingToPerformException or ValueExistsException)
		{
			// Only Request.Properties is scanned, not the M365 or photo changes, and the first
			// property with a repeated value is reported.
			var propertyName = GetPropertyNameWithEqualValues(Request.Properties);
			if (propertyName != null)
			{
				var propertyDisplayName = Context.SchemaOps.GetAttributeDisplayName(propertyName,
					Schema.GetAttributeDisplayNameOptions.None).Get(directoryObject.Class, directoryObject.DirectoryType);

				return new(new WebApiException(ExceptionHelper.FormatMessage(
						Context.Resources.GetString("Directory.ModifyErrorPropertyWithEqualValues_Srv"),
						[propertyDisplayName]),
					HttpStatusCode.BadRequest));
			}
		}

		return operationResult;
	}

	/// <summary>
	/// Compares every pair of values. For example, with [a, b, a], j=0 and k=2 match, so the
	/// property's name is returned. Single-value or null value lists are skipped.
	/// </summary>
	private static string? GetPropertyNameWithEqualValues(IList<DirectoryPropertyModificationDto>? properties)
	{
		if (properties != null)
		{
			foreach (var modification in properties)
			{
				var name = modification.PropertyName;
				var values = modification.Values;
				if (values != null && values.Length > 1)
				{
					for (var j = 0; j < values.Length - 1; j++)
					{
						var v1 = values[j];
						for (var k = j + 1; k < values.Length; k++)
						{
							if (v1.Equals(values[k]))
							{
								return name;
							}
						}
					}
				}
			}
		}

		return null;
	}
}
