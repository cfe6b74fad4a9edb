using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Builds a filter matching the objects whose GUIDs the target object lists in a membership
    /// property (members or parent groups). At most the size limit of GUIDs is used; when there
    /// are more, the builder reports a warning.
    /// </summary>
    internal abstract class FetchMembershipItemsAsyncFilterBuilder : AsyncFilterBuilder
    {
        private readonly IAdmTop targetObject;
        private readonly int sizeLimit;
        private OperationResult operationResult;

        protected FetchMembershipItemsAsyncFilterBuilder(IAdmTop targetObject, int sizeLimit)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            this.targetObject = targetObject;
            this.sizeLimit = sizeLimit;
        }

        /// <summary>
        /// The property holding the GUIDs of the membership items.
        /// </summary>
        protected abstract string MembershipPropertyName { get; }

        /// <summary>
        /// The warning shown when the items exceed the size limit; null shows none.
        /// </summary>
        protected abstract string SizeLimitExceedsMessage { get; }

        public override IAsyncResult BeginBuildFilter(AsyncCallback callback, object state)
        {
            AsyncResult<string> localResult = new AsyncResult<string>(callback, state);
            GetInfoExDelegate handler = new GetInfoExDelegate(((IADs)targetObject).GetInfoEx);
            handler.BeginInvoke(new object[] { MembershipPropertyName }, 0,
                new AsyncCallback(GetInfoExComplete), new object[] { localResult, handler });
            return localResult;
        }

        public override string EndBuildFilter(IAsyncResult asyncResult)
        {
            if (asyncResult == null)
            {
                throw new ArgumentNullException("asyncResult");
            }

            return ((AsyncResult<string>)asyncResult).EndInvoke();
        }

        public override OperationResult GetOperationResult()
        {
            return operationResult;
        }

        private delegate void GetInfoExDelegate(object propertyNames, int reserved);

        private void GetInfoExComplete(IAsyncResult asyncResult)
        {
            object[] objects = (object[])asyncResult.AsyncState;
            AsyncResult<string> localResult = (AsyncResult<string>)objects[0];
            GetInfoExDelegate handler = (GetInfoExDelegate)objects[1];

            string filter;
            try
            {
                handler.EndInvoke(asyncResult);

                byte[][] guidValues = AdsiHelper.GetPropertyValues<byte[]>(
                    (Interop.Adsi.Cache.IADsPropertyList)targetObject, MembershipPropertyName);

                if (guidValues == null || guidValues.Length == 0)
                {
                    // No items: a filter that matches nothing.
                    filter = "(!(objectClass=*))";
                }
                else
                {
                    if (sizeLimit > 0 && guidValues.Length > sizeLimit)
                    {
                        Array.Resize(ref guidValues, sizeLimit);
                        if (SizeLimitExceedsMessage != null)
                        {
                            operationResult = new OperationResult(SizeLimitExceedsMessage, OperationResultType.Warning);
                        }
                    }
                    filter = FilterBuilder.CombineWithOr("objectGuid", guidValues);
                }
            }
            catch (Exception e)
            {
                localResult.SetAsCompleted(e, false);
                return;
            }

            localResult.SetAsCompleted(filter, false);
        }
    }
}
