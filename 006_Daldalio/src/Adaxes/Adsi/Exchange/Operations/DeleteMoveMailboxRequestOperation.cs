/*
 * Describes deleting the pending move-mailbox request of a directory object; only its display text
 * is defined here, and everything else comes from the move-request base class.
 */
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Deletes move mailbox request.
    /// </summary>
    internal class DeleteMoveMailboxRequestOperation : ProcessMoveMailboxRequestOperation
    {
        /// <param name="targetObject">Object with move mailbox request.</param>
        public DeleteMoveMailboxRequestOperation(IAdmObject targetObject)
            : base(targetObject)
        {
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Fills the localized template with the target object's display name under the current
            // culture.
            return string.Format(
                CultureInfo.CurrentCulture, ActionNameTemplates.ExchangeDeleteMoveMailboxRequestPresentCapitalizedTemplate,
                BuildTargetObjectDisplayName());
        }
    }
}
