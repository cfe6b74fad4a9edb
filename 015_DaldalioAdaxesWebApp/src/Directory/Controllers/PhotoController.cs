/*
 * Serves a directory object's photo to authorized users, but only under the Public web interface
 * configuration. GetPhotoData returns the raw bytes of the property named by UserImageProperties,
 * or null. GetRestrictions gives the client two size limits for that same property. One is the
 * schema's upper range. The other is any value-length constraint from the object's effective
 * property pattern. The pattern lookup is best-effort, so the schema limit is returned even when
 * that lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Schema;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	[AdmAuthorize]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.Public)]
	public class PhotoController : DirectoryControllerBase
	{
		public PhotoController(
			IDirectoryObjectProvider directoryObjectProvider, 
			IConfigurationRestrictor configurationRestrictor, 
			IEffectivePropertyPatternProvider propertyPatternProvider,
			IDirectorySchemaOps schemaOps, 
			UserImageProperties userImageProperties)
			: base(directoryObjectProvider, configurationRestrictor)
		{
			if (propertyPatternProvider == null)
			{
				throw new ArgumentNullException("propertyPatternProvider");
			}
			if (schemaOps == null)
			{
				throw new ArgumentNullException("schemaOps");
			}
			if (userImageProperties == null)
			{
				throw new ArgumentNullException("userImageProperties");
			}
			// All three dependencies are kept for the life of the controller; the image property
			// name is re-read from userImageProperties on every call.
			this.propertyPatternProvider = propertyPatternProvider;
			this.userImageProperties = userImageProperties;
			this.schemaOps = schemaOps;
		}

		[ActionName("Data")]
		[HttpGet]
		public async Task<byte[]> GetPhotoData(DirectoryObjectKey directoryObject)
		{
			EnsureThatNotNull(directoryObject, "directoryObject");
			IDirectoryObject admObject = await GetDirectoryObjectAsync(directoryObject);
			// A missing object and a missing property value both end in a null result rather than
			// an error.
			if (admObject != null)
			{
				var data = await admObject.GetPropertyValueAsync<BinaryBlobDto>(userImageProperties.UserImagePropertyName);
				if (data != null)
				{
					return data.Data;
				}
			}
			return null;
		}

		[ActionName("Restrictions")]
		[HttpGet]
		public async Task<ObjectPhotoRestrictions> GetRestrictions(DirectoryObjectKey directoryObject)
		{
			EnsureThatNotNull(directoryObject, "directoryObject");
			string photoPropertyName = userImageProperties.UserImagePropertyName;
			// The schema lookup sits outside the try block below, so its failures reach the
			// caller.
			AttributeType schemaPropertyInfo = schemaOps.GetAttribute(photoPropertyName, false);
			// Zero stands for "no upper bound in the schema", for example when RangeUpper has no
			// value.
			int schemaMaxRange = 0;
			if (schemaPropertyInfo.RangeUpper.HasValue)
			{
				schemaMaxRange = schemaPropertyInfo.RangeUpper.Value;
			}
			ValueLengthConstraintInfo valueLengthConstraint = null;
			// Any exception from loading the object, resolving the pattern, casting or scanning
			// constraints is swallowed. The result then carries only the schema limit and a null
			// constraint.
			try
			{
				IDirectoryObject admObject = await GetDirectoryObjectAsync(directoryObject);
				PropertyPatternItemMergeResult photoProperty = await propertyPatternProvider.GetEffectivePropertyPatternItemAsync(admObject, photoPropertyName);
				if (photoProperty != null)
				{
					// The merged item is cast directly to DefaultPropertyPatternItemDto; if it is
					// another type, the InvalidCastException is caught below.
					DefaultPropertyPatternItemDto patternItem = (DefaultPropertyPatternItemDto)photoProperty.MergedItem;
					valueLengthConstraint = GetValueLengthConstraintInfo(patternItem.Constraints);
				}
			}
			catch (Exception)
			{
			}

			return new ObjectPhotoRestrictions(schemaMaxRange, valueLengthConstraint);
		}

		/// <summary>
		/// Returns the first constraint whose type is the value-length kind, converted with "as".
		/// It yields null when there is none or when that entry is not a ValueLengthConstraintInfo.
		/// Later matching entries are ignored.
		/// </summary>
		private static ValueLengthConstraintInfo GetValueLengthConstraintInfo(IList<PropertyPatternConstraintInfo> constraintList)
		{
			foreach (PropertyPatternConstraintInfo constraint in constraintList)
			{
				if (constraint.ConstraintType == ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_VALUELENGTHCONSTRAINT)
				{
					return constraint as ValueLengthConstraintInfo;
				}
			}
			return null;
		}

		private readonly IEffectivePropertyPatternProvider propertyPatternProvider;

		private readonly UserImageProperties userImageProperties;

		private readonly IDirectorySchemaOps schemaOps;
	}
}
