/*
 * Renders the "operation to approve" cell of an approval-request grid as a one-row inner table.
 * The left cell holds an icon for the request's approval state, and the right cell holds the
 * operation description. The structured XML description is shown through
 * OperationDescriptionViewer when it is present and parses. Otherwise the plain-text description
 * is shown as an HTML-encoded label. The column sorts on the plain description and has no client
 * script type and no export field.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;
using Resources;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.ApprovalRequests.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using System.Web;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls
{
    public class ApprovalRequestOperationDescriptionColumn : GridViewColumn
    {
        protected override string ScriptTypeName
        {
            get
            {
                // Null means no client-side script type is registered for this column.
                return null;
            }
        }

        protected override bool Sortable
        {
            get
            {
                return true;
            }
        }

        protected override ReadOnlyCollection<string> SortFieldNames
        {
            get
            {
                return sortFieldNames;
            }
        }

        public override void PopulateCell(TableCell cell, GridViewRowDataItem dataItem)
        {
            if (cell == null)
            {
                throw new System.ArgumentNullException("cell");
            }

            if (dataItem == null)
            {
                throw new System.ArgumentNullException("dataItem");
            }

            Table table = new Table();            
            cell.Controls.Add(table);
            TableRow tableRow = new TableRow();
            table.Rows.Add(tableRow);

            TableCell imageCell = new TableCell();
            // The 1% and 99% widths keep the icon cell narrow and give the description nearly the
            // whole row.
            imageCell.Width = new Unit(1, UnitType.Percentage);
            tableRow.Cells.Add(imageCell);

            var image = new System.Web.UI.WebControls.Image();
            imageCell.Controls.Add(image);

            ApprovalStateInfo approvalStateInfo = null;
            if (dataItem.Values.ContainsKey("adm-ApprovalState"))
            {
                approvalStateInfo = ApprovalStateInfo.Create(
                    (ADM_APPROVALSTATE_ENUM)dataItem.Values["adm-ApprovalState"]);
            }
            // approvalStateInfo stays null when the state property is missing; it is also null if
            // Create returns null, and either case shows the unavailable-object icon with an N/A
            // alternate text.
            if (approvalStateInfo == null)
            {
                image.ImageUrl = CommonImages.BuildObjectTypeIconUrl("object.unavailable.png");
                image.AlternateText = Strings.NA;
            }
            else
            {
                image.ImageUrl =  "~/Images/" + approvalStateInfo.SmallIcon;
                image.AlternateText = approvalStateInfo.Title;
            }

            TableCell mainCell = new TableCell();
            mainCell.Width = new Unit(99, UnitType.Percentage);
            tableRow.Cells.Add(mainCell);

            // The flag is set when the XML property is missing or when the viewer raises
            // XmlParsingFailed. The handler is attached before DescriptionXml is assigned, so the
            // check right after the assignment only sees a failure raised during that assignment.
            bool createLabel = false;            

            if (dataItem.Values.ContainsKey("adm-DescriptionOfOperationToApproveXml"))
            {

                OperationDescriptionViewer viewer = new OperationDescriptionViewer();
                viewer.XmlParsingFailed += delegate
                    {
                        createLabel = true;
                    };
                viewer.DescriptionXml =
                    (string)dataItem.Values[
                    "adm-DescriptionOfOperationToApproveXml"];


                if (!createLabel)
                {
                    mainCell.Controls.Add(viewer);
                }
            }
            else
            {
                createLabel = true;
            }

            // The fallback label needs the plain description; without it the main cell stays
            // empty. The text is HTML-encoded, so any markup in it is shown as text.
            if (createLabel 
                && dataItem.Values.ContainsKey(
                "adm-DescriptionOfOperationToApprove"))
            {
                Label label = new Label();
                label.Text = HttpUtility.HtmlEncode((string)dataItem.Values[
                    "adm-DescriptionOfOperationToApprove"]);
                mainCell.Controls.Add(label);
            }
        }

        protected override IList<string> GetRequiredFieldNames()
        {
            return requiredFieldNames;
        }

        protected override string ExportFieldName
        {
            get { return null; }
        }

        #region private data

        /// <summary>
        /// All three fields are requested because PopulateCell reads both description forms and the
        /// approval state used for the icon.
        /// </summary>
        private static readonly string[] requiredFieldNames = new string[] 
            { 
                "adm-DescriptionOfOperationToApprove", 
                "adm-DescriptionOfOperationToApproveXml",
                "adm-ApprovalState",
            };

        /// <summary>
        /// Sorting uses only the plain-text description, since the XML form is not a useful sort
        /// key.
        /// </summary>
        private static readonly ReadOnlyCollection<string> sortFieldNames = new ReadOnlyCollection<string>(
            new string[] {
                "adm-DescriptionOfOperationToApprove"
            });

        #endregion
    }
}
