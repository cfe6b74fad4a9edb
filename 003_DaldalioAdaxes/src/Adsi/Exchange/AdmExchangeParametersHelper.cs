/*
 * Turns the unset state of optional parameter fields into a COM error. When its argument holds no
 * value, each GetValue overload throws the exception built by ComExceptionBuilder for one fixed
 * code; otherwise it returns the value. The overload is chosen from the field's static type.
 */
using System;
using System.Collections.Generic;


namespace Daldalio.Adaxes.Adsi.Exchange {
  [Serializable]
  internal static class AdmExchangeParametersHelper {

    public static int GetValue (int? variable) {
      if (variable == null) {
        throw new ComExceptionBuilder(-2147463155, null).CreateException();
      }
      return (int) variable;
    }

    /// <summary>
    /// Unlike the int overload, this returns the long boxed as an object.
    /// </summary>
    public static object GetValue (long? variable) {
      if (variable == null) {
        throw new ComExceptionBuilder(-2147463155, null).CreateException();
      }
      return (long) variable;
    }

    public static bool GetValue (bool? variable) {
      if (variable == null) {
        throw new ComExceptionBuilder(-2147463155, null).CreateException();
      }
      return (bool) variable;
    }

    public static DateTime GetValue (DateTime? variable) {
      if (variable == null) {
        throw new ComExceptionBuilder(-2147463155, null).CreateException();
      }
      return (DateTime) variable;
    }

    public static string GetValue (string variable) {
      if (variable == null) {
        throw new ComExceptionBuilder(-2147463155, null).CreateException();
      }
      return variable;
    }

    public static object GetValue (object variable) {
      if (variable == null) {
        throw new ComExceptionBuilder(-2147463155, null).CreateException();
      }
      return variable;
    }

    /// <summary>
    /// Here the bool flag, not a null check, marks whether a value was set, so a null Key paired
    /// with true is returned as null.
    /// </summary>
    public static object GetValue (KeyValuePair<object, bool> variable) {
      if (variable.Value == false) {
        throw new ComExceptionBuilder(-2147463155, null).CreateException();
      }
      return variable.Key;
    }

  }

}
