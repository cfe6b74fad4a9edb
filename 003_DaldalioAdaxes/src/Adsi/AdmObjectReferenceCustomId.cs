using System;
using System.Text;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Adsi
{
  /// <summary>
  /// A structure representing custom references used to pass pseudo objects to the web service
  /// </summary>
  public readonly struct AdmObjectReferenceCustomId : IEquatable<AdmObjectReferenceCustomId>
  {
    public const string IdTypeExternalSmtpAddress = "ExternalSmtpAddress";

    public string IdType { get; }
    
    public string Id { get; }
    
    [JsonConstructor]
    public AdmObjectReferenceCustomId(string idType, string id)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(idType, nameof(idType));
      ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));
      
      IdType = idType;
      Id = id;
    }

    /// <summary>
    /// Compares two structures
    /// </summary>
    /// <param name="other">A structure to compare with</param>
    /// <returns><see langword="true"/> if other <see cref="AdmObjectReferenceCustomId"/> has
    /// the same <see cref="IdType"/> and <see cref="Id"/>, <see langword="false"/> otherwise
    /// </returns>
    public bool Equals(AdmObjectReferenceCustomId other)
    {
      // The == operator on strings compares ordinally, so the comparison is case-sensitive.
      return IdType == other.IdType && Id == other.Id;
    }

    public override bool Equals(object obj)
    {
      if (obj is AdmObjectReferenceCustomId other)
      {
        return Equals(other);
      }

      return false;
    }

    public override int GetHashCode()
    {
      // The null checks cover default(AdmObjectReferenceCustomId), which bypasses the constructor
      // and leaves both fields null.
      return ((IdType != null ? IdType.GetHashCode() : 0) * 397) ^ (Id != null ? Id.GetHashCode() : 0);
    }
    
    /// <summary>
    /// Returns a base64 serialized form of the structure
    /// </summary>
    /// <returns>Base64 serialized form</returns>
    public override string ToString()
    {
      // The JSON is base64-encoded, so the result is a single token that can be stored as an
      // "unknown" identifier value.
      string serializeToJson = JsonSerializationHelper.Serialize(this);
      return Convert.ToBase64String(Encoding.UTF8.GetBytes(serializeToJson));
    }

    /// <summary>
    /// Tries to deserialize the structure from a provided string
    /// </summary>
    /// <param name="str">A string containing serialized structure</param>
    /// <param name="result">Resulting structure if the deserialization succeeded,
    /// <c>default(<see cref="AdmObjectReferenceCustomId"/>)</c> otherwise></param>
    /// <returns><see langword="true"/> if deserialization succeeded, <see langword="false"/> otherwise</returns>
    public static bool TryParse(
      string str,
      out AdmObjectReferenceCustomId result)
    {
      // Every failure yields false with a default result; input errors never escape as exceptions
      // from these steps.
      if (string.IsNullOrEmpty(str))
      {
        result = default;
        return false;
      }

      byte[] bytes;
      try
      {
        bytes = Convert.FromBase64String(str);
      }
      catch (FormatException)
      {
        result = default;
        return false;
      }

      string serializedString;
      try
      {
        serializedString = Encoding.UTF8.GetString(bytes);
      }
      catch (ArgumentException)
      {
        result = default;
        return false;
      }

      return JsonSerializationHelper.TryDeserialize(serializedString, out result);
    }
  }
}
