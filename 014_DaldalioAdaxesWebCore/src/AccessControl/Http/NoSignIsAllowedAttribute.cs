/*
 * Marks an action method that AdmAuthorizeAttribute lets through without a request signature
 * check.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl.Http
{
  using System;

  [AttributeUsage(AttributeTargets.Method)]
  public class NoSignIsAllowedAttribute : Attribute
  {
    public NoSignIsAllowedAttribute()
    {
    }
  }
}
