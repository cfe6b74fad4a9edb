/*
 * Exposes a StatelessDirectoryChangesTracker for one container, optionally limited to some object
 * types, as a remotable object. GetStateSnapshot hands out the inner tracker's snapshot unchanged.
 * IsUpToDate accepts either that object or a byte array, which it deserializes with a
 * BinaryFormatter limited by a type binder. It lets the inner tracker check the state through a
 * ref argument, then returns the resulting state to the caller serialized as bytes.
 */
using System;
using System.IO;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Serialization.Binary;
using Daldalio.Serialization.Formatters.Binary;

namespace Daldalio.Adaxes.Utils
{
    public class AdmDirectoryChangesTracker : Remoting.AdmMarshalByRefObject, IAdmDirectoryChangesTracker
    {
        private readonly StatelessDirectoryChangesTracker directoryChangesTracker;

        public AdmDirectoryChangesTracker(AdsPath containerAdsPath) : this(containerAdsPath, null)
        {
        }

        public AdmDirectoryChangesTracker(AdsPath containerAdsPath, string[]? objectTypes)
        {
            if (containerAdsPath == null)
            {
                throw new ArgumentNullException(nameof(containerAdsPath));
            }

            this.directoryChangesTracker = new StatelessDirectoryChangesTracker(containerAdsPath, objectTypes);
        }


        public object GetStateSnapshot()
        {
            return directoryChangesTracker.GetStateSnapshot();
        }


        public bool IsUpToDate(ref object stateSnapshotArg)
        {
            // A new binder is built on each call and used both to read the incoming bytes and to
            // write the outgoing ones.
            ITypeNameBinder typeValidator = CreateTypeValidator();

            BinaryFormatter binFormatter = new BinaryFormatter().Safe(typeValidator);

            object state = stateSnapshotArg;
            // A snapshot that is not a byte array is passed to the inner tracker as it is.
            if (state is byte[] bytes)
            {
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    state = binFormatter.Deserialize(ms);
                }
            }

            bool upToDate = directoryChangesTracker.IsSnapshotUpToDate(ref state);

            // Clearing the argument first means the caller gets null when the inner tracker leaves
            // the state null. Otherwise the caller always gets bytes, even when it passed the
            // state object itself.
            stateSnapshotArg = null!;

            if (state != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    binFormatter.Serialize(ms, state);
                    stateSnapshotArg = ms.ToArray();
                }
            }

            return upToDate;
        }


        /// <summary>
        /// The binder's rules come from TypeNameBinderParams, which is given this assembly's name
        /// and the System.Core setting.
        /// </summary>
        private static ITypeNameBinder CreateTypeValidator()
        {
            return new TypeNameBinder(
                new TypeNameBinderParams()
                    .AddToBeQualified(typeof(AdmDirectoryChangesTracker).Assembly.GetName())
                    .AddSystemCoreToAllowed());
        }
    }
}
