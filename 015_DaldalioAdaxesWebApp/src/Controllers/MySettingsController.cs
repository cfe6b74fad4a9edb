/*
 * Reads and writes per-user settings for the active configuration, with a cache keyed by the
 * user's SID and configuration name in front of a persistence store. Get tries the cache first,
 * then the store, and falls back to an empty DTO. Set saves to the store and refreshes the cache
 * only after the save succeeds, so later Gets see the new value without loading it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.MySettings;
using Daldalio.Adaxes.Web.App.MySettings.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Common;

using UnauthorizedAccessException = System.UnauthorizedAccessException;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[Route("api/my/settings")]
	[ApiController]
	public class MySettingsController : ControllerBase
	{
		private readonly AppHttpRequestState requestState;
		private readonly IMySettingsCache lastUpdatedCache;
		private readonly IMySettingsPersist settingsPersist;

		public MySettingsController(AppHttpRequestState requestState, IMySettingsCache lastUpdatedCache,
			IMySettingsPersist settingsPersist)
		{
			this.requestState = requestState;
			this.lastUpdatedCache = lastUpdatedCache;
			this.settingsPersist = settingsPersist;
		}

		[HttpGet]
		public MySettingsDto Get()
		{
			// Anonymous requests and accounts not from a managed domain get default settings
			// without touching the cache or the store.
			if (requestState.Principal == null || !requestState.Principal.AccountInfo.IsFromManagedDomain)
			{
				return new MySettingsDto();
			}

			MySettingsDto result = lastUpdatedCache.GetSettings(requestState.Principal.AccountInfo.ObjectSid,
				requestState.ActiveConfiguration.Name);

			if (result != null)
			{
				return result;
			}

			try
			{
				result = settingsPersist.LoadSettings(requestState.ActiveConfiguration.Name);
			}
			catch (UnauthorizedAccessException)
			{
				return new MySettingsDto();
			}

			return result;
		}

		[HttpPost]
		public OperationResult Set(MySettingsDto? value)
		{
			ExceptionHelper.ThrowIfNull(value, nameof(value));

			OperationResult operationResult = settingsPersist.SaveSettings(value, requestState.ActiveConfiguration.Name);
			// The cache is updated only on Success, so a failed save leaves any previously cached
			// value in place.
			if (operationResult.ResultType == OperationResultType.Success)
			{
				lastUpdatedCache.SetSettings(requestState.Principal!.AccountInfo.ObjectSid,
					requestState.ActiveConfiguration.Name, value);
			}

			return operationResult;
		}
	}
}
