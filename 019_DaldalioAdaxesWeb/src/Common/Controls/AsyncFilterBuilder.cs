/*
 * Defines a Begin/End asynchronous pattern for producing an LDAP filter string, with an optional
 * operation result. The AND composite hands the asynchronous work to an inner builder. On
 * completion it joins the inner filter with a fixed second filter through
 * FilterBuilder.CombineWithAnd and reports the inner builder's operation result.
 */
using System;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public abstract class AsyncFilterBuilder
    {
        public abstract IAsyncResult BeginBuildFilter(AsyncCallback callback,
            object state);

        public abstract string EndBuildFilter(IAsyncResult asyncResult);

        /// <summary>
        /// The base returns null when there is no operation result to report.
        /// </summary>
        public virtual OperationResult GetOperationResult()
        {
            return null;
        }
    }

    public class AndCompositeAsyncFilterBuilder : AsyncFilterBuilder
        {
            readonly AsyncFilterBuilder firstPartBuilder;
            readonly string secondPart;

            public AndCompositeAsyncFilterBuilder(AsyncFilterBuilder firstPartBuilder,
                string secondPart)
            {
                if (firstPartBuilder == null)
                    throw new ArgumentNullException("firstPartBuilder");

                this.firstPartBuilder = firstPartBuilder;
                // secondPart is not checked here; a null value goes straight to CombineWithAnd.
                this.secondPart = secondPart;
            }

            public override IAsyncResult BeginBuildFilter(AsyncCallback callback,
                object state)
            {
                // The inner builder's IAsyncResult is returned unchanged. EndBuildFilter must
                // receive this same object, because it passes it on to the inner builder's End
                // call.
                return firstPartBuilder.BeginBuildFilter(callback, state);
            }

            public override string EndBuildFilter(IAsyncResult asyncResult)
            {
                string firstPart = firstPartBuilder.EndBuildFilter(asyncResult);
                return FilterBuilder.CombineWithAnd(firstPart, secondPart);
            }

            public override OperationResult GetOperationResult()
            {
                return firstPartBuilder.GetOperationResult();
            }
        }
}
