/*
 * Provides a base for Exchange tasks that send the selected objects to ExchangeTasks.aspx, with
 * subclasses supplying the task, the supported classes and the empty-selection message. A row is
 * kept only if its class is supported and its domain is managed, operating and supports Exchange.
 * With one object, that object is checked through EnsureOperationCanBePerformed and its path is
 * put straight into the URL. With several objects, the base class stores the list and passes a
 * data id instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public abstract class ExchangeTaskCrossPageDataOperationExecutor : CrossPageDataOperationExecutor<DirectoryObjectInfo>
	{
		private static readonly string[] requiredProperties = new string[] { "objectClass", "userAccountControl" };

		protected abstract ExchangeTask ExchangeTask
		{
			get;
		}

		protected abstract HashSet<string> SupportedObjectClasses
		{
			get;
		}

		protected abstract string NoObjectsErrorMessage
		{
			get;
		}

		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredProperties;
		}

		protected override string TargetPageUrl
		{
			get { return "~/ExchangeTasks.aspx"; }
		}

		protected override void AddTargetPageUrlParameters(NameValueCollection urlParameters)
		{
			if (urlParameters == null)
			{
				throw new ArgumentNullException("urlParameters");
			}

			// Added on both redirect routes, since each one calls this method.
			urlParameters.Add("exchangeTask", UrlBuilder.ConvertEnumToString(this.ExchangeTask));
		}

		protected override DirectoryObjectInfo ExtractDataItem(GridViewRowDataItem rowDataItem)
		{
			DirectoryObjectInfo directoryObject = GetDirectoryObjectInfo(rowDataItem);
			if (directoryObject == null)
			{
				return null;
			}

			if (!IsTaskExecutableOnObject(directoryObject))
			{
				return null;
			}

			return directoryObject;
		}

		protected DirectoryObjectInfo GetDirectoryObjectInfo(GridViewRowDataItem rowDataItem)
		{
			DirectoryGridViewRowDataItem dataItem = rowDataItem as DirectoryGridViewRowDataItem;
			if (dataItem == null)
			{
				return null;
			}

			return dataItem.DirectoryObject;
		}

		protected bool IsTaskExecutableOnObject(DirectoryObjectInfo directoryObject)
		{
			if (!SupportedObjectClasses.Contains(directoryObject.ObjectType))
			{
				return false;
			}

			string domainName = AdsiHelper.GetObjectDomain(directoryObject.Path);
			// A new domain cache is created for each row checked.
			ManagedDomainCache domainCache = new ManagedDomainCache(View.Context);
			ManagedDomain domain;
			try
			{
				domain = domainCache.GetDomain(domainName);
			}
			catch (InvalidDomainException)
			{
				// A domain that cannot be resolved makes the row ineligible instead of failing the
				// whole run.
				return false;
			}

			if (domain.Status != ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING || !domain.IsExchangeSupported)
			{
				return false;
			}

			return true;
		}

		protected override void RedirectToTargetPage()
		{
			if (DataItems.Count == 1)
			{
				try
				{
					// This binds the object and lets the subclass reject it before any navigation
					// happens.
					EnsureOperationCanBePerformed(DataItems[0]);
				}
				catch (Exception ex)
				{
					// Any exception, including the unsupported-feature exception from binding, is
					// shown on the page, and no redirect happens.
					OperationResult result = new OperationResult(ex.Message, OperationResultType.Error);
					View.Page.DisplayResult(result);
					return;
				}

				NameValueCollection urlParameters = new NameValueCollection();
				// A single object is passed by path, so CrossPageDataManager is not used for it.
				urlParameters.Add("path", DataItems[0].Path.ToString());
				urlParameters.Add("ReturnUrl", View.Page.Url);

				AddTargetPageUrlParameters(urlParameters);

				string targetUrl = UrlBuilder.BuildUrl(this.TargetPageUrl, urlParameters);
				View.Context.Response.Redirect(targetUrl, false);
				return;
			}

			base.RedirectToTargetPage();
		}

		protected override void WriteLoadingResultMessage()
		{
			// This runs before base.Finish inside Finish, so the empty-selection error is among
			// the results.
			if (DataItems.Count == 0)
			{
				OperationResult result = new OperationResult(NoObjectsErrorMessage, OperationResultType.Error);
				OperationResults.Add(result);
			}
		}

		/// <summary>
		/// The default accepts every object; subclasses throw to reject one.
		/// </summary>
		protected virtual void EnsureOperationCanBePerformed(IAdmExchangeMailOps exchangeMailOps)
		{
		}

		private void EnsureOperationCanBePerformed(DirectoryObjectInfo directoryObject)
		{
			IAdmExchangeMailOps exchangeMailOps = GetAdmExchangeMailOps(directoryObject.Path);
			EnsureOperationCanBePerformed(exchangeMailOps);
		}

		private IAdmExchangeMailOps GetAdmExchangeMailOps(AdsPath path)
		{
			IAdmTop admObject = AdmObjectFactory.GetObject<IAdmTop>(path, View.Context, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
			IAdmExchangeMailOps exchangeMailOps = admObject as IAdmExchangeMailOps;
			if (exchangeMailOps == null)
			{
				// An object without Exchange mail operations cannot run the task, and the thrown
				// exception's message is shown by RedirectToTargetPage.
				throw FeatureNotSupportedException.Create(View.Context);
			}

			return exchangeMailOps;
		}
	}
}
