using System;
using Resources;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Represents a "Delete Object" grid view operation.
    /// </summary>
    public class DeleteObjectGridViewOperation : LinkGridViewOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteObjectGridViewOperation"/>
        /// class.
        /// </summary>
        public DeleteObjectGridViewOperation()
            : base()
        {
            Title = Strings.Delete;
            // Deletion always asks for confirmation on the client before it posts back.
            ConfirmationMessage = CommonStrings.ConfirmDeleteObjects;
        }

        /// <summary>
        /// Called by default implementation of the
        /// <see cref="Execute"/> method to create an instance
        /// of a class that implements logic of operation execution.
        /// </summary>
        /// <returns>A newly-created instance of a class that
        /// implements logic of operation execution.</returns>
        protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
        {
            return new DeleteObjectOperationExecutor();
        }
    }
}
