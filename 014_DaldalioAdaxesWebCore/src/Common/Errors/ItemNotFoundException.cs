/*
 * An API exception for an item that cannot be found, reported with the code "itemNotFound"; its
 * three constructors follow the standard Exception ones.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Common.Errors
{
    public class ItemNotFoundException : ApiBaseException
    {
        public ItemNotFoundException() { }

        public ItemNotFoundException(string message)
            : base(message)
        { }

        public ItemNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        { }


        protected override string Code => "itemNotFound";
    }
}
