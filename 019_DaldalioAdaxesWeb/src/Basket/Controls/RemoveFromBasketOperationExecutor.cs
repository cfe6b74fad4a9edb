/*
 * Removes the selected grid rows from the current user's basket as one batch. Prepare loads the
 * user's UI settings and resets the counter, then ProcessRow removes each row's object ID from
 * that loaded copy. Finish saves the settings once and reports how many rows were removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Basket.UserControls;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;
using WebStrings = Daldalio.Adaxes.Web.Resources.Strings;

namespace Daldalio.Adaxes.Web.Basket.Controls
{
	public class RemoveFromBasketOperationExecutor : GridViewSelectedRowOperationExecutor
	{
		private UserUISettings userUISettings;
		private int countRemovedObjects;

		public override bool ContinueIfOperationLeft
		{
			get { return true; }
		}

		public override string StatusMessage
		{
			get { return Strings.RemovingFromBasket; }
		}

		/// <summary>
		/// Only objectGuid is needed, since it is the ID that basket items are removed by.
		/// </summary>
		public override ICollection<string> GetRequiredFieldNames()
		{
			return RemoveFromBasketOperationExecutor.requiredFields;
		}

		public override void Prepare(IGridView gridView)
		{
			base.Prepare(gridView);

			var userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
			userUISettings = userInfo.LoadUserSettings(View.Context);
			countRemovedObjects = 0;
		}

		public override void ProcessRow(GridViewRowDataItem rowDataItem)
		{
			if (rowDataItem == null)
			{
				throw new ArgumentNullException("rowDataItem");
			}
			// The settings stay null until Prepare runs, so calling ProcessRow before Prepare
			// throws.
			if (userUISettings == null)
			{
				throw new InvalidOperationException();
			}

			var directoryRowDataItem = rowDataItem as DirectoryGridViewRowDataItem;
			if (directoryRowDataItem != null)
			{
				// A directory row loaded without objectGuid cannot be matched to a basket item, so
				// it gets an error result and is not counted.
				if (!directoryRowDataItem.Values.ContainsKey("objectGuid"))
				{
					string errorMessage = string.Format(
						CultureInfo.CurrentCulture, Strings.ErrorRemoveFromBasketNoIdTemplate, rowDataItem.Name);
					var operationResult = new OperationResult(errorMessage, OperationResultType.Error);
					OperationResults.Add(operationResult);
					return;
				}

				var objectId = (byte[])directoryRowDataItem.Values["objectGuid"];
				userUISettings.Basket.Items.Remove(objectId);
				++countRemovedObjects;
				return;
			}

			// Rows for unavailable objects carry the GUID directly; rows of any other type fall
			// through and are ignored.
			var unavailableRowDataItem = rowDataItem as UnavailableObjectGridViewRowDataItem;
			if (unavailableRowDataItem != null)
			{
				byte[] objectId = unavailableRowDataItem.ObjectGuid.ToByteArray();
				userUISettings.Basket.Items.Remove(objectId);
				++countRemovedObjects;
				return;
			}
		}

		public override object Finish()
		{
			// Nothing is saved when no row was removed. The count appears in the message only for
			// two or more rows, e.g. 3 rows fill the template with 3. A COMException while saving
			// becomes an error result in place of the success message.
			if (countRemovedObjects > 0)
			{
				OperationResult operationResult;
				try
				{
					AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
					userInfo.SaveUISettings(userUISettings, View.Context);

					if (countRemovedObjects == 1)
					{
						operationResult = new OperationResult(WebStrings.ObjectRemoveFromBasket, OperationResultType.Success);
					}
					else
					{
						string resultMessage = string.Format(CultureInfo.CurrentCulture,
							WebStrings.ObjectsRemoveFromBasketTemplate, countRemovedObjects);
						operationResult = new OperationResult(resultMessage, OperationResultType.Success);
					}
				}
				catch (COMException ex)
				{
					operationResult = OperationResult.CreateErrorOperationResult(ex, null);
				}
				OperationResults.Add(operationResult);
			}
			base.Finish();
			return null;
		}

		private static readonly string[] requiredFields = new[] { "objectGuid" };
	}
}
