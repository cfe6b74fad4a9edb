/*
 * Declares the COM-visible, enumerable list of security questions held by a policy. It supports
 * index-based access and editing, and loading or saving the whole list as an XML string.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Security.Permissions;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
  [ComVisible(true)]
  [Guid("F6DD8C2B-522F-4698-B34A-655E33E10388")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmPasswordSelfServiceQuestionCollection : System.Collections.IEnumerable
  {
    int Count { get; }
    void Add(IAdmPasswordSelfServiceQuestion questionArg);
    void Clear();
    IAdmPasswordSelfServiceQuestion GetItem(int indexArg);
    /// <summary>
    /// This method takes the question first and the index second.
    /// </summary>
    void Insert(IAdmPasswordSelfServiceQuestion questionArg, int indexArg);
    void Remove(IAdmPasswordSelfServiceQuestion questionArg);
    void RemoveAt(int indexArg);
    void LoadFromXml(string xmlDocumentArg);
    string SaveToXml();
  }
}
