/*
 * An immutable, serializable pairing of a CanChangePasswordResultType with an untyped Data payload
 * that the caller interprets.
 */
using System;

namespace Daldalio.Adaxes.Adsi.ChangePassword
{
    [Serializable]
    public class CanChangePasswordResult
    {
        public CanChangePasswordResultType Type { get; }

        public object Data { get; }

        public CanChangePasswordResult(CanChangePasswordResultType type, object data)
        {
            Type = type;
            Data = data;
        }
    }
}
