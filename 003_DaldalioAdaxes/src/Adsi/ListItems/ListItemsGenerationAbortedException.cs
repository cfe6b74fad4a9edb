/*
 * The exception raised when list item generation is aborted. Its first two constructors set
 * HResult from the Win32 code ErrorListItemsGenerationAbortedCode through ComHresult.FromWin32,
 * and the first one also uses the localized cancellation message. The serialization constructor
 * restores a serialized instance. Clone builds a copy with a new inner exception but the same
 * message and HResult.
 */
using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    [Serializable]
    public class ListItemsGenerationAbortedException : DirectoryComException
    {
        private const int ErrorListItemsGenerationAbortedCode = 1223;

        public ListItemsGenerationAbortedException() : base(AdsiStrings.ErrorListItemsGenerationCancelled, ComHresult.FromWin32(ErrorListItemsGenerationAbortedCode))
        {
        }

        public ListItemsGenerationAbortedException(string message) : base(message, ComHresult.FromWin32(ErrorListItemsGenerationAbortedCode))
        {
        }

        /// <summary>
        /// This overload sets no HRESULT; Clone copies the code of the original onto the clone.
        /// </summary>
        public ListItemsGenerationAbortedException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// This constructor is used by runtime serialization to rebuild the exception, with the
        /// base class restoring its state.
        /// </summary>
        protected ListItemsGenerationAbortedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override Exception Clone(Exception innerException)
        {
            var clone = new ListItemsGenerationAbortedException(this.Message, innerException);
            clone.HResult = this.HResult;
            return clone;
        }
    }
}
