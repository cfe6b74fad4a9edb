/*
 * Adds the selected directory rows to the current user's basket, which is held in their UI
 * settings and keyed by each object's GUID. Prepare must run first: it loads the settings and
 * resets the counter. ProcessRow then adds one basket item per row and records an error for each
 * row that is not a directory row or has no GUID. When the basket size limit is hit, the exception
 * is kept and StopExecuting is raised. Finish saves the settings once, only if something was
 * added, and reports one summary result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Basket;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public class AddToBasketOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		/// <summary>
		/// objectGuid is requested because ProcessRow reads it as the basket key.
		/// </summary>
		private static readonly string[] requiredFieldNames = new string[] { "objectGuid" };
		private UserUISettings userUISettings;
		private int countAddedObjects;
		/// <summary>
		/// Set by ProcessRow when an add hits the size limit; Finish reads it to choose between a
		/// warning and an error.
		/// </summary>
		private BasketSizeExceededException basketSizeExceededException;

		public override bool ContinueIfOperationLeft
		{
			get { return true; }
		}

		public override string StatusMessage
		{
			get { return Strings.AddingObjectsToBasket; }
		}

		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredFieldNames;
		}

		public override void Prepare(IGridView gridView)
		{
			base.Prepare(gridView);

			AuthenticatedUserInfo currentUser = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
			this.userUISettings = currentUser.LoadUserSettings(View.Context);

			this.countAddedObjects = 0;
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}
			// Prepare must have run, since it loads the settings that items are added to.
			if (this.userUISettings == null)
			{
				throw new InvalidOperationException();
			}

			DirectoryGridViewRowDataItem dataItem = rowDataItem as DirectoryGridViewRowDataItem;
			if (dataItem == null)
			{
				string operationName = string.Format(CultureInfo.CurrentCulture, Strings.AddToBasketTemplate, rowDataItem.Name);
				string message = Strings.ErrorAddObjectNotDirectoryObj;
				OperationResult result = new OperationResult(operationName, message, OperationResultType.Error);
				OperationResults.Add(result);

				return;
			}

			// Skip items without GUID, as we store data by it.
			if (!dataItem.Values.ContainsKey("objectGuid"))
			{
				string message = ExceptionHelper.FormatMessage(Strings.ErrorAddToBasketObjectIdTemplate, AdsiHelper.GetObjectFullName(new Daldalio.Adaxes.Adsi.AdsPath(dataItem.Key)));
				OperationResult result = new OperationResult(message, OperationResultType.Error);
				OperationResults.Add(result);

				return;
			}

			// The value is cast directly, so it must already be stored as a byte array.
			byte[] guid = (byte[])dataItem.Values["objectGuid"];

			try
			{
				this.userUISettings.Basket.Items.Add(new BasketItem(guid, dataItem.Name));
				// Incremented only after Add succeeds, so a row rejected for size is not counted.
				countAddedObjects++;
			}
			catch (BasketSizeExceededException ex)
			{
				basketSizeExceededException = ex;
				this.StopExecuting = true;
			}
		}

		public override object Finish()
		{
			// Settings are saved only when at least one item was added; otherwise there is nothing
			// to persist.
			if (countAddedObjects > 0)
			{
				OperationResult result;
				try
				{
					AuthenticatedUserInfo.GetCurrentUserInfo(View.Context).SaveUISettings(userUISettings, View.Context);
					// Example: one added object gives the fixed singular message; three give the
					// template formatted with 3.
					if (countAddedObjects == 1)
					{
						result = new OperationResult(Strings.AddObjectsToBasket, Strings.ObjectAddedToBasket, OperationResultType.Success);
					}
					else
					{
						var message = string.Format(CultureInfo.CurrentCulture, Strings.ObjectsAddedToBasketTemplate, countAddedObjects);
						result = new OperationResult(Strings.AddObjectsToBasket, message, OperationResultType.Success);
					}

					// Some rows were added before the limit was hit, so the success is turned into
					// a warning with the limit message appended after a space.
					if (basketSizeExceededException != null)
					{
						result = new OperationResult(result.OperationName, result.ResultMessage + " "
							+ basketSizeExceededException.Message, OperationResultType.Warning);
					}
				}
				catch (System.Runtime.InteropServices.COMException ex)
				{
					// If saving fails, this error replaces the success result, and the size-limit
					// note is not added.
					result = OperationResult.CreateErrorOperationResult(Strings.AddObjectsToBasket, ex, null);
				}

				this.OperationResults.Add(result);
			}
			else if (basketSizeExceededException != null)
			{
				// Nothing was added because the first add already exceeded the limit, so the
				// result is an error rather than a warning.
				OperationResult result = new OperationResult(Strings.AddObjectsToBasket, basketSizeExceededException.Message, OperationResultType.Error);
				OperationResults.Add(result);
			}

			base.Finish();
			return null;
		}
	}
}
