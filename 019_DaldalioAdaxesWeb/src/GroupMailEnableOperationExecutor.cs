using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Provides email enable operation for groups.
        /// </summary>
        public class GroupMailEnableOperationExecutor : ExchangeTaskCrossPageDataOperationExecutor
        {
            /// <summary>
            /// Only groups are offered for this task. The comparison ignores case.
            /// </summary>
            private static readonly HashSet<string> supportedObjectClasses =
                new HashSet<string>(new string[] { "group" }, StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// groupType must be loaded into the rows, because ExtractDataItem reads it to filter
            /// out non-universal groups.
            /// </summary>
            private static readonly string[] requiredFieldNames = new string[] { "objectClass", "groupType" };

            /// <summary>
            /// Not readonly: ExtractDataItem replaces this message when it skips a group, so the
            /// "no objects" error explains why.
            /// </summary>
            private string noObjectsErrorMessage = Strings.ErrorCanNotEstablishEmailAddress;

            /// <summary>
            /// Initializes a new instance of the <see cref="GroupMailEnableOperationExecutor"/> class.
            /// </summary>
            public GroupMailEnableOperationExecutor()
            {
            }

            /// <summary>
            /// Gets the exchange task.
            /// </summary>
            protected override ExchangeTask ExchangeTask
            {
                get
                {
                    return ExchangeTask.GroupMailEnable;
                }
            }

            /// <summary>
            /// Gets a <see cref="T:System.Collections.Generic.HashSet`1"/> of object classes,
            /// that are determined as supported by this instance.
            /// </summary>
            protected override HashSet<string> SupportedObjectClasses
            {
                get { return supportedObjectClasses; }
            }

            /// <summary>
            /// Gets the error message that is used when there are no valid objects
            /// to perform the operation.
            /// </summary>
            protected override string NoObjectsErrorMessage
            {
                get { return noObjectsErrorMessage; }
            }

            /// <summary>
            /// Ensures the operation can be performed.
            /// </summary>
            /// <param name="exchangeMailOps">The exchange mail ops.</param>
            protected override void EnsureOperationCanBePerformed(IAdmExchangeMailOps exchangeMailOps)
            {
                if (exchangeMailOps == null)
                {
                    throw new ArgumentNullException("exchangeMailOps");
                }

                // A group that is already a mail-enabled recipient is rejected with an error
                // rather than enabled twice.
                if (exchangeMailOps.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED)
                {
                    throw new DirectoryComException(Strings.RecipientAlreadyHasEmailAddress);
                }
            }

            /// <summary>
            /// Returns a collection of field names that are required to be loaded
            /// into grid rows.
            /// </summary>
            /// <remarks>
            /// Return an empty collection in cases when no additional fields are needed.
            /// </remarks>
            public override ICollection<string> GetRequiredFieldNames()
            {
                return requiredFieldNames;
            }

            /// <summary>
            /// Covers the specified <paramref name="rowDataItem"/>.
            /// </summary>
            /// <remarks>
            /// Returns the group object info only for universal groups.
            /// </remarks>
            /// <param name="rowDataItem">
            /// The <see cref="T:Daldalio.Adaxes.Web.GridViewRowDataItem"/> to process.
            /// </param>
            protected override DirectoryObjectInfo ExtractDataItem(GridViewRowDataItem rowDataItem)
            {
                DirectoryObjectInfo groupObjectInfo = (DirectoryObjectInfo)base.ExtractDataItem(rowDataItem);
                if (groupObjectInfo == null)
                {
                    return null;
                }

                ADS_GROUP_TYPE_ENUM groupType = (ADS_GROUP_TYPE_ENUM)groupObjectInfo.GetPropertyValue<int>("groupType");
                // Checks the universal flag bit, so other bits in groupType (such as the security
                // flag) do not affect the test.
                if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) == ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP)
                {
                    return groupObjectInfo;
                }
                else
                {
                    // Once set, this message remains for the rest of this instance's run, even if
                    // later rows are universal groups.
                    this.noObjectsErrorMessage = Strings.ErrorUniversalGroupCanBeMailEnabled;
                    return null;
                }
            }
        }
    }
}
