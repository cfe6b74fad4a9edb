/*
 * Remoting hooks for IDirectorySearch calls whose parameters are native pointers: pointer data is
 * turned into managed values to travel in messages and rebuilt as native memory on the other side.
 * The four abstract methods are the stages of one call in order: client call, server call, server
 * return, client return. Message properties carry values between stages. Each server-return stage
 * copies the client pointer from the call message to the result so the client-return stage can
 * find it. GetMessageProcessor returns null for methods that have no processor.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.NonAutomation;
using Daldalio.Remoting.Messaging;

namespace Daldalio.Adaxes.Remoting;

abstract class MethodMessageProcessor
{
    /// <summary>
    /// Map from IDirectorySearch method to its processor, filled lazily by Processors.
    /// </summary>
    static Dictionary<MethodBase, MethodMessageProcessor> processors;
    public abstract MethodCallMessage ProcessClientCallMethodMessage(MethodCallMessage message);
    public abstract MethodCallMessage ProcessServerCallMethodMessage(MethodCallMessage message);
    public abstract MethodCallResultMessage ProcessServerReturnMethodMessage(MethodCallMessage callMsg, MethodCallResultMessage resultMsg);
    public abstract MethodCallResultMessage ProcessClientReturnMethodMessage(MethodCallMessage callMsg, MethodCallResultMessage resultMsg);

    /// <summary>
    /// Built without a lock: concurrent first callers may each build a dictionary, but
    /// CompareExchange publishes only the first and the others get that one back, so all callers
    /// share one instance.
    /// </summary>
    static Dictionary<MethodBase, MethodMessageProcessor> Processors
    {
        get
        {
            if (processors == null)
            {
                var processorsLocal = new Dictionary<MethodBase, MethodMessageProcessor>();
                var searchIntf = typeof(IDirectorySearch);
                var method = searchIntf.GetMethod("SetSearchPreference");
                processorsLocal.Add(method, new SetSearchPreferenceProcessor());
                method = searchIntf.GetMethod("GetColumn");
                processorsLocal.Add(method, new GetColumnProcessor());
                method = searchIntf.GetMethod("FreeColumn");
                processorsLocal.Add(method, new FreeColumnProcessor());

                return Interlocked.CompareExchange(ref processors, processorsLocal, null) ?? processorsLocal;
            }

            return processors;
        }
    }

    /// <summary>
    /// Lookup uses MethodBase equality, so the message must resolve to the same interface methods
    /// registered above; null means no processor is registered.
    /// </summary>
    public static MethodMessageProcessor GetMessageProcessor(MethodCallMessage message)
    {
        var mi = message.GetMethodInfoSafe();
        if (!Processors.TryGetValue(mi, out var result))
        {
            return null;
        }
        return result;
    }

    protected MethodMessageProcessor()
    {
    }

    /// <summary>
    /// Handles SetSearchPreference(pointer, count). The client's native preference array is read
    /// into AdsSearchPrefInfo[], rebuilt as native memory on the server for the real call, then
    /// read back and freed, so UpdateSearchPreferencesStatus can apply the server's copy to the
    /// client's array.
    /// </summary>
    class SetSearchPreferenceProcessor : MethodMessageProcessor
    {
        const string nameClientPtrSearchPrefs = "clientPtrSearchPrefs";
        const string nameServerPtrSearchPrefs = "serverPtrSearchPrefs";
        const string nameNumberSearchPrefs = "numberSearchPrefs";
        const string nameSearchPrefs = "searchPrefs";

        public override MethodCallMessage ProcessClientCallMethodMessage(MethodCallMessage message)
        {
            var ptr = (System.IntPtr)message.Parameters[0].Value;
            var count = (int)message.Parameters[1].Value;
            // Stored as a long; the return stages turn it back into a pointer with new
            // IntPtr(long).
            message.SetProperty(nameClientPtrSearchPrefs, ptr.ToInt64());
            var prefs = DirectorySearchMarshaler.MarshalSearchPreferencesFromUnmanaged(ptr, count);
            // When marshaling yields null no preferences property is set, and the server stage
            // then passes a zero pointer and records a count of 0.
            if (prefs != null)
            {
                message.SetProperty(nameSearchPrefs, prefs);
            }
            return message;
        }

        public override MethodCallMessage ProcessServerCallMethodMessage(MethodCallMessage message)
        {
            var prefs = message.GetProperty<AdsSearchPrefInfo[]>(nameSearchPrefs);
            var ptr = System.IntPtr.Zero;
            if (prefs != null)
            {
                ptr = DirectorySearchMarshaler.MarshalSearchPreferencesToUnmanaged(prefs);
            }
            // Parameter 0 now points at server memory; the client pointer survives only in the
            // property.
            message.Parameters[0].Value = ptr;
            // Pointer and count are recorded so the server-return stage can read back and free
            // this allocation.
            message.SetProperty(nameServerPtrSearchPrefs, ptr.ToInt64());
            message.SetProperty(nameNumberSearchPrefs, prefs == null ? 0 : prefs.Length);
            return message;
        }

        public override MethodCallResultMessage ProcessServerReturnMethodMessage(MethodCallMessage callMsg, MethodCallResultMessage resultMsg)
        {
            // Carries the client pointer into the result for the client-return stage.
            callMsg.CopyPropertiesTo(resultMsg, nameClientPtrSearchPrefs);
            var serverPtrProp = callMsg.GetProperty<object>(nameServerPtrSearchPrefs);
            // A missing property or a zero pointer means nothing was allocated, so nothing is read
            // or freed.
            if (serverPtrProp == null)
            {
                return resultMsg;
            }
            var serverPtr = new System.IntPtr((long)serverPtrProp);
            var numberProp = callMsg.GetProperty<object>(nameNumberSearchPrefs);
            if (numberProp == null)
            {
                return resultMsg;
            }
            var number = (int)numberProp;
            if (serverPtr == System.IntPtr.Zero)
            {
                return resultMsg;
            }
            try
            {
                // Read after the call has run on the server, so the result carries the array as it
                // stands then.
                AdsSearchPrefInfo[] prefs = DirectorySearchMarshaler.MarshalSearchPreferencesFromUnmanaged(serverPtr, number);
                resultMsg.SetProperty(nameSearchPrefs, prefs);
            }
            finally
            {
                // Runs in finally, so the server allocation is freed even if reading it back
                // throws.
                DirectorySearchMarshaler.FreeSearchPreferences(serverPtr, number);
            }
            return resultMsg;
        }

        public override MethodCallResultMessage ProcessClientReturnMethodMessage(MethodCallMessage callMsg, MethodCallResultMessage resultMsg)
        {
            // Writes back only when the client pointer was recorded and is non-zero and the server
            // sent preferences.
            var clientPtrProp = resultMsg.GetProperty<object>(nameClientPtrSearchPrefs);
            if (clientPtrProp == null)
            {
                return resultMsg;
            }
            var clientPtr = new System.IntPtr((long)clientPtrProp);
            if (clientPtr == System.IntPtr.Zero)
            {
                return resultMsg;
            }
            var searchPrefs = resultMsg.GetProperty<AdsSearchPrefInfo[]>(nameSearchPrefs);
            if (searchPrefs == null)
            {
                return resultMsg;
            }
            DirectorySearchMarshaler.UpdateSearchPreferencesStatus(searchPrefs, clientPtr);
            return resultMsg;
        }
    }

    /// <summary>
    /// Handles GetColumn, whose parameter at index 2 points to memory the call fills with a column.
    /// The server allocates its own empty column, the call fills it, the server-return stage reads
    /// it into an AdsSearchColumn and frees it, and the client-return stage writes it into the
    /// client's memory.
    /// </summary>
    class GetColumnProcessor : MethodMessageProcessor
    {
        const string nameClientPtrSearchColumn = "clientPtrSearchColumn";
        const string nameServerPtrSearchColumn = "serverPtrSearchColumn";
        const string nameSearchColumn = "searchColumn";

        public override MethodCallMessage ProcessClientCallMethodMessage(MethodCallMessage message)
        {
            var clientPtr = (System.IntPtr)message.Parameters[2].Value;
            // Stored as an IntPtr, not a long as in SetSearchPreference, so the return stages cast
            // it straight back.
            message.SetProperty(nameClientPtrSearchColumn, clientPtr);
            return message;
        }

        public override MethodCallMessage ProcessServerCallMethodMessage(MethodCallMessage message)
        {
            // The server ignores the client's pointer and gives the call freshly allocated empty
            // memory to fill.
            var serverPtr = DirectorySearchMarshaler.AllocateMemoryForEmptyAdsSearchColumn();
            message.Parameters[2].Value = serverPtr;
            message.SetProperty(nameServerPtrSearchColumn, serverPtr);
            return message;
        }

        public override MethodCallResultMessage ProcessServerReturnMethodMessage(MethodCallMessage callMsg, MethodCallResultMessage resultMsg)
        {
            callMsg.CopyPropertiesTo(resultMsg, nameClientPtrSearchColumn);
            var serverPtrProp = callMsg.GetProperty<object>(nameServerPtrSearchColumn);
            if (serverPtrProp == null)
            {
                return resultMsg;
            }
            var serverPtr = (System.IntPtr)serverPtrProp;
            if (serverPtr == System.IntPtr.Zero)
            {
                return resultMsg;
            }
            try
            {
                AdsSearchColumn column = DirectorySearchMarshaler.MarshalSearchColumnFromUnmanaged(serverPtr);
                resultMsg.SetProperty(nameSearchColumn, column);
            }
            finally
            {
                // Runs in finally, so the server column is freed even if marshaling fails.
                DirectorySearchMarshaler.FreeAdsColumn(serverPtr);
            }
            return resultMsg;
        }

        public override MethodCallResultMessage ProcessClientReturnMethodMessage(MethodCallMessage callMsg, MethodCallResultMessage resultMsg)
        {
            var clientPtrProp = resultMsg.GetProperty<object>(nameClientPtrSearchColumn);
            if (clientPtrProp == null)
            {
                return resultMsg;
            }
            var clientPtr = (System.IntPtr)clientPtrProp;
            if (clientPtr == System.IntPtr.Zero)
            {
                return resultMsg;
            }
            var column = resultMsg.GetProperty<AdsSearchColumn>(nameSearchColumn);
            if (column == null)
            {
                return resultMsg;
            }
            // Copies the server's column into the client's memory, completing GetColumn's output
            // for the local caller.
            DirectorySearchMarshaler.WriteAdsColumnToUnmanaged(column, clientPtr);
            return resultMsg;
        }
    }

    /// <summary>
    /// Handles FreeColumn on the client side: the fields of the client's column are freed locally,
    /// and the server receives only a zero pointer.
    /// </summary>
    class FreeColumnProcessor : MethodMessageProcessor
    {
        public override MethodCallMessage ProcessClientCallMethodMessage(MethodCallMessage message)
        {
            DirectorySearchMarshaler.FreeAdsColumnFields((System.IntPtr)message.Parameters[0].Value);
            return message;
        }

        public override MethodCallMessage ProcessServerCallMethodMessage(MethodCallMessage message)
        {
            // The server's own column copy was already freed in GetColumnProcessor's server-return
            // stage, so nothing on the server side refers to it.
            message.Parameters[0].Value = System.IntPtr.Zero;
            return message;
        }

        public override MethodCallResultMessage ProcessServerReturnMethodMessage(MethodCallMessage callMsg, MethodCallResultMessage resultMsg)
        {
            return resultMsg;
        }

        public override MethodCallResultMessage ProcessClientReturnMethodMessage(MethodCallMessage callMsg, MethodCallResultMessage resultMsg)
        {
            return resultMsg;
        }
    }
}
