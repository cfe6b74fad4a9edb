/*
 * Exposes a DN-valued property that points from a target object to a log object, and creates that
 * log object on first read. Reads ask for the property on the extending object, and an existing DN
 * there is returned as is. Otherwise a log object of the configured class is created under the
 * extending object, enabled, and given the target's GUID. It is then saved, and its DN is written
 * back onto the extending object. If a concurrent request has already created it, the DN is
 * re-read with a base-scope search.
 */
using System;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using LdapAttributes = Daldalio.Adaxes.Ldap.AttributeNames;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
	public class AdmLogCustomPropertyHandler : SingleCustomPropertyHandler
	{
		/// <summary>
		/// Class passed to Create for new log objects. The constructor rejects null or empty
		/// values.
		/// </summary>
		private readonly string logObjectClass;

		public AdmLogCustomPropertyHandler(string propertyName, string logObjectClass)
			: base(propertyName, true, ADSTYPEENUM.ADSTYPE_DN_STRING)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(logObjectClass, "logObjectClass");
			this.logObjectClass = logObjectClass;
		}

		protected override void OnPropertyRequesting(ReadPropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			base.OnPropertyRequesting(context);
			// Asking for the property on the extending object lets its search result carry an
			// existing log DN, so no second log object is made.
			context.ExtendingObjectRequestedProperties[PropertyName] = PropertyName;
		}

		protected override object[] FetchPropertyValues(ReadPropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Unbound targets yield null and never cause a log object to be created.
			if (!context.TargetObject.ObjectInfo.Bound)
			{
				return null;
			}
			
			string path;
			if (context.ExtendingObjectSearchResult != null &&
				context.ExtendingObjectSearchResult.Properties.Contains(PropertyName))
			{
				path = (string)context.ExtendingObjectSearchResult.Properties[PropertyName].Value;
			}
			else
			{
				var extendingObj = (IADsContainer)context.ExtendingObject;
				// Create log object for storing logs
				var logObj = (IAdmObject)extendingObj.Create(logObjectClass, AdsiHelper.GenerateRdn(logObjectClass));

				// Enable logs by default
				logObj.Put("adm-Enabled", true);

				// Store backlink to the target object
				logObj.Put("adm-InspectedObjectGuid", context.TargetObject.ObjectInfo.ObjectGuid.ToByteArray());

				try
				{
					logObj.SetInfo();
				}
				catch (System.Runtime.InteropServices.COMException err)
				{
					// Only an already-exists error is handled; other COM errors propagate. If the
					// re-read finds no DN, the original error is rethrown.
					if (err.HResult != ComHresult.FromWin32((int)ErrorCode.ERROR_OBJECT_ALREADY_EXISTS))
					{
						throw;
					}

					// The log object has already been created by a concurrent request.
					// In that case we read the value that has been assigned to the property.
					string assignedLogsPath = FetchPropertyValue((IAdmObject)extendingObj);
					if (string.IsNullOrEmpty(assignedLogsPath))
					{
						throw;
					}
					return new object[] { assignedLogsPath };
				}

				path = logObj.ObjectInfo.Path.DN;

				// Assign log obj to extended obj.
				var modification = new PropertyModification(
					PropertyName,
					ADSTYPEENUM.ADSTYPE_DN_STRING,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					path
				);
				// An update operation replaces whatever value the extending object held with the
				// new log object's DN.
				context.ExtendingObject.ModifyObjectInDirectory(new[] { modification });
			}

			return new object[] { path };
		}

		/// <summary>
		/// Returns null when the base search finds no entry or the entry has no value for the
		/// property.
		/// </summary>
		private string FetchPropertyValue(IAdmObject extendingObj)
		{
			AdmSearchResult[] results;
			using (var resultsIterator = DirectorySearcherBuilder.Default(extendingObj.ObjectInfo.Path)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
				.AddPropertiesToLoad(new[] { PropertyName })
				.Build()
				.ExecuteSearch())
			{
				results = resultsIterator.FetchAll();
			}

			if (results.Length == 0)
			{
				return null;
			}

			if (!results[0].Properties.Contains(PropertyName))
			{
				return null;
			}

			return (string)results[0].Properties[PropertyName].Value;
		}
	}
}
