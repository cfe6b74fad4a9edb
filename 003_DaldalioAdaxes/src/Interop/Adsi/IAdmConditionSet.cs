/*
 * Groups IAdmCondition items under one logical operator through a dual COM interface, and creates
 * new conditions for a given object class.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("E04C96AF-D40F-495D-95E2-CABABDDE2C63")]
  public interface IAdmConditionSet
  {
    ADM_LOGICALOPERATION_ENUM LogicalOperator { get; set; }
    IAdmCondition[] Conditions { get; set; }
    IAdmCondition CreateCondition(string objectClassArg);
  }
}
