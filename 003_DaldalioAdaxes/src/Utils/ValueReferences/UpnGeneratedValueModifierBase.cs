/*
 * Normalizes a generated string value into a user principal name. Modify trims the value, splits
 * it at the last '@' through ParsedUsername, and asks the subclass for the default suffix and
 * whether the given suffix is allowed. The user part is then cleaned by RemoveInvalidChars and
 * rejoined with PrincipalCracker.ToKerberosStyleName. Non-string values pass through unchanged,
 * and a user part that cleans to empty yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
  public abstract class UpnGeneratedValueModifierBase : IGeneratedValueModifier
  {
    #region Abstract
    protected abstract string GetDefaultSuffix();
    protected abstract bool IsSuffixAllowed(string suffix);
    #endregion

    #region Constructor
    protected UpnGeneratedValueModifierBase(Directory.DirectoryTypes directoryTypes)
    {
      this.directoryTypes = directoryTypes;
    }
    #endregion

    #region Protoected
    /// <summary>
    /// Filtering applies only to AzureAD: the string is transliterated to ASCII, and any character
    /// outside letters, digits and the allowed set is dropped. A dot is also dropped at index 0 or
    /// right after another dot. For every directory type, leading and trailing dots are trimmed.
    /// Example: "..a..b." gives "a.b." in the loop, and the trim makes it "a.b".
    /// </summary>
    private string RemoveInvalidChars(string str)
    {
      if (str == null)
        throw new ArgumentNullException("str");
      if (this.directoryTypes == Directory.DirectoryTypes.AzureAD)
      {
      str = AsciiTransliterator.Transliterate(str);

        StringBuilder sb = new StringBuilder(str.Length);
        for (int i = 0; i < str.Length; i++)
        {
          char c = str[i];
          if (!IsValidChar(c))
            continue;
          if (c == '.')
          {
            if (i == 0 || str[i - 1] == '.')
              continue;
          }
          sb.Append(c);
        }

        str = sb.ToString();
      }
      str = str.Trim('.');
      return str;
    }

    private static readonly HashSet<char> allowedSpecialChars = new HashSet<char>() { '\'', '.', '-', '_', '!', '#', '^', '~' };

    private static bool IsValidChar(char c)
    {
      return c >= 'A' && c <= 'Z' ||
             c >= 'a' && c <= 'z' ||
             c >= '0' && c <= '9' ||
             allowedSpecialChars.Contains(c);
    }

    protected class ParsedUsername
    {
      #region Constructor
      public ParsedUsername(string str)
      {
        int atIndex = str.LastIndexOf('@');
        if (atIndex < 0)
        {
          Username = str;
          return;
        }

        Username = str.Substring(0, atIndex);
        Suffix = str.Substring(atIndex + 1);
      }
      #endregion

      #region Overridden
      public override string ToString()
      {
        // A null suffix, for example from a null default suffix, returns the user part without an
        // '@'.
        if (Suffix == null)
          return Username;

        return PrincipalCracker.ToKerberosStyleName(Username, Suffix).Trim();
      }
      #endregion

      #region Properties
      public string Username { get; set; }
      public string Suffix { get; set; }
      #endregion
    }
    #endregion

    #region Fields
    Directory.DirectoryTypes directoryTypes;
    #endregion

    #region Public
    public object Modify(object value)
    {
      string str = value as string;
      if (str == null)
        return value;

      str = str.Trim();
      if (String.IsNullOrEmpty(str))
        return str;

      // parse username@suffix
      ParsedUsername p = new ParsedUsername(str);

      // determine suffix
      if (String.IsNullOrEmpty(p.Suffix))
      {
        // user name contains no suffix
        // remove invalid characters from whole string and use default 
        p.Username = RemoveInvalidChars(p.Username);
        p.Suffix = this.GetDefaultSuffix();
      }
      else if (!this.IsSuffixAllowed(p.Suffix))
      {
        // user name contains not allowed suffix
        // remove invalid characters from whole original string and use default 
        p.Username = RemoveInvalidChars(str);
        p.Suffix = this.GetDefaultSuffix();
      }
      else
      {
        // use username part and suffix
        p.Username = RemoveInvalidChars(p.Username);
      }

      // Null signals that cleaning removed every character, for example an input of only dots.
      if (String.IsNullOrEmpty(p.Username))
        return null;

      return p.ToString();
    }

    #endregion
  }
}
