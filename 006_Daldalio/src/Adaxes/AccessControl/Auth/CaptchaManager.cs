/*
 * Issues and checks proof-of-work puzzles. Create builds a puzzle with a random nonce and an
 * expiry, then signs it with HMAC-SHA256 under a rotating in-memory secret. Verify accepts a set
 * of distinct 8-byte seeds only if all of these hold: the puzzle has not expired, its signature
 * matches the current or the previous secret, and every seed brings the Blake2b hash of the puzzle
 * bytes below a difficulty threshold. SignatureSecrets owns the secrets and rotates them lazily
 * when a puzzle is signed. VerifiedPuzzles keeps the nonces of accepted puzzles until they expire,
 * so a solved puzzle is accepted once. Both helpers read the owner's clock and expiration time,
 * and each guards its own state with a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Daldalio.Adaxes.AccessControl.Captcha;
using Daldalio.Adaxes.Utils;
using MemoryProtectionScope = Daldalio.Adaxes.Utils.MemoryProtectionScope;
using ProtectedMemory = Daldalio.Adaxes.Utils.ProtectedMemory;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    class CaptchaManager
    {
        /// <summary>
        /// Shared instance with a five-minute puzzle lifetime, so secrets rotate after 50 minutes
        /// and replay cleanup becomes due every 10 minutes.
        /// </summary>
        private static readonly CaptchaManager instance = new CaptchaManager(5);

        /// <summary>
        /// Fixed size of the hashed block: the serialized puzzle without its signature at the
        /// front, zero padding after it, and one seed in the last 8 bytes.
        /// </summary>
        private const int verificationBufferLength = 128;
        private const int defaultExpirationTimeMinutes = 5;
        private const int defaultSolutionNumber = 20;
        private const int seedLength = 8;

        private readonly ICurrentDateTime currentDate;
        private readonly byte expirationTimeMinutes;

        private readonly SignatureSecrets secrets;
        private readonly VerifiedPuzzles verifiedPuzzles;

        /// <summary>
        /// currentDate and expirationTimeMinutes are assigned before the helpers are built because
        /// both helper constructors read them from the owner.
        /// </summary>
        public CaptchaManager(byte expirationTimeMinutes, ICurrentDateTime? currentDate = null)
        {
            this.currentDate = currentDate ?? CurrentDateTime.Instance;
            this.expirationTimeMinutes = expirationTimeMinutes;

            secrets = new SignatureSecrets(this);
            verifiedPuzzles = new VerifiedPuzzles(this);
        }

        public static CaptchaManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Verifies the correctness of the signature, time of the puzzle and the correctness of the solution.
        /// In case of any error returns <b>false</b>, otherwise - <b>true</b>.
        /// The method is thread safe.
        /// </summary>
        public bool Verify(CaptchaPuzzle puzzle, byte[][] solutions)
        {
            ExceptionHelper.ThrowIfNull(solutions, nameof(solutions));

            // Expiry is checked first, before any hashing, so an expired puzzle never reaches the
            // replay map and its nonce can later be forgotten there.
            if (puzzle.ExpiresAt < DateTime.Now)
                return false;

            // The caller must send exactly as many seeds as the puzzle demands (20 by default),
            // each exactly seedLength bytes long.
            if (puzzle.SolutionNumber != solutions.Length)
                return false;

            foreach (byte[] solution in solutions)
            {
                if (solution.Length != seedLength)
                    return false;
            }

            // no sense to check the same seed twice:
            for (int i = 0; i < solutions.Length - 1; i++)
            {
                // This is a pairwise check, quadratic in the seed count (190 comparisons for 20
                // seeds); without it, one seed repeated would count several times toward the
                // required number.
                byte[] seed = solutions[i];
                for (int j = i + 1; j < solutions.Length; j++)
                {
                    byte[] seed2 = solutions[j];
                    if (ByteArrayComparer.Default.Equals(seed, seed2))
                        return false;
                }
            }

            // The signature is checked after the cheap shape checks and before the per-seed
            // hashing, so an altered puzzle costs one or two HMACs and no Blake2b work.
            if (!secrets.IsSignatureValid(puzzle))
                return false;

            uint threshold = GetDifficultyLevel(puzzle.Difficulty);

            // allocate one time buffer that will be reused in all calculations.
            byte[] buffer = new byte[verificationBufferLength];
            
            // A MemoryStream over an existing array cannot grow, so writing past 128 bytes throws,
            // and any puzzle bytes past offset 120 would be overwritten by each seed; the solver
            // must hash the same 128-byte layout.
            using var stream = new MemoryStream(buffer);
            var writer = new BinaryWriter(stream);
            puzzle.WriteTo(writer, skipSignature: true);

            // fill the buffer end with all available seeds and count the hash for each buffer state
            foreach (byte[] seed in solutions)
            {
                // Each seed overwrites the same last 8 bytes, so the puzzle prefix stays intact
                // and no earlier seed leaks into the next hash.
                Array.Copy(seed, 0, buffer, buffer.Length - seedLength, seedLength);
                uint hashValue = CalculateHashHeader(buffer);
                // A header equal to the threshold already fails, and one failing seed rejects the
                // whole answer.
                if (hashValue >= threshold)
                    return false;
            }

            // This runs last so only a fully valid answer uses up the nonce; submitting the same
            // puzzle again returns false here.
            if (!verifiedPuzzles.AddToVerified(puzzle))
                return false;

            return true;
        }

        /// <summary>
        /// The puzzle is signed only after all its fields, including the fresh nonce, are set.
        /// </summary>
        public CaptchaPuzzle Create(byte difficulty, byte solutionNumber = defaultSolutionNumber)
        {
            var puzzle = new CaptchaPuzzle(
                DateTime.Now, this.expirationTimeMinutes, solutionNumber, difficulty, CaptchaPuzzle.GenerateNonce());

            secrets.SignPuzzle(puzzle);

            return puzzle;
        }

        /// <summary>
        /// The threshold is 2 raised to (255.999 - difficulty) / 8, truncated. Difficulty 0 gives
        /// just under 2^32, which still fits in a uint; 128 gives about 65530; 255 gives 1, so only
        /// a zero header passes. Each 8 steps of difficulty halve the threshold and double the
        /// expected work per seed.
        /// </summary>
        private uint GetDifficultyLevel(byte difficulty)
        {
            return (uint)(Math.Pow(2, (255.999 - difficulty) / 8.0));
        }

        /// <summary>
        /// Reads the first 4 of the 32 Blake2b output bytes as a little-endian uint; the reversal
        /// on big-endian hosts gives the same value on either byte order.
        /// </summary>
        private static uint CalculateHashHeader(byte[] buffer)
        {
            var config = new Blake2BConfig();

            config.OutputSizeInBytes = 32;

            using var hashAlgorithm = new Blake2BAlgorithm(config);

            hashAlgorithm.Initialize();
            byte[] hash = hashAlgorithm.ComputeHash(buffer);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(hash, 0, 4);

            return BitConverter.ToUInt32(hash, 0);
        }

        #region SignatureSecrets

        /// <summary>
        /// Holds the current secret and the one it replaced; only two generations are kept, so a
        /// puzzle signed with a secret two rotations back no longer verifies.
        /// </summary>
        private class SignatureSecrets
        {
            private readonly TimeSpan signatureLifeTime;
            private readonly ICurrentDateTime currentDate;

            private SignatureSecret? prev;
            private SignatureSecret current = new SignatureSecret();

            public SignatureSecrets(CaptchaManager owner)
            {
                // Ten times the puzzle lifetime, e.g. 50 minutes for 5-minute puzzles.
                this.signatureLifeTime = TimeSpan.FromMinutes(owner.expirationTimeMinutes * 10);
                this.currentDate = owner.currentDate;
            }

            public bool IsSignatureValid(CaptchaPuzzle puzzle)
            {
                SignatureSecret curr, prev;
                // Only the reference reads are locked; the HMACs run outside the lock, with the
                // current secret tried before the previous one.
                lock (this)
                {
                    curr = current;
                    prev = this.prev;
                }
                if (curr.IsSignatureValid(puzzle))
                    return true;

                if (prev != null && prev.IsSignatureValid(puzzle))
                    return true;

                return false;
            }

            public void SignPuzzle(CaptchaPuzzle puzzle)
            {
                SignatureSecret curr;
                lock (this)
                {
                    // Rotation happens only here, when a puzzle is signed after the current
                    // secret's lifetime has passed; while no puzzles are created, the old secret
                    // stays current.
                    if (current.CreatedAt.Add(signatureLifeTime) < currentDate.GetNow())
                    {
                        prev = current;
                        current = new SignatureSecret();
                    }
                    curr = current;
                }
                curr.SignPuzzle(puzzle);
            }
        }

        /// <summary>
        /// Holds 64 bytes from the system RNG, kept protected in process memory except while an
        /// HMAC is being computed.
        /// </summary>
        private class SignatureSecret
        {
            private const int secretLength = 64;

            private readonly DateTime createdAt;
            private readonly byte[] data;

            public SignatureSecret()
            {
                createdAt = DateTime.Now;
                data = new byte[secretLength];

                using var generator = RandomNumberGenerator.Create();
                generator.GetBytes(data);
                ProtectedMemory.Protect(data, MemoryProtectionScope.SameProcess);
            }

            public DateTime CreatedAt
            {
                get { return createdAt; }
            }

            public void SignPuzzle(CaptchaPuzzle puzzle)
            {
                puzzle.Signature = GenerateSignature(puzzle);
            }

            public bool IsSignatureValid(CaptchaPuzzle puzzle)
            {
                // An unsigned puzzle never verifies.
                if (puzzle.Signature == null)
                    return false;

                var newSignature = GenerateSignature(puzzle);

                return ByteArrayComparer.Default.Equals(puzzle.Signature, newSignature);
            }

            private byte[] GenerateSignature(CaptchaPuzzle puzzle)
            {
                // These bytes must be the same at signing and at verification, because the stored
                // Signature is compared with a freshly computed one.
                byte[] buff = puzzle.ToBinary(true);

                // Update data only locked, the rest of code is outside the lock
                lock (this)
                {
                    // Unprotect and Protect change the shared data array in place, so the lock
                    // keeps a second caller from using the key while it is protected; finally
                    // restores protection even if hashing throws.
                    ProtectedMemory.Unprotect(data, MemoryProtectionScope.SameProcess);
                    try
                    {
                        using var hmac = new HMACSHA256(data);
                        return hmac.ComputeHash(buff);
                    }
                    finally
                    {
                        ProtectedMemory.Protect(data, MemoryProtectionScope.SameProcess);
                    }
                }
            }
        }

        #endregion

        #region VerifiedPuzzles

        /// <summary>
        /// Replay guard keyed by a 64-bit FNV hash of the nonce, storing each accepted puzzle's
        /// expiry; a different nonce with the same hash is also rejected.
        /// </summary>
        private class VerifiedPuzzles
        {
            private const int cleanupMapSizeLimit = 10 * 1024;

            private readonly ICurrentDateTime currentDate;
            private readonly TimeSpan cleanupInterval;
            
            private DateTime nextCleanupAt;

            private readonly Dictionary<long, DateTime> nonceHash2ExpiresAt = new Dictionary<long, DateTime>();
            private DateTime minExpiresAt = DateTime.MaxValue;

            public VerifiedPuzzles(CaptchaManager owner)
            {
                // Cleanup becomes due twice the puzzle lifetime after the last one, e.g. every 10
                // minutes.
                this.cleanupInterval = TimeSpan.FromMinutes(owner.expirationTimeMinutes * 2);
                this.currentDate = owner.currentDate;
                this.nextCleanupAt = this.currentDate.GetNow().Add(this.cleanupInterval);
            }

            public bool AddToVerified(CaptchaPuzzle puzzle)
            {
                // The cleanup check, the insert and the minimum update share one lock, so
                // minExpiresAt never exceeds the earliest stored expiry.
                lock (this)
                {
                    // Cleanup every cleanupInterval or as soon as the limit is reached.
                    // Cleanup is possible only if there is any puzzle in map with ExpiresAt < now.
                    if (
                        (this.nextCleanupAt < this.currentDate.GetNow() || this.nonceHash2ExpiresAt.Count > cleanupMapSizeLimit)
                        &&
                        this.minExpiresAt < this.currentDate.GetNow())
                    {
                        this.CleanupMap();
                    }

                    long nonceHash = Fnv64.GetHash(puzzle.Nonce);
                    // TryAdd fails when the nonce hash is already present, that is, for a puzzle
                    // already accepted and not yet cleaned up.
                    if (this.nonceHash2ExpiresAt.TryAdd(nonceHash, puzzle.ExpiresAt))
                    {
                        if (puzzle.ExpiresAt < this.minExpiresAt)
                            this.minExpiresAt = puzzle.ExpiresAt;

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            /// <summary>
            /// Removes entries whose puzzles have expired, which Verify rejects before reaching the
            /// map anyway. It then recomputes the minimum from the remaining entries, or uses
            /// MaxValue if none remain, and moves the next cleanup one interval out. If every entry
            /// is still live, nothing is removed and the map can grow past the size limit.
            /// </summary>
            private void CleanupMap()
            {
                DateTime now = this.currentDate.GetNow();

                var toRemove = new List<long>();
                DateTime newMin = DateTime.MaxValue;

                foreach (KeyValuePair<long, DateTime> item in this.nonceHash2ExpiresAt)
                {
                    if (item.Value < now)
                        toRemove.Add(item.Key);
                    else if (item.Value < newMin)
                        newMin = item.Value;
                }

                foreach (long key in toRemove)
                    this.nonceHash2ExpiresAt.Remove(key);

                this.minExpiresAt = newMin;

                this.nextCleanupAt = this.currentDate.GetNow().Add(this.cleanupInterval);
            }
        }

        #endregion
    }
}
