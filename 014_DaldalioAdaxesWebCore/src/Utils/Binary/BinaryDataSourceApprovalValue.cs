/*
 * Serves binary values from the property changes of an approval request. The args encode the
 * request GUID, property name and value index as guid:name:index. GetDataAsync parses them, loads
 * the request, requires the current user to be its initiator, an approver or a service
 * administrator, and returns the indexed value's bytes. Unparsable args, denied access, a missing
 * property, an out-of-range index or a non-blob value all give null, which BinaryDataProvider
 * turns into not-found.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	[ServiceRegistration(typeof(IBinaryDataSource))]
	public class BinaryDataSourceApprovalValue : BinaryDataSource
	{
		public const string SourceId = "ApprovalValue";

		private readonly IDirectoryObjectProvider objectProvider;
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
	
		public BinaryDataSourceApprovalValue(
			IDirectoryObjectProvider objectProvider,
			IAuthenticatedUserInfoProvider authUserInfoProvider)
		{
			this.objectProvider = objectProvider;
			this.authUserInfoProvider = authUserInfoProvider;
		}

		public override string Id => SourceId;
		
		public override async Task<byte[]> GetDataAsync(string args)
		{
			ArgumentException.ThrowIfNullOrEmpty(args, nameof(args));

			if (!SourceArgs.TryParse(args, out var sourceArgs))
				return null;
			
			var approvalRequest = await objectProvider
				.GetBackendObjectAsync<IApprovalRequest>(
					new GuidDirectoryObjectKey(sourceArgs.RequestId));

			if (!await IsAllowed(approvalRequest))
				return null;

			object[] values;
			try
			{
				values = approvalRequest.GetActionToApprovePropertyValues(
					sourceArgs.PropertyName);
			}
			catch (COMException e) when (e.HResult == Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
			{
				return null;
			}
			
			// The index comes from caller text, so it may be negative or past the number of
			// values.
			if (sourceArgs.ValueIndex < 0 || sourceArgs.ValueIndex >= values.Length)
				return null;
			
			// A value that is not a blob DTO yields null instead of an exception.
			var blob = values[sourceArgs.ValueIndex] as BinaryBlobDto;
			return blob?.Data;
		}
		
		/// <summary>
		/// Builds the id GetDataAsync accepts; for a request GUID, property photo and index 0 the
		/// args are guid:photo:0.
		/// </summary>
		public static BinaryDataProviderId CreateProviderId(
			Guid requestId, string propName, int valueIndex)
		{
			ArgumentException.ThrowIfNullOrEmpty(propName, nameof(propName));
			
			var sourceArgs = new SourceArgs(requestId, propName, valueIndex);
			return new BinaryDataProviderId(SourceId, sourceArgs.ToString());
		}

		/// <summary>
		/// Grants access to the initiator, any approver or a service administrator, stopping at the
		/// first match.
		/// </summary>
		private async Task<bool> IsAllowed(IApprovalRequest approvalRequest)
		{
			var user = authUserInfoProvider.GetAuthUser();
			
			if (approvalRequest.IsInitiator(user))
				return true;
			
			if (await approvalRequest.IsApproverAsync(user))
				return true;

			var userInfo = authUserInfoProvider.GetAuthUserInfo();
			if (userInfo.IsServiceAdministrator)
				return true;

			return false;

		}

		private class SourceArgs
		{
			public Guid RequestId { get; }
			
			public string PropertyName { get; }
			
			public int ValueIndex { get; }
			
			public SourceArgs(Guid requestId, string propertyName, int valueIndex)
			{
				RequestId = requestId;
				PropertyName = propertyName;
				ValueIndex = valueIndex;
			}

			public override string ToString() => $"{RequestId}:{PropertyName}:{
				ValueIndex.ToString(CultureInfo.InvariantCulture)}";

			public static bool TryParse(string str, out SourceArgs args)
			{
				args = null;
				if (String.IsNullOrEmpty(str))
					return false;

				// Parsing runs from the right: the index follows the last colon, the property name
				// lies between the last two colons, and everything before is the GUID.
				var lastColonPos = str.LastIndexOf(':');
				if (lastColonPos < 0)
					return false;
				if (!Int32.TryParse(str.AsSpan(lastColonPos + 1), NumberStyles.Integer, 
					CultureInfo.InvariantCulture, out int valueIndex))
				{
					return false;
				}
				
				var prevColonPos = str.LastIndexOf(':', lastColonPos - 1);
				if (prevColonPos < 0)
					return false;
				var propName = str.Substring(
					prevColonPos + 1, lastColonPos - prevColonPos - 1);
				if (String.IsNullOrEmpty(propName))
					return false;
				
				var requestIdStr = str.Substring(0, prevColonPos);
				if (!Guid.TryParse(requestIdStr.AsSpan(0, prevColonPos), out var requestId))
					return false;

				args = new SourceArgs(requestId, propName, valueIndex);
				return true;
			}
		}
	}
}
