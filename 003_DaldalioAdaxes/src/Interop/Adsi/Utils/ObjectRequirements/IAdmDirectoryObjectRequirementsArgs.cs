using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements {
  /// <summary>
  /// Represents arguments used to create an instance of <see cref="IAdmDirectoryObjectRequirements"/> interface.
  /// </summary>
  /// <seealso cref="Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements.IAdmDirectoryObjectRequirementsFactory.Create"/>
  /// <csdk-class-id>2D052EF6-4034-48C0-BED7-1656E826F7C1</csdk-class-id>
  [Guid("AD12C7BF-8E32-4712-B875-F9091B4914F0")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmDirectoryObjectRequirementsArgs {
    /// <summary>
    /// Specifies whether requirements must be calculated for an existing directory objects or for new objects.
    /// </summary>
    /// <value>
    /// Specifies requirements calculation target.
    /// The default value is <see cref="DirectoryObjectRequirementsTarget.DirectoryObjects"/>.
    /// </value>
    /// <seealso cref="DirectoryObjectRequirementsTarget"/>
    DirectoryObjectRequirementsTarget Target { get; set; }
    /// <summary>
    /// Gets or sets an array of object paths for which object requirements should be calculated. 
    /// </summary>
    /// <value>
    /// The array that contains object paths for which object requirements should be calculated.
    /// The default value is <b>null</b>.
    /// </value>
    /// <remarks>
    /// The object paths are ignored if the <b>Target</b> property is set to <b>DirectoryObjectRequirementsTarget.NewObjects</b>.
    /// </remarks>
    string[] ObjectPaths { get; set; }
    /// <summary>
    /// Gets or sets the type of objects for which object requirements should be calculated.
    /// </summary>
    /// <value>
    /// The type of the objects.
    /// The default value is <b>empty string</b>.
    /// </value>
    /// <exception cref="ArgumentNullException">The <paramref name="value"/> is not specified.</exception>
    string ObjectType { get; set; }
    /// <summary>
    /// Sets a value of a predefined parameter that is used to calculate directory objects or new directory objects requirements.
    /// </summary>
    /// <param name="name">The parameter's name.</param>
    /// <param name="value">The parameter's value.</param>
    /// <remarks>
    /// <para>
    /// The method is used to set value of a predefined parameter.
    /// In general, predefined parameters are used to specify what type of object requirements must be calculated as well as to change some default calculation logic.<br/>
    /// The list of predefined names among with a description of corresponding parameters
    /// is presented in the table below.<br/>
    /// List of predefined names:<br/>
    /// Name                        | Description<br/>
    /// :---------------------------|:------------<br/>
    /// searchRoots                 | Specifies search roots. Must be a string value that contains a semicolon separated list of search roots. If this parameter is not specified, object requirements are calculated for all domain roots in a domain group that the domain of a specified object belongs to.<br/>
    /// mandatoryProperties         | Specifies that object requirements for mandatory properties must be calculated. Must be a boolean value. If this parameter is not specified, the default value, which is <b>true</b>, is used.<br/>
    /// optionalProperties          | Specifies that object requirements for optional properties must be calculated. Must be a boolean value. If this parameter is not specified, the default value, which is <b>false</b>, is used.<br/>
    /// createChildObjectsRequired  | Specifies that object requirements for rights of selected users or groups to create child objects must be calculated. Must be a boolean value. If this parameter is not specified, the default value, which is <b>false</b>, is used.<br/>
    /// createChildObjectsClasses    | Specifies which the user or the group must have rights to create child objects of which object classes, if this information is evaluated when activity scope object requirements are calculated. Should be a string value that contains a semicolon separated list of names that correspond to object classes. Object classes must be of <b>structural</b> type. If this parameter is not specified, the object requirements do not depend on object class of child objects.<br/>
    /// deleteChildObjects          | Specifies that object requirements for rights of selected users or groups to delete child objects must be calculated. Must be a boolean value. If this parameter is not specified, the default value, which is <b>false</b>, is used.<br/>
    /// accessRights                | Specifies the access rights for which requirements must be calculated. Must be an integer value. If this parameter is not specified, the default value, which is <b>ADS_RIGHT_DS_CONTROL_ACCESS</b>, is used.<br/>
    /// propertiesWriteRequired     | Specifies that object requirements for write rights to properties of an object must be calculated. Must be a boolean value. If this parameter is not specified, the default value, which is <b>false</b>, is used.
    /// </para>
    /// <para><b>
    /// Examples
    /// </b></para>
    /// <para>
    /// The examples below demonstrate the use of the <b>SetParameter</b> method:<br/>
    /// <paramref name="name"/>="searchRoots", <paramref name="value"/>="LDAP://DomA.example; LDAP://DomB.example" - the parameter value indicates that object requirements
    /// must be taken into account when operation is performed in both domains: 'DomA.example' and 'DomB.example'. 
    /// </para>
    /// </remarks>
    void SetParameter(string name, object value);
    /// <summary>
    /// Gets a value of a specified predefined parameter.
    /// </summary>
    /// <param name="name">The parameter's name.</param>
    /// <returns>The parameter's value.</returns>
    /// <remarks>
    /// This method is used to retrieve a value of the specified predefined parameter.<br/>
    /// If the parameter has not been specified with the <see cref="SetParameter"/> method, the method returns a value of <b>Nothing</b>.
    /// </remarks>
    object GetParameter(string name);
  }
}
