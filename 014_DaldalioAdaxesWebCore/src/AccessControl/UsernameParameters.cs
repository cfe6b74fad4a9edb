/*
 * Value object for resolving user names: an optional default domain and a required list of
 * username properties, compared and hashed by content.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl
{
  using System;

  public class UsernameParameters
  {
    private string defaultDomain;
    private string[] usernameProperties;

    /// <summary>
    /// Initializes a new instance of the <see cref="UsernameParameters" /> class.
    /// </summary>
    /// <param name="defaultDomain">The default domain.</param>
    /// <param name="usernameProperties">The username properties.</param>
    public UsernameParameters(string defaultDomain, string[] usernameProperties)
    {
      // Only the property list is required, and defaultDomain may be null.
      if (usernameProperties == null)
      {
        throw new ArgumentNullException("usernameProperties");
      }

      this.defaultDomain = defaultDomain;
      // The array is stored, not copied, so changing it later also changes equality and the hash.
      this.usernameProperties = usernameProperties;
    }

    #region Object.Equals and GetHashCode implementation

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      if (object.ReferenceEquals(this, obj))
      {
        return true;
      }

      var other = obj as UsernameParameters;
      if (other == null)
      {
        return false;
      }

      int length = this.usernameProperties.Length;
      if (length != other.usernameProperties.Length)
      {
        return false;
      }

      // Order matters: ["a", "b"] does not equal ["b", "a"].
      for (int i = 0; i < length; ++i)
      {
        if (!StringComparer.Ordinal.Equals(this.usernameProperties[i], other.usernameProperties[i]))
        {
          return false;
        }
      }

      // The domain is compared last and ordinally, so a difference in case makes the objects
      // unequal.
      if (!StringComparer.Ordinal.Equals(this.defaultDomain, other.defaultDomain))
      {
        return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      // Starts from the domain's hash, or 0 without a domain. Each non-null property is then
      // folded in as hash * 397 xor its hash. Null entries are skipped, so with no domain both
      // ["a", null] and ["a"] hash to the hash of "a" though they differ in length.
      int hash = this.defaultDomain != null ?
        StringComparer.Ordinal.GetHashCode(this.defaultDomain) :
        0;

      foreach (string username in this.usernameProperties)
      {
        if (username != null)
        {
          hash = (hash * 397) ^ StringComparer.Ordinal.GetHashCode(username);
        }
      }

      return hash;
    }

    #endregion

    /// <summary>
    /// Gets the default domain.
    /// </summary>
    /// <value>
    /// The default domain.
    /// </value>
    public string DefaultDomain
    {
      get { return this.defaultDomain; }
    }

    /// <summary>
    /// Gets the username properties.
    /// </summary>
    /// <value>
    /// The username properties.
    /// </value>
    public string[] UsernameProperties
    {
      get { return this.usernameProperties; }
    }
  }
}
