/*
 * Handles the server side of an offline password reset key exchange with a client computer. A
 * request key string is decoded from base32, unmasked with its own leading random bytes and
 * checked against an embedded checksum. The requesting computer is then looked up by domain SID
 * plus RID in each operating managed domain. An RSA-encrypted secure key stored under that
 * computer is accepted once the request's signature verifies against it. After SetRequestKey and
 * SetUserPassword have both run, GetResponseKey signs a hash of username and new password together
 * with the request's random bytes, masks the result and returns it as dashed base32 text.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.PasswordSelfService
{
	/// <summary>
	/// Represents methods to set user and client secure keys.
	/// </summary>
	internal class SelfServiceClientKeyExchanger
		: ISelfServiceClientKeyExchanger
	{
		#region Constants

		/// <summary>
		/// Parse rejects any request whose unmasked version byte is above this value, throwing
		/// NotSupportedException.
		/// </summary>
		public const byte RequestKeyLastSupportedVersion = 1;

		/// <summary>
		/// Request key layout after decoding: random bytes at 0–3, masked version at 4, masked RID
		/// at 5–8, signature at 9–17 and checksum at 18–19, 20 bytes in all. Each index is the
		/// previous index plus its length.
		/// </summary>
		public const int RequestRandomBytesLength = 4;

		public const int RequestKeyVersionIndex = RequestRandomBytesLength;
		public const int RequestKeyVersionLength = 1;

		public const int RequestKeyRidIndex = RequestKeyVersionIndex + RequestKeyVersionLength;
		public const int RequestKeyRidLength = 4; //sizeof(Int32)

		public const int RequestKeySignatureIndex = RequestKeyRidIndex + RequestKeyRidLength;
		public const int RequestKeySignatureLength = 9;

		public const int RequestKeyCheckSumIndex = RequestKeySignatureIndex + RequestKeySignatureLength;
		public const int RequestKeyCheckSumLength = 2; //sizeof(Int16)


		/// <summary>
		/// Response key layout: masking byte at 0, masked signature at 1–17, checksum at 18–19.
		/// ResponseKeyCheckSumIndex is computed from the request constants as 9 + 9 = 18, which
		/// equals 1 + 17 here.
		/// </summary>
		public const int ResponseKeySignatureIndex = 1;
		public const int ResponseKeySignatureLength = 17;

		public const int ResponseKeyCheckSumIndex = RequestKeySignatureIndex + RequestKeySignatureLength;
		public const int ResponseKeyCheckSumLength = 2; //sizeof(Int16)

		/// <summary>
		/// Searched for as a Keywords value, together with a fixed identifier, on the data objects
		/// directly under the client computer.
		/// </summary>
		public const string SelfServiceClientSecureKeyKeyword = "SecureKey";

		#endregion


		#region Fields

		/// <summary>
		/// Set by SetUserPassword to the 16-byte hash derived from the username and the new
		/// password.
		/// </summary>
		private byte[] usernamePwdHash;
		/// <summary>
		/// Decrypted secure key of the requesting computer; it is the HMAC key for the response
		/// signature.
		/// </summary>
		private byte[] clientSecureKey;

		/// <summary>
		/// The request's four leading random bytes. They are appended to the signed data and mask
		/// the response checksum.
		/// </summary>
		private byte[] requestKeyRandomBytes;

		/// <summary>
		/// Built once, on the first GetResponseKey call that has both inputs; later Set calls do
		/// not rebuild it.
		/// </summary>
		private byte[] responseKey;


		/// <summary>
		/// Supplies the response masking byte and is shared by all instances.
		/// </summary>
		private static readonly Random rnd = new Random(DateTime.Now.Millisecond);

		#endregion


		#region ISelfServiceClientKeyExchanger Members

		/// <summary>
		/// Checks format, version and checksum only, with no directory lookup or signature check.
		/// Failures surface as FormatException or NotSupportedException.
		/// </summary>
		public void ValidateRequestKey(string key)
		{
			SelfServiceClientRequestKey.Parse(key);
		}

		public void SetRequestKey(string key)
		{
			// GetClientSecureKey searches the directory and throws
			// SelfServiceClientRequestKeyVerifyException when no stored key matches the request
			// signature.
			SelfServiceClientRequestKey requestKey = SelfServiceClientRequestKey.Parse(key);
			this.requestKeyRandomBytes = requestKey.GetRandomBytes();
			this.clientSecureKey = requestKey.GetClientSecureKey();
		}

		public void SetUserPassword(IAdmObject user, string newPwd)
		{
			// The domain comes from the user object's path. A missing sAMAccountName yields an
			// empty string rather than an error, and the combined name is what GetMsCash2
			// lowercases and uses as salt.
			string pwdDomain = AdsiHelper.GetObjectDomain(user.ObjectInfo.Path);
			string username = PrincipalCracker.ToKerberosStyleName(AdsiHelper.GetAttributeValue<string>(user, AttributeNames.SamAccountName, string.Empty, false), pwdDomain);

			this.usernamePwdHash = GetMsCash2(username, newPwd);
		}

		public string GetResponseKey()
		{
			// Generation waits for the first call; a null result means SetRequestKey or
			// SetUserPassword has not run yet.
			if(this.responseKey == null)
			{
				this.GenerateResponseKey();

				if(this.responseKey == null)
					return null;
			}

			StringBuilder str = new StringBuilder(Base32Encoder.ToBase32String(this.responseKey));

			// Walking backwards keeps lower positions valid while inserting. A 32-character string
			// gets dashes before positions 28, 24, ..., 4, giving eight groups of four.
			for(int i = str.Length - 1; i >= 0; i--)
			{
				if(i != 0 && i % 4 == 0)
					str.Insert(i, '-');
			}

			return str.ToString();
		}

		private void GenerateResponseKey()
		{
			// requestKeyRandomBytes is not checked here because SetRequestKey assigns it before
			// clientSecureKey, so a non-null clientSecureKey implies it is set.
			if(this.clientSecureKey == null || this.usernamePwdHash == null)
				return;

			// The signed data is the 16-byte password hash followed by the 4 request random bytes,
			// 20 bytes in all. Clone keeps the stored hash unchanged by the resize.
			byte[] pwdSignParameter = (byte[])this.usernamePwdHash.Clone();
			Array.Resize(ref pwdSignParameter, pwdSignParameter.Length + this.requestKeyRandomBytes.Length);
			Array.Copy(this.requestKeyRandomBytes, 0, pwdSignParameter, pwdSignParameter.Length - this.requestKeyRandomBytes.Length, this.requestKeyRandomBytes.Length);

			byte[] responseKeySign;
			// HMAC-SHA512 yields 64 bytes; only the first 17 are kept below.
			using(HMACSHA512 hmacToGenSignature = new HMACSHA512(this.clientSecureKey))
				responseKeySign = hmacToGenSignature.ComputeHash(pwdSignParameter);

			// 1. Generate response key
			this.responseKey = new byte[1 + ResponseKeySignatureLength + ResponseKeyCheckSumLength];

			// Each kept signature byte is XORed with this byte, which is stored unmasked at
			// position 0.
			byte randomByte = (byte)rnd.Next(255);
			this.responseKey[0] = randomByte;

			for(int i = 0; i < SelfServiceClientKeyExchanger.ResponseKeySignatureLength; i++)
				this.responseKey[1 + i] = (byte)(responseKeySign[i] ^ randomByte);

			// 2. Get checksum and protect it with client random bytes
			byte[] checkSumBytes = BitConverter.GetBytes(CalculateCheckSum(this.responseKey, 0, RequestKeyCheckSumIndex));
			// The checksum covers bytes 0–17 (length 18, the shared checksum index) and is stored
			// high byte first. Its two bytes are then XORed with request random bytes 0 and 1.
			if(BitConverter.IsLittleEndian)
				Array.Reverse(checkSumBytes);
			checkSumBytes[0] ^= this.requestKeyRandomBytes[0];
			checkSumBytes[1] ^= this.requestKeyRandomBytes[1];

			Array.Copy(checkSumBytes, 0, this.responseKey, RequestKeyCheckSumIndex, RequestKeyCheckSumLength);
		}

		#endregion


		/// <summary>
		/// Takes MD4 of the UTF-16LE password, appends the UTF-16LE lowercased username and hashes
		/// again with MD4. It then runs PBKDF2 with HMAC-SHA1, the lowercased username bytes as
		/// salt and 10240 iterations to produce 128 / 8 = 16 bytes, so the username's case does not
		/// affect the result.
		/// </summary>
		private static byte[] GetMsCash2(string username, string password)
		{
			using(MD4 md4 = new MD4())
			{
				byte[] pipeline = Encoding.Unicode.GetBytes(password);
				byte[] hash = md4.ComputeHash(pipeline);

				const int nIterationCount = 10240;
				byte[] username_bytes = Encoding.Unicode.GetBytes(username.ToLowerInvariant());

				Array.Resize(ref hash, hash.Length + username_bytes.Length);
				Array.Copy(username_bytes, 0, hash, hash.Length - username_bytes.Length, username_bytes.Length);

				hash = md4.ComputeHash(hash);

				return Rfc2898DeriveBytes.Pbkdf2(hash, username_bytes, nIterationCount, HashAlgorithmName.SHA1, 128 / 8);
			}
		}

		/// <summary>
		/// Folds the 32-bit FNV hash of the given range into 16 bits by XORing its low and high
		/// halves. The cast keeps the low 16 bits, so the result matches a value read with
		/// BitConverter.ToInt16 bit for bit.
		/// </summary>
		private static short CalculateCheckSum(byte[] value, int offset, int length)
		{
			Fnv32 fvn32 = new Fnv32(value, offset, length);
			return (short)((fvn32.Hash & 0xFFFF) ^ (fvn32.Hash >> 16));
		}


		#region SelfServiceClientRequestKey

		/// <summary>
		/// WinSSPR client request key.
		/// </summary>
		sealed class SelfServiceClientRequestKey
		{
			/// <summary>
			/// 4 + 1 + 4 + 9 + 2 = 20 bytes.
			/// </summary>
			private const int binaryLength = SelfServiceClientKeyExchanger.RequestRandomBytesLength
				+ SelfServiceClientKeyExchanger.RequestKeyVersionLength
				+ SelfServiceClientKeyExchanger.RequestKeyRidLength
				+ SelfServiceClientKeyExchanger.RequestKeySignatureLength
				+ SelfServiceClientKeyExchanger.RequestKeyCheckSumLength;


			/// <summary>
			/// randomBytes and signature are kept exactly as received; version and computerRid hold
			/// the unmasked values.
			/// </summary>
			private readonly byte[] randomBytes;
			private readonly byte version;
			private readonly int computerRid;
			private readonly byte[] signature;

			private SelfServiceClientRequestKey(byte[] randomBytes, byte version, int computerRid, byte[] signature)
			{
				this.randomBytes = randomBytes;
				this.computerRid = computerRid;
				this.version = version;
				this.signature = signature;
			}


			public static SelfServiceClientRequestKey Parse(string str)
			{
				if(string.IsNullOrEmpty(str))
					throw new FormatException(string.Format(CultureInfo.CurrentCulture,
						Resources.PasswordSelfServiceStrings.ErrorInvalidRequestKeyTemplate,
						str ?? string.Empty));

				str = Base32Encoder.RemoveNonBase32Chars(str);

				byte[] requestKeyBytes;
				try
				{
					requestKeyBytes = Base32Encoder.FromBase32String(str);
				}
				catch(ArgumentException ex)
				{
					throw new FormatException(string.Format(CultureInfo.CurrentCulture,
						Resources.PasswordSelfServiceStrings.ErrorInvalidRequestKeyTemplate,
						str), ex);
				}

				// Any decoded length other than 20 bytes is rejected before the array is indexed.
				if(requestKeyBytes.Length != binaryLength)
					throw new FormatException(string.Format(CultureInfo.CurrentCulture,
						Resources.PasswordSelfServiceStrings.ErrorInvalidRequestKeyTemplate,
						str));


				// 1. Get random bytes to verify key checksum
				byte[] usedRandomBytes = new byte[SelfServiceClientKeyExchanger.RequestRandomBytesLength];
				Array.Copy(requestKeyBytes, 0, usedRandomBytes, 0, SelfServiceClientKeyExchanger.RequestRandomBytesLength);

				// 2. Get request version and decrypt
				byte version = (byte)(requestKeyBytes[SelfServiceClientKeyExchanger.RequestKeyVersionIndex]
					^ usedRandomBytes[0]);
				// The version is the byte at 4 XORed with random byte 0. For example, 0x37 with
				// random byte 0x36 gives 1 and is accepted; any result of 2 or more throws.
				if(version > RequestKeyLastSupportedVersion)
					throw new NotSupportedException(Resources.PasswordSelfServiceStrings.ErrorRequestKeyFormatNotSupported);


				// 3. Get ComputerRid and decrypt
				byte[] computerRidBytes = new byte[RequestKeyRidLength];
				// Each RID byte is unmasked with the random byte at the same position and then
				// read as little-endian; the reverse makes that hold on big-endian machines too.
				for(int i = 0; i < SelfServiceClientKeyExchanger.RequestKeyRidLength; i++)
				{
					byte tmp = usedRandomBytes[i];
					computerRidBytes[i] = (byte)(requestKeyBytes[SelfServiceClientKeyExchanger.RequestKeyRidIndex + i] ^ tmp);
				}
				if(!BitConverter.IsLittleEndian)
					Array.Reverse(computerRidBytes);
				int computerRid = BitConverter.ToInt32(computerRidBytes, 0);


				// 4. Get client signature (do not decrypt)
				byte[] keySignature = new byte[RequestKeySignatureLength];
				// The signature is kept as received; IsSignatureValid later recomputes it from the
				// masked fields.
				Array.Copy(requestKeyBytes, RequestKeySignatureIndex, keySignature, 0, RequestKeySignatureLength);


				// 5. Verify checksum
				if(!BitConverter.IsLittleEndian)
					Array.Reverse(requestKeyBytes, RequestKeyRidIndex + RequestKeyRidLength + RequestKeySignatureLength, RequestKeyCheckSumLength);

				// The offset is 5 + 4 + 9 = 18. The stored checksum is read little-endian and
				// compared with the checksum of the raw, still-masked bytes 0–17.
				short keyCheckSum = BitConverter.ToInt16(requestKeyBytes, RequestKeyRidIndex + RequestKeyRidLength + RequestKeySignatureLength);
				short calcCheckSum = CalculateCheckSum(requestKeyBytes, 0, RequestKeyRidIndex + RequestKeyRidLength + RequestKeySignatureLength);

				if(keyCheckSum != calcCheckSum)
					throw new FormatException(string.Format(
						CultureInfo.CurrentCulture,
						Resources.PasswordSelfServiceStrings.ErrorInvalidRequestKeyTemplate,
						str));


				// 6. Create and return request key
				return new SelfServiceClientRequestKey(usedRandomBytes, version, computerRid, keySignature);
			}

			public byte[] GetRandomBytes()
			{
				return this.randomBytes;
			}

			public byte[] GetClientSecureKey()
			{
				// Created on the first stored key found and disposed in the finally block, even
				// when a key is returned.
				RSACryptoServiceProvider cryptoToDecryptSecureKey = null;
				// Used only to record whether any domain held the computer, which decides the
				// error message.
				List<AdmSearchResult> names = new List<AdmSearchResult>();

				try
				{
					// Domains that are not operating are skipped. The first stored key that
					// decrypts and validates the signature ends the search.
					foreach(ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
					{
						if(!managedDomain.Status.IsOperating)
							continue;

						AdmSearchResult admSearchResult = FindClientComputer(managedDomain);
						if(admSearchResult == null)
							continue;

						names.Add(admSearchResult);

						foreach(AdmSearchResult dataObject in FindSecureKeyDataObjects(admSearchResult.AdsPath, new string[] { "msDS-ByteArray" }))
						{
							if(!dataObject.Properties.Contains("msDS-ByteArray"))
								continue;

							byte[] encryptedSecureKey = (byte[])dataObject.Properties["msDS-ByteArray"].Value;
							if(cryptoToDecryptSecureKey == null)
								cryptoToDecryptSecureKey = ConfigurationSetSecureKeyStorage.GetCryptoProvider();

							// A key that fails to decrypt gives null and the loop moves on to the
							// next data object.
							byte[] keyValue = TryDecryptClientSecureKey(encryptedSecureKey, cryptoToDecryptSecureKey);
							if(keyValue != null && this.IsSignatureValid(keyValue))
								return keyValue;
						}
					}
				}
				finally
				{
					if(cryptoToDecryptSecureKey != null)
						cryptoToDecryptSecureKey.Dispose();
				}

				// Reached when nothing validated. The message tells apart no matching computer in
				// any domain from a computer that has no valid key.
				if(names.Count == 0)
					throw new SelfServiceClientRequestKeyVerifyException(string.Format(CultureInfo.CurrentCulture, Resources.PasswordSelfServiceStrings.ErrorFoundComputerInitiatedOfflinePwdResetTemplate, Resources.PasswordSelfServiceStrings.ErrorNoComputerWithGivenId));
				else
					throw new SelfServiceClientRequestKeyVerifyException(string.Format(CultureInfo.CurrentCulture, Resources.PasswordSelfServiceStrings.ErrorFoundComputerInitiatedOfflinePwdResetTemplate, Resources.PasswordSelfServiceStrings.ErrorNoSecurityKeyFound));
			}

			private bool IsSignatureValid(byte[] secureKey)
			{
				// Rebuilds the 9 bytes the client signed: random bytes at 0–3, masked version at 4
				// and masked RID at 5–8, exactly filling the signature-length buffer.
				byte[] parameters = new byte[RequestKeySignatureLength];

				this.AddRandomBytes(parameters);
				this.AddVersion(parameters);
				this.AddComputerRid(parameters);

				byte[] hmacHash;
				using(HMACSHA512 hmacSha256 = new HMACSHA512(secureKey))
					hmacHash = hmacSha256.ComputeHash(parameters);

				byte[] hmacSig = new byte[RequestKeySignatureLength];
				// Only the first 9 of the 64 HMAC-SHA512 bytes are compared with the received
				// signature.
				Array.Copy(hmacHash, hmacSig, RequestKeySignatureLength);

				return ByteArrayComparer.Default.Equals(this.signature, hmacSig);
			}

			private static byte[] TryDecryptClientSecureKey(byte[] encryptedSecureKey, RSACryptoServiceProvider cryptoProvider)
			{
				try
				{
					// false selects PKCS#1 v1.5 padding instead of OAEP. Any failure returns null,
					// so one unreadable stored value only skips that entry.
					return cryptoProvider.Decrypt(encryptedSecureKey, false);
				}
				catch(Exception)
				{
					return null;
				}
			}

			private void AddRandomBytes(byte[] destination)
			{
				Array.Copy(this.randomBytes, 0, destination, 0, SelfServiceClientKeyExchanger.RequestRandomBytesLength);
			}

			private void AddVersion(byte[] destination)
			{
				destination[SelfServiceClientKeyExchanger.RequestKeyVersionIndex] = (byte)(this.version ^ this.randomBytes[0]);
			}

			private void AddComputerRid(byte[] destination)
			{
				// Re-masks the RID the same way Parse unmasks it: little-endian bytes XORed with
				// random bytes 0–3.
				byte[] ridBytes = BitConverter.GetBytes(this.computerRid);
				if(!BitConverter.IsLittleEndian)
					Array.Reverse(ridBytes);
				for(int i = 0; i < ridBytes.Length; i++)
				{
					byte tmp = this.randomBytes[i];
					destination[SelfServiceClientKeyExchanger.RequestKeyRidIndex + i] = (byte)(ridBytes[i] ^ tmp);
				}
			}

			private AdmSearchResult FindClientComputer(ManagedDomain managedDomain)
			{
				// The computer SID is the domain SID with the RID appended; for example,
				// S-1-5-21-1-2-3 and RID 1105 give S-1-5-21-1-2-3-1105.
				Sid sid = new Sid(managedDomain.SecurityIdentifier + "-" + computerRid.ToString(CultureInfo.InvariantCulture));

				using(ISearchResultIterator bsri = DirectorySearcherBuilder
					.Default(new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext))
					.DoNotLoadProperties()
					.Criteria(Directory.Criteria.Criteria.Create(sid, ObjectClassNames.Computer))
					.Build()
					.ExecuteSearch())
				{

					// Only the first match is used, and no properties are loaded because only its
					// path is read afterwards.
					AdmSearchResult[] searchResults = bsri.FetchAll();

					if(searchResults.Length == 0)
						return null;

					return searchResults[0];
				}
			}

			private static AdmSearchResult[] FindSecureKeyDataObjects(AdsPath computerPath, string[] propertiesToLoad)
			{
				// Searches only the direct children of the computer for msDS-AppData objects whose
				// Keywords hold both listed values, combined with AND.
				using(ISearchResultIterator srIterator = DirectorySearcherBuilder
					.Default(computerPath)
					.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
					.AddPropertiesToLoad(propertiesToLoad)
					.Criteria(new Daldalio.Adaxes.Directory.Criteria.Criteria(
						new Dictionary<string, CompoundCriteriaItem>
						{
							{ ObjectClassNames.MsDSAppData, new CompoundCriteriaItem
								{
									LogicalOperator = LogicalOperator.And,
									Items =
									{
										new SimpleCriteriaItem
										{
											Property = AttributeNames.Keywords,
											Operator = "eq",
											Values =
											{
												"1.3.6.1.4.1.15741.2.3.3",
												SelfServiceClientKeyExchanger.SelfServiceClientSecureKeyKeyword
											},
											ValueLogicalOperator = LogicalOperator.And
										}
									}
								}
							}
						}))
					.Build()
					.ExecuteSearch())
				{
					return srIterator.FetchAll();
				}

			}
		}

		#endregion
	}
}
