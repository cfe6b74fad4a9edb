/*
 * An immutable, serializable pairing of a ConfirmPasswordResultType with an untyped Data payload
 * left to the caller.
 */
using System;

namespace Daldalio.Adaxes.Adsi.ChangePassword
{
    [Serializable]
    public class ConfirmPasswordResult
    {
        public ConfirmPasswordResultType Type { get; }

        public object Data { get; }

        public ConfirmPasswordResult(ConfirmPasswordResultType type, object data)
        {
            Type = type;
            Data = data;
        }
    }
}
