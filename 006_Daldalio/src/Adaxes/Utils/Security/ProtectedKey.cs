/*
 * Holds key bytes that are encrypted in place with ProtectedMemory for the current process while
 * idle. Callers call Unprotect, read Data, then dispose the returned handle to re-encrypt. Data is
 * allowed only while unprotected, and Clone and Unprotect only while protected. The constructor
 * encrypts the caller's own array, not a copy.
 */
using System;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.Utils.Security
{
    /// <summary>
    /// Provides a key as a sequence of bytes protected from dumping into a pagefile and in a core memory.
    /// </summary>
    /// <remarks>
    /// This type is not thread-safe.
    /// </remarks>
    internal sealed class ProtectedKey
    {
        private bool isProtected;
        private readonly byte[] protectedData;

        /// <summary>
        /// ProtectedMemory needs the array length to be a multiple of 16 bytes.
        /// </summary>
        public ProtectedKey(byte[] data)
        {
            this.protectedData = data;
            Protect();
        }

        private ProtectedKey(bool isProtected, byte[] protectedData)
        {
            this.isProtected = isProtected;
            this.protectedData = protectedData;
        }

        public byte[] Data
        {
            get
            {
                if (isProtected)
                {
                    throw new InvalidOperationException();
                }
                return this.protectedData;
            }
        }

        public ProtectedKey Clone()
        {
            if (!isProtected)
            {
                throw new InvalidOperationException();
            }

            // Copies the still-encrypted bytes, so the clone starts protected and can be
            // unprotected separately.
            return new ProtectedKey(true, (byte[])protectedData.Clone());
        }

        public IDisposable Unprotect()
        {
            if (!isProtected)
            {
                throw new InvalidOperationException();
            }

            ProtectedMemory.Unprotect(this.protectedData, MemoryProtectionScope.SameProcess);

            this.isProtected = false;
            return new UndoUnprotectHandler(this);
        }

        private void Protect()
        {
            ProtectedMemory.Protect(this.protectedData, MemoryProtectionScope.SameProcess);
            this.isProtected = true;
        }

        private sealed class UndoUnprotectHandler : IDisposable
        {
            private readonly ProtectedKey owner;

            public UndoUnprotectHandler(ProtectedKey owner)
            {
                this.owner = owner;
            }

            public void Dispose()
            {
                // A second dispose, or one after the key is protected again, does nothing, so the
                // bytes are never encrypted twice.
                if (this.owner.isProtected)
                {
                    return;
                }

                this.owner.Protect();
            }
        }
    }
}
