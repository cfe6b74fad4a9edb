/*
 * Keeps a user's TOTP enrollment records as string values of one multi-valued property on the
 * user's extending object, with each record's secret code encrypted by an AES encryptor built from
 * the user's object guid. Read paths first call IsTotpEnrolled, which fetches the extending object
 * without creating it, so a user with no extending object reads as not enrolled. Write paths build
 * the stored string and go through SetEnrollmentInfo, which applies PutEx and then SetInfo. Only
 * AddEnrollmentInfo may create the extending object.
 */
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Adsi
{
    internal class TotpEnrollmentInfoStorage : ExtendingObjectStorage
    {
        private const string totpEnrollmentInfoPropertyName = "adm-TotpEnrollmentInfo";

        public TotpEnrollmentInfoStorage(AdmObject user)
            : base(user)
        {
        }

        /// <summary>
        /// Because the base class reloads exactly these properties on every fetch, each call
        /// refreshes only the enrollment property of the cached extending object.
        /// </summary>
        protected override string[] GetPropertiesToLoad()
        {
            return [totpEnrollmentInfoPropertyName];
        }

        public bool IsTotpEnrolled()
        {
            var extendingObject = FetchExtendingObject(false);
            if (extendingObject == null)
            {
                return false;
            }

            // Enrolled means the property holds at least one value after the reload, whatever
            // applications those values belong to.
            return extendingObject.PropertyList.HasValueInCache(totpEnrollmentInfoPropertyName);
        }

        /// <summary>
        /// Scans the parsed records in stored order and returns the first whose application
        /// matches, so if two records share an application only the earlier one is returned.
        /// </summary>
        public TotpEnrollmentInfo? GetEnrollmentInfo(ADM_TOTPENROLLMENTAPPLICATION_ENUM application)
        {
            var enrollmentInfos = GetEnrollmentInfos();

            if (enrollmentInfos.IsNullOrEmpty())
            {
                return null;
            }

            for (var i = 0; i < enrollmentInfos.Length; i++)
            {
                var enrollmentInfo = enrollmentInfos[i];

                if (enrollmentInfo.Application == application)
                {
                    return enrollmentInfo;
                }
            }
        
            return null;
        }

        public TotpEnrollmentInfo[] GetEnrollmentInfos()
        {
            if (!IsTotpEnrolled())
            {
                return [];
            }

            // The second fetch reloads the cached object through GetInfoEx; the non-null assertion
            // relies on IsTotpEnrolled having just returned true, which needs a non-null extending
            // object.
            var rawEnrollmentInfos = AdsPropertyEntry.ExtractRawValues<string>(
                (IADsPropertyEntry)FetchExtendingObject(false)!.Item(totpEnrollmentInfoPropertyName));
        
            var enrollmentInfos = new TotpEnrollmentInfo[rawEnrollmentInfos.Length];

            for (var i = 0; i < rawEnrollmentInfos.Length; i++)
            {
                var rawEnrollmentInfo = rawEnrollmentInfos[i];
                // A single value that does not parse throws FormatException, so one malformed
                // record fails the whole call rather than being skipped.
                var enrollmentInfo = ParseTotpEnrollmentInfo(rawEnrollmentInfo);
                enrollmentInfos[i] = enrollmentInfo;
            }

            return enrollmentInfos;
        }

        public void AddEnrollmentInfo(TotpEnrollmentInfo enrollmentInfo)
        {
            var value = BuildTotpEnrollmentInfoString(enrollmentInfo);
            // This is the only caller passing true, so adding the first record is what creates the
            // extending object; APPEND keeps any records already stored.
            SetEnrollmentInfo(new object[] { value }, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, true);
        }

        public void DeleteEnrollmentInfo(TotpEnrollmentInfo enrollmentInfo)
        {
            ExceptionHelper.ThrowIfNull(enrollmentInfo, nameof(enrollmentInfo));

            if (!IsTotpEnrolled())
            {
                return;
            }
        
            var value = BuildTotpEnrollmentInfoString(enrollmentInfo);
            // DELETE removes values by exact match, so this relies on the rebuilt encrypted string
            // equalling the one stored when the record was added.
            SetEnrollmentInfo(new object[] { value }, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, false);
        }

        public void DeleteEnrollmentInfo(IList<TotpEnrollmentInfo> enrollmentInfos)
        {
            // An empty list throws here instead of being treated as nothing to delete.
            ExceptionHelper.ThrowIfNullOrEmpty(enrollmentInfos, nameof(enrollmentInfos));

            if (!IsTotpEnrolled())
            {
                return;
            }

            var count = enrollmentInfos.Count;
            var values = new string[count];

            for (var i = 0; i < count; i++)
            {
                values[i] = BuildTotpEnrollmentInfoString(enrollmentInfos[i]);
            }

            SetEnrollmentInfo(values, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, false);
        }
    
        public void ClearEnrollmentInfo()
        {
            if (!IsTotpEnrolled())
            {
                return;
            }

            // CLEAR with a null value drops every stored record at once.
            SetEnrollmentInfo(null, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, false);
        }

        private void SetEnrollmentInfo(object? value,
            ADS_PROPERTY_OPERATION_ENUM operation,
            bool createIfNotExist)
        {
            // For delete and clear, false is passed and the caller's IsTotpEnrolled check has
            // already shown the object exists; for add, true makes it exist.
            var extendingObject = FetchExtendingObject(createIfNotExist);

            // Note: this method may throw UnavailableDirectoryServerException
            extendingObject!.PutEx(operation, totpEnrollmentInfoPropertyName, value);

            // Note: this method may throw UnavailableDirectoryServerException
            extendingObject.SetInfo();
        }

        private string BuildTotpEnrollmentInfoString(TotpEnrollmentInfo enrollmentInfo)
        {
            TotpEnrollmentInfo encryptedEnrollmentInfo;

            using (var encryptor = BuildEncryptor(User.ObjectInfo.ObjectGuid))
            {
                // Only the secret code is encrypted; application and enrollment time are copied
                // unchanged into the stored string.
                encryptedEnrollmentInfo = new TotpEnrollmentInfo(enrollmentInfo.Application,
                    encryptor.Encrypt(enrollmentInfo.SecretCode), enrollmentInfo.EnrollmentTime);
            }
            
            return encryptedEnrollmentInfo.ToString();
        }

        private TotpEnrollmentInfo ParseTotpEnrollmentInfo(string value)
        {
            if (!TryParseTotpEnrollmentInfo(value, out var enrollmentInfo))
            {
                throw new FormatException(Strings.ErrorInvalidTotpEnrollmentInfoFormat);
            }

            return enrollmentInfo;
        }

        private bool TryParseTotpEnrollmentInfo(string value, out TotpEnrollmentInfo enrollmentInfo)
        {
            // Null or empty input throws rather than returning false.
            ExceptionHelper.ThrowIfNullOrEmpty(value, nameof(value));

            if (!TotpEnrollmentInfo.TryParse(value, out enrollmentInfo))
            {
                return false;
            }

            using (var encryptor = BuildEncryptor(User.ObjectInfo.ObjectGuid))
            {
                // Parsing yields the encrypted code, which is replaced with its decrypted form
                // using the same per-user key and IV used when writing.
                enrollmentInfo = new TotpEnrollmentInfo(enrollmentInfo.Application,
                    encryptor.Decrypt(enrollmentInfo.SecretCode), enrollmentInfo.EnrollmentTime);
                return true;
            }
        }

        private static SymmetricEncryptor BuildEncryptor(Guid userGuid)
        {
            var aes = System.Security.Cryptography.Aes.Create();
        
            // We have no object technical properties allowing us to store encryption parameters, 
            // so we use user guid as encryption key and IV
            aes.Key = userGuid.ToByteArray();
            // Guid.ToByteArray returns 16 bytes, which gives a 128-bit AES key and an IV of the
            // 16-byte AES block size.
            aes.IV = userGuid.ToByteArray();

            return new SymmetricEncryptor(aes);
        }
    }
}
