/*
 * Adds the grid's selected rows to the current user's basket. Prepare loads the user's UI settings
 * and resets the counter. ProcessRow then runs once per row: directory rows are added to the
 * in-memory basket by objectGuid, and other object rows get error results. Finish saves the
 * settings once and reports a single summary result. If the basket overflows, further rows are
 * stopped and the summary becomes a warning, or an error when nothing was added. ProcessRow needs
 * Prepare to have run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Basket;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class AddToBasketOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		/// <summary>
		/// The only row value ProcessRow reads; a directory row without it gets an error result
		/// instead of a basket item.
		/// </summary>
		private static readonly string[] requiredFieldNames = new[] { "objectGuid" };

		private UserUISettings userUISettings;
		private int countAddedObjects;
		/// <summary>
		/// Set when the basket rejects an item; Finish uses it to append a warning, or to report an
		/// error when nothing was added.
		/// </summary>
		private BasketSizeExceededException basketSizeExceededException;
	
		public override bool ContinueIfOperationLeft
		{
			get { return true; }
		}

		public override string StatusMessage
		{
			get { return CommonStrings.AddingObjectsToBasket; }
		}

		public override ICollection<string> GetRequiredFieldNames()
		{
			return requiredFieldNames;
		}

		public override void Prepare(IGridView gridView)
		{
			base.Prepare(gridView);
			// Loaded once per run, so every row lands in the same basket object, which Finish
			// saves in a single call.
			userUISettings = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context).LoadUserSettings(View.Context);
			countAddedObjects = 0;
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}
			// Reached when ProcessRow is called without a prior Prepare.
			if (userUISettings == null)
			{
				throw new InvalidOperationException();
			}

			GridViewObjectRowDataItem objItem = rowDataItem as GridViewObjectRowDataItem;
			if (objItem == null)
			{
				// Rows that are not object rows are skipped without any result.
				return;
			}

			DirectoryGridViewRowDataItem dirObj = objItem as DirectoryGridViewRowDataItem;
			if (dirObj == null)
			{
				// Object rows from a non-directory source can't be added; the error names the
				// object.
				string currentMessage = string.Format(CultureInfo.CurrentCulture, CommonStrings.AddToBasketTemplate, objItem.Name);
				string errorMessage = CommonStrings.ErrorAddObjectNotDirectoryObj;
				var res = new OperationResult(currentMessage, errorMessage, OperationResultType.Error);
				OperationResults.Add(res);
				return;
			}
			if (!dirObj.Values.ContainsKey("objectGuid"))
			{
				string customMessage = AdsiHelper.GetObjectFullName(new AdsPath(dirObj.Key));
				string errorMessage = ExceptionHelper.FormatMessage(CommonStrings.ErrorAddToBasketObjectIdTemplate, customMessage);
				var res = new OperationResult(errorMessage, OperationResultType.Error);
				OperationResults.Add(res);
				return;
			}

			// The cast assumes the stored value is a byte array.
			var objectGuid = (byte[])dirObj.Values["objectGuid"];
			try
			{
				userUISettings.Basket.Items.Add(
					new BasketItem(objectGuid, dirObj.Name));
				countAddedObjects++;
			}
			catch (BasketSizeExceededException ex)
			{
				// The rejected item is not counted; setting StopExecuting keeps the remaining rows
				// from being processed.
				basketSizeExceededException = ex;
				StopExecuting = true;
			}
		}

		public override object Finish()
		{
			// Nothing is saved unless at least one item was added.
			if (countAddedObjects > 0)
			{
				OperationResult addedOperationResult;
				try
				{
					AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
					userInfo.SaveUISettings(userUISettings, View.Context);

					// Singular text for one object; otherwise the count goes into the template,
					// e.g. 3 added formats the template with 3.
					if (countAddedObjects == 1)
					{
						addedOperationResult =
							new OperationResult(
								CommonStrings.AddObjectsToBasket,
								CommonStrings.ObjectAddedToBasket,
								OperationResultType.Success);
					}
					else
					{
						string resultMessage = string.Format(
							CultureInfo.CurrentCulture,
							CommonStrings.ObjectsAddedToBasketTemplate,
							countAddedObjects);
						addedOperationResult =
							new OperationResult(
								CommonStrings.AddObjectsToBasket,
								resultMessage,
								OperationResultType.Success);
					}
					// Partial success: the overflow text is appended to the success message and
					// the result becomes a warning.
					if (basketSizeExceededException != null)
					{
						addedOperationResult = new OperationResult(
							addedOperationResult.OperationName,
							addedOperationResult.ResultMessage + " " + basketSizeExceededException.Message,
							OperationResultType.Warning);
					}
				}
				catch (COMException ex)
				{
					// A COM failure while saving replaces the success result with an error, even
					// though items were counted as added.
					addedOperationResult = OperationResult.CreateErrorOperationResult(
						CommonStrings.AddObjectsToBasket, ex, null);
				}
				OperationResults.Add(addedOperationResult);
			}
			else if (basketSizeExceededException != null)
			{
				// The overflow happened before anything was added, so the only result is an error.
				var res = new OperationResult(
					CommonStrings.AddObjectsToBasket,
					basketSizeExceededException.Message,
					OperationResultType.Error);
				OperationResults.Add(res);
			}

			base.Finish();
			return null;
		}
	}
}
