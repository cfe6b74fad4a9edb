/*
 * Builds and reads approval request tokens. Build encrypts the approver GUID plus random salt with
 * AES set up from the given encryption data, appends the request GUID unencrypted and
 * Base32-encodes the result. Parse reverses this: it takes the last 16 bytes as the request GUID,
 * looks up that request in the requests container, uses the request's own encryption data to
 * decrypt the rest, and reads the approver GUID from the first 16 decrypted bytes. The request
 * GUID is left in the clear so that the key can be found before decryption.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.ApprovalRequests
{
  /// <summary>
  /// Represents an approval request token builder.
  /// </summary>
  internal static class ApprovalRequestTokenBuilder
  {
    /// <summary>
    /// Generates approval request token from the specified parameters.
    /// </summary>
    /// <param name="tokenParams">Token parameters.</param>
    /// <param name="encryptionData">Encryption data.</param>
    /// <returns>Generated token.</returns>
    public static string Build(ApprovalRequestTokenParams tokenParams,
      ApprovalRequestEncryptionData encryptionData)
    {
      // throw exceptions if needed
      ExceptionHelper.ThrowIfNull(tokenParams, nameof(tokenParams));
      ExceptionHelper.ThrowIfNull(encryptionData, nameof(encryptionData));

      byte[] approverGuidBytes = tokenParams.ApproverGuid.ToByteArray();
      // The salt is 16 to 31 bytes long, because the upper bound of Next is exclusive, so the
      // header length varies from token to token.
      byte[] randomHeader = GenerateSalt();

      byte[] header = approverGuidBytes.Combine(randomHeader);
      using (var encryptor = BuildEncryptor(encryptionData))
      {
        header = encryptor.Encrypt(header);
      }

      // The request GUID goes last and stays unencrypted, and Parse relies on this fixed 16-byte
      // tail.
      byte[] rawToken = tokenParams.RequestGuid.ToByteArray();
      rawToken = header.Combine(rawToken);

      return Base32Encoder.ToBase32String(rawToken);
    }

    /// <summary>
    /// Parses the specified token and returns the corresponding approval request
    /// and approver GUID.
    /// </summary>
    /// <param name="token">Approval request token to parse.</param>
    /// <param name="approvalRequest">
    /// Approval request that was built from the token.
    /// </param>
    /// <returns>Token builder parameters.</returns>
    public static ApprovalRequestTokenParams Parse(string token,
      out IAdmApprovalRequest4 approvalRequest)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(token, nameof(token));

      byte[] rawToken;
      try
      {
        rawToken = Base32Encoder.FromBase32String(token);
      }
      catch (ArgumentException)
      {
        // Text that is not valid Base32 is reported as a missing request, so a bad token and an
        // unknown request give the same error.
        throw new DirectoryObjectNotFoundException(Strings.ErrorCanNotFindApprovalRequest);
      }

      // Everything before the last 16 bytes is the encrypted header. For example, a 64-byte raw
      // token has its header in bytes 0–47 and the request GUID in bytes 48–63.
      int requestTokenPos = rawToken.Length - 16;
      byte[] requestTokenBytes = rawToken.Part(requestTokenPos, 16);
      byte[] headerToken = rawToken.Part(0, requestTokenPos);
      var requestGuid = new Guid(requestTokenBytes);

      approvalRequest = FindApprovalRequest(requestGuid);

      byte[] header;
      using (var encryptor = BuildEncryptor(
        ((IApprovalRequestEncryptionDataHolder)approvalRequest).GetEncryptionData()))
      {
        header = encryptor.Decrypt(headerToken);
      }

      // Only the approver GUID is read; the salt after it is dropped.
      byte[] approverGuidBytes = header.Part(0, 16);

      return new ApprovalRequestTokenParams(new Guid(approverGuidBytes), requestGuid);
    }

    private static IAdmApprovalRequest4 FindApprovalRequest(Guid requestGuid)
    {
      AdmSearchResult approvalRequestSearchResult = DirectorySearcherBuilder.Default(
          ((IAdmObject)ApprovalRequestsCommandProcessor.RequestsContainer).ObjectInfo.Path)
        .AddPropertiesToLoad("adm-ApprovalRequestData")
        .Criteria(Criteria.Create(requestGuid))
        .Build()
        .GetFirstSearchResult();
      if (approvalRequestSearchResult == null)
      {
        throw new DirectoryObjectNotFoundException(Strings.ErrorCanNotFindApprovalRequest);
      }

      return (IAdmApprovalRequest4)AdmObjectBinder.BindToObject(approvalRequestSearchResult);
    }

    private static SymmetricEncryptor BuildEncryptor(ApprovalRequestEncryptionData encryptionData)
    {
      Aes aes = Aes.Create();
      // The key length is given in bytes and multiplied by 8 because KeySize takes bits. It is set
      // before Key is assigned.
      aes.KeySize = encryptionData.GetKeyLength() * 8;
      aes.Key = encryptionData.SecretKey;
      aes.IV = encryptionData.InitializationVector;
      return new SymmetricEncryptor(aes);
    }

    private static byte[] GenerateSalt()
    {
      return RandomNumberGenerator.GetBytes(
        RandomUtils.GenerateRealRandom().Next(16, 32));
    }
  }
}
