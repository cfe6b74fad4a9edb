/*
 * Checks that an HTTP request carries a valid RSA signature in the Adm-Signature header.
 * VerifyAsync rebuilds a canonical text of the request and verifies the base64 signature against
 * it with the caller's public key. The canonical text is built from the method, the path, the
 * sorted query string, the headers named in Adm-Signed-Headers and a hash of the body.
 * EncodeUriQuery normalises query keys and values so that the server's text matches the one the
 * client signed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
  public class DigitalSignatureVerificator : IDigitalSignatureVerificator
  {
    public async Task<bool> VerifyAsync(HttpRequest request, RsaPublicKey key)
    {
      if (request == null)
      {
        throw new ArgumentNullException("request");
      }

      if (key == null)
      {
        throw new ArgumentNullException("key");
      }

      // A missing or empty header returns false rather than throwing. Malformed base64 makes
      // Convert.FromBase64String throw FormatException.
      string signatureStr = request.Headers["Adm-Signature"];
      if (string.IsNullOrEmpty(signatureStr))
      {
        return false;
      }

      byte[] signatureBytes = Convert.FromBase64String(signatureStr);

      string cannonicalRequestStr = await this.CreateCanonicalRequestAsync(request);

      byte[] canonicalRequestBytes = Encoding.UTF8.GetBytes(cannonicalRequestStr);

      using (var rsa = new RSACryptoServiceProvider())
      {
        var rsaKeyInfo = new RSAParameters
        {
          Modulus = key.Modulus,
          Exponent = key.Exponent
        };

        rsa.ImportParameters(rsaKeyInfo);

        // Verification uses PKCS#1 v1.5 over a SHA-256 hash of the canonical UTF-8 bytes.
        bool result = rsa.VerifyData(
          canonicalRequestBytes,
          typeof(SHA256),
          signatureBytes);

        return result;
      }
    }

    private async Task<string> CreateCanonicalRequestAsync(HttpRequest request)
    {
      var builder = new StringBuilder();

      // HTTP request method
      builder.Append(request.Method);
      builder.Append("\n");

      // Canonical URL
      builder.Append("~" + request.Path.Value);
      builder.Append("\n");

      // Canonical query string
      ICollection<string> queryStringKeys = request.Query.Keys;
      var sortedKeyValuePairs = new SortedDictionary<string, string>();
      foreach (var key in queryStringKeys)
      {
        // Pairs are sorted by encoded key before joining. Several values for one key arrive
        // comma-joined, and two keys that encode to the same text make Add throw.
        sortedKeyValuePairs.Add(this.EncodeUriQuery(key), this.EncodeUriQuery(request.Query[key]));
      }

      var queryStr = new StringBuilder();
      foreach (var pair in sortedKeyValuePairs)
      {
        if (queryStr.Length > 0)
        {
          queryStr.Append("&");
        }

        queryStr.AppendFormat("{0}={1}", pair.Key, pair.Value);
      }

      // The query line ends with a newline even when there is no query string.
      queryStr.Append("\n");
      builder.Append(queryStr);

      IHeaderDictionary headers = request.Headers;

      // Canonical headers
      string signedHeadersStr = headers["Adm-Signed-Headers"];
      if (!string.IsNullOrEmpty(signedHeadersStr))
      {
        // The header names come from the request itself. Absent headers are skipped, and both name
        // and value are lowercased, so "Content-Type: Application/JSON" becomes
        // "content-type:application/json".
        string[] signedHeaders = signedHeadersStr.Split(';');

        foreach (var header in signedHeaders)
        {
          string headerValue = headers[header];
          if (headerValue != null)
          {
            builder.AppendFormat("{0}:{1}", header.ToLowerInvariant(), headerValue.ToLowerInvariant());
            builder.Append("\n");
          }
        }
      }

      // Hashed payload
      if (request.ContentLength > 0)
      {
        // The body is read from position 0 and rewound afterwards so later readers see all of it,
        // which requires a seekable body stream. With no content this line is left out, and the
        // text ends after the headers.
        request.Body.Position = 0;
        using (SHA256 shaM = SHA256.Create())
        {
          byte[] hash = await shaM.ComputeHashAsync(request.Body);
          request.Body.Position = 0;
          // The hash is appended as lowercase hex, 64 characters for SHA-256.
          var hashHexStr = Adaxes.Utils.Transform.ToHexString(hash).ToLowerInvariant();
          builder.Append(hashHexStr);
        }
      }

      return builder.ToString();
    }

    /// <summary>
    /// Percent codes that are turned back into plain characters. "20" maps to '+', so a space ends
    /// up as '+'.
    /// </summary>
    private readonly Dictionary<string, char> replaceMap = new Dictionary<string, char>(StringComparer.OrdinalIgnoreCase)
    {
      { "40", '@' },
      { "3A", ':' },
      { "24", '$' },
      { "2C", ',' },
      { "3B", ';' },
      { "20", '+' },
    };

    /// <summary>
    /// Characters that must appear percent-encoded after escaping. A '%' is handled by the escape
    /// branch instead.
    /// </summary>
    private readonly char[] charsForReplace = new[]
    {
      '%', '=', '#', '&', '+', '/', '[', ']', '?'
    };

    private string EncodeUriQuery(string source)
    {
      string encoded = Uri.EscapeUriString(source);

      if (encoded.IndexOfAny(charsForReplace) == -1)
      {
        // Strings with nothing to change are returned as escaped.
        return encoded; // If not found, it means no action required.
      }

      int length = encoded.Length;
      var strBuilder = new StringBuilder();

      for (int i = 0; i < length; i++)
      {
        if (encoded[i] == '%')
        {
          char charToReplace;
          // The length check keeps Substring inside the string. A '%' followed by an unknown code,
          // such as "%25", is copied unchanged.
          if (i <= length - 3 &&
              this.replaceMap.TryGetValue(encoded.Substring(i + 1, 2), out charToReplace))
          {
            strBuilder.Append(charToReplace);
            i += 2;
            continue;
          }
          // else means this is not encoding. Don't do anything.
        }
        else if (this.charsForReplace.Contains(encoded[i]))
        {
          strBuilder.Append('%');
          // Writes the character's code as two hex digits, so "x=y" becomes "x%3Dy", while "a b"
          // becomes "a%20b" and then "a+b".
          strBuilder.Append(Convert.ToByte(encoded[i]).ToString("X2"));
          continue;
        }

        strBuilder.Append(encoded[i]);
      }

      return strBuilder.ToString();
    }
  }
}
