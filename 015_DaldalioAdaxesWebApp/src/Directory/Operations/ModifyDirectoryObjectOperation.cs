/*
 * Applies a client's property changes to one directory object and commits them in a single
 * SetInfoAsync call. ModifyDirectoryObjectOperation resolves the object from its key and passes it
 * to the shared ApplyModifications. That method stages changes in this order: generic property
 * changes through a value handler, legacy M365 settings through IM365Account, and a photo as an
 * octet-string property. If the commit fails with an unwilling-to-perform or value-exists error,
 * the request is scanned for a property with duplicate values, and a match replaces the error with
 * a BadRequest naming that property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Dto;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365;
using Daldalio.Adaxes.Web.Core.Directory.PropertyValues;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class ModifyDirectoryObjectOperationParams : ModifyDirectoryObjectOperationParamsBase
{
	public DirectoryObjectKey Object { get; set; }
}

/// <summary>
/// Fields shared by modify requests; any of them may be null, and only the non-null ones are
/// staged.
/// </summary>
public abstract class ModifyDirectoryObjectOperationParamsBase
{
	public DirectoryPropertyModificationDto[] Properties { get; set; }

	/// <summary>
	/// Use <see cref="Properties"/> for M365 related properties instead.
	/// </summary>
	[Obsolete("Add modifications to Properties for M365 related properties.")]
	public M365PropertiesModificationLegacyDto M365 { get; set; }

	/// <summary>
	/// When null, the photo is left untouched.
	/// </summary>
	public byte[] Photo { get; set; }
}

/// <summary>
/// This operation modifies the properties of a specified object.
/// </summary>
[ServiceRegistration]
public class ModifyDirectoryObjectOperation : ModifyDirectoryObjectOperationBase<ModifyDirectoryObjectOperationParams>
{
	public ModifyDirectoryObjectOperation(ModifyDirectoryObjectOperationParams @params, DirectoryOperationContext context,
		IDirectoryPropertyValueHandlerFactory propertyHandlerFactory,
		Web.Core.Directory.UserImagePropertySettings userImageProperties)
		: base(@params, context, propertyHandlerFactory, userImageProperties)
	{
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		IDirectoryObject directoryObject;
		try
		{
			// A missing object becomes a failed OperationResult rather than an exception, so the
			// caller handles it like any other failure.
			directoryObject = Context.ObjectProvider.GetObject(Params.Object);
		}
		catch (DirectoryNotFoundException ex)
		{
			return Task.FromResult(new OperationResult(ex));
		}

		return ApplyModifications(directoryObject);
	}
}

public abstract class ModifyDirectoryObjectOperationBase<TParams> : DirectoryOperationBase<TParams>
	where TParams : ModifyDirectoryObjectOperationParamsBase
{
	private readonly IDirectoryPropertyValueHandlerFactory propertyHandlerFactory;
	private readonly Web.Core.Directory.UserImagePropertySettings userImageProperties;

	protected ModifyDirectoryObjectOperationBase(TParams @params, DirectoryOperationContext context,
		IDirectoryPropertyValueHandlerFactory propertyHandlerFactory,
		Web.Core.Directory.UserImagePropertySettings userImageProperties)
		: base(@params, context)
	{
		this.propertyHandlerFactory = propertyHandlerFactory;
		this.userImageProperties = userImageProperties;
	}

	protected async Task<OperationResult> ApplyModifications(IDirectoryObject directoryObject)
	{
		if (directoryObject == null)
		{
			throw new System.ArgumentNullException(nameof(directoryObject));
		}

		OperationResult operationResult;

		if (Params.Properties != null)
		{
			// The dictionary is keyed case-insensitively and filled with TryAdd. If two entries
			// name the same property in any casing, the first one wins and later ones are dropped.
			var modifications = new Dictionary<string, DirectoryPropertyModificationDto>(Params.Properties.Length,
				System.StringComparer.OrdinalIgnoreCase);
			foreach (var modification in Params.Properties)
			{
				modifications.TryAdd(modification.PropertyName, modification);
			}

			var handler = propertyHandlerFactory.Create();
			handler.SetModifications(modifications, directoryObject);
		}

		if (Params.M365 != null)
		{
			IM365Account m365User;

			try
			{
				// An object that is not an M365 account turns into an InvalidRequestException,
				// which is thrown to the caller rather than wrapped in the result.
				m365User = directoryObject.As<IM365Account>();
			}
			catch (InappropriateDirectoryObjectException)
			{
				throw new InvalidRequestException(Strings.ErrorTypeNotSupportedO365Account);
			}

			var m365PropertiesModification = new M365AccountPropertiesModification()
			{
				Location = Params.M365.LocationName,
				LicensesLegacy = Params.M365.LicenseModifications,
				SignInBlocked = Params.M365.SignInBlocked
			};

			m365User.SetM365Properties(m365PropertiesModification);
		}

		if (Params.Photo != null)
		{
			DirectoryPropertyModificationDto modification = new(
				userImageProperties.PropertyName,
				DirectoryValueType.OctetString,
				Params.Photo?.Length > 0 ? new[] { Params.Photo } : null);
			directoryObject.PutModifications([modification]);
		}

		// Commits everything staged above in one call; this result is returned unless the
		// duplicate-value check below replaces it.
		operationResult = await directoryObject.SetInfoAsync().ConfigureAwait(false);

		// Only these two error types trigger the duplicate scan. For any other failure, or when no
		// property has repeated values, the original result is returned.
		if (operationResult.Exception is Adaxes.Adsi.Exceptions.UnwillingToPerformException or Adaxes.Adsi.Exceptions.ValueExistsException)
		{
			var emptyProperty = Params.Properties != null ? GetPropertyNameWithEqualValues(Params.Properties) : null;
			if (emptyProperty != null)
			{
				// The message uses the schema display name of the attribute rather than its raw
				// name.
				string propertyName = Context.Schema.GetAttributeDisplayName(emptyProperty, null);
				var message0 = Context.Resources.GetString("Directory.ModifyErrorPropertyWithEqualValues");
				var message = ExceptionHelper.FormatMessage(message0, propertyName);
				return new OperationResult(new WebApiException(message, System.Net.HttpStatusCode.BadRequest));
			}
		}

		return operationResult;
	}

	/// <summary>
	/// Compares every pair of values in each property with Equals and returns the name of the first
	/// property, in request order, that holds a repeat. For example, values ["a", "b", "a"] match
	/// at i = 0, j = 2. Properties with fewer than two values are skipped, and null is returned
	/// when nothing repeats.
	/// </summary>
	private static string GetPropertyNameWithEqualValues(IList<DirectoryPropertyModificationDto> properties)
	{
		foreach (DirectoryPropertyModificationDto property in properties)
		{
			string name = property.PropertyName;
			object[] values = property.Values;

			if (values != null && values.Length > 1)
			{
				for (int i = 0; i < values.Length - 1; ++i)
				{
					object val1 = values[i];
					for (int j = i + 1; j < values.Length; ++j)
					{
						object val2 = values[j];

						if (val1.Equals(val2))
						{
							return name;
						}
					}
				}
			}
		}
		return null;
	}
}
