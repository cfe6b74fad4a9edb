/*
 * Shows the approvers of one approval request as a directory-object list box with icons, a header,
 * multiple selection and name, mail and telephone columns. Its rows are loaded through a callback.
 * The handler key and operation name say where that callback goes, and
 * AddCallbackOperationArguments adds the request id kept in view state to the arguments sent.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using ManageDirectoryWebResources = global::Resources.ManageDirectoryStrings;
using Strings = global::Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.ApprovalRequests.Controls
{
    /// <summary>
    /// The list of approvers of approval request.
    /// </summary>
    public class ViewRequestApproversListBox : DirectoryObjectListBox
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="ViewRequestApproversListBox"/> class.
        /// </summary>
        public ViewRequestApproversListBox()
        {
            ShowIcons = true;
            ShowHeader = true;
            AllowMultipleSelection = true;
            EmptyListMessage = Strings.NoApproversMessage;

            // The schema is fetched once so both added columns take their titles from the display
            // names of the mail and telephoneNumber properties it defines.
            var context = HttpContextImpl.GetCurrent(this.Context);
            var schema = AdsiSchemaHelper.GetNearestServiceSchema(context);

            // The name column gets weight 2 against the weight 1 passed for each added column.
            NameColumn.ColumnWidthWeight = 2;
            NameColumn.Title = ManageDirectoryWebResources.Name;

            var mailColumn = new ListBoxColumn("mail",
                AdsiSchemaHelper.GetPropertyDisplayName("mail", null, schema), 1);
            Columns.Add(mailColumn);

            var phoneColumn = new ListBoxColumn("telephoneNumber",
                AdsiSchemaHelper.GetPropertyDisplayName("telephoneNumber", null, schema), 1);
            Columns.Add(phoneColumn);
        }
        #endregion

        #region Callback members

        /// <inheritdoc />
        protected override string CallbackRequestHandlerKey
        {
            get { return "ApprovalRequestHandler"; }
        }

        /// <inheritdoc />
        protected override string CallbackOperationName
        {
            get { return "LoadRequestApprovers"; }
        }

        /// <inheritdoc />
        protected override void AddCallbackOperationArguments(IDictionary<string, object> arguments)
        {
            if (arguments == null)
            {
                throw new System.ArgumentNullException("arguments");
            }
            // Base arguments go in first; the request id is then added alongside them under its
            // own key.
            base.AddCallbackOperationArguments(arguments);
            // The getter falls back to an empty string, so a list box whose id was never set sends
            // only the base arguments.
            if (!string.IsNullOrEmpty(ApprovalRequestId))
            {
                arguments.Add("ApprovalRequestId", ApprovalRequestId);
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets approval request GUID.
        /// </summary>
        public string ApprovalRequestId
        {
            get { return ViewStateAccessor.GetValue("approvalRequestId", string.Empty); }
            set { ViewStateAccessor.SetValue("approvalRequestId", value); }
        }
        #endregion
    }
}
