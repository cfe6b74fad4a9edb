using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Provides the move mailbox operation for users and inetOrgPersons with mailbox.
        /// </summary>
        public class MoveMailboxOperationExecutor : ExchangeTaskCrossPageDataOperationExecutor
        {
            private static readonly HashSet<string> supportedObjectClasses = new HashSet<string>(new string[]
                        { 
                            "user", 
                            "inetOrgPerson" 
                        }, StringComparer.OrdinalIgnoreCase);

            private static readonly string[] requiredProperties = new string[] { "homeMDB" };

            /// <summary>
            /// Returns a collection of field names that are required to be loaded
            /// into grid rows.
            /// </summary>
            /// <remarks>
            /// Return an empty collection in cases when no additional fields are needed.
            /// </remarks>
            public override ICollection<string> GetRequiredFieldNames()
            {
                // Case-insensitive union, so a field that both the base and this class request is
                // loaded only once.
                HashSet<string> requiredFieldNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                requiredFieldNames.UnionWith(base.GetRequiredFieldNames());
                // homeMDB is needed because ExtractDataItem uses its presence to decide whether a
                // mailbox exists.
                requiredFieldNames.UnionWith(requiredProperties);

                return requiredFieldNames;
            }

            /// <summary>
            /// Gets the exchange task.
            /// </summary>
            protected override ExchangeTask ExchangeTask
            {
                get
                {
                    return ExchangeTask.MoveMailbox;
                }
            }

            /// <summary>
            /// Gets a <see cref="T:System.Collections.Generic.HashSet`1"/> of object classes,
            /// that are determined as supported by this instance.
            /// </summary>
            protected override HashSet<string> SupportedObjectClasses
            {
                get { return MoveMailboxOperationExecutor.supportedObjectClasses; }
            }

            /// <summary>
            /// Gets the error message that is used when there are no valid objects
            /// to perform the operation.
            /// </summary>
            protected override string NoObjectsErrorMessage
            {
                get { return Strings.ErrorNoObjectsHaveMailbox; }
            }

            /// <summary>
            /// Extracts the <see cref="DirectoryObjectInfo"/> from the specified <paramref name="rowDataItem"/>.
            /// </summary>
            /// <param name="rowDataItem">The row data item.</param>
            /// <returns>
            /// A new instance of <see cref="DirectoryObjectInfo"/>.
            /// </returns>
            protected override DirectoryObjectInfo ExtractDataItem(GridViewRowDataItem rowDataItem)
            {
                DirectoryObjectInfo objInfo = base.ExtractDataItem(rowDataItem);
                if (objInfo == null)
                {
                    return null;
                }

                // Rows without homeMDB have no mailbox to move and are skipped. If every row is
                // skipped, the "no mailbox" error applies.
                if (!objInfo.Contains("homeMDB"))
                {
                    return null;
                }

                return objInfo;
            }
        }
    }
}
