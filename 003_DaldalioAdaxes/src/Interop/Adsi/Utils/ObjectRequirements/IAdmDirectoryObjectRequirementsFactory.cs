using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements {
  /// <summary>
  /// Provides functionality that allows creating an instance of <see cref="IAdmDirectoryObjectRequirements"/> interface.
  /// </summary>
  /// <csdk-class-id>D39C5268-D316-485A-B426-2D938E9EAA16</csdk-class-id>
  [Guid("FA591DF7-5F63-4517-A3A5-C9116EE35C17")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmDirectoryObjectRequirementsFactory {
    /// <summary>
    /// Creates an instance of <see cref="IAdmDirectoryObjectRequirements"/> interface.
    /// </summary>
    /// <param name="args">An object that contains the <see cref="IAdmDirectoryObjectRequirementsArgs"/> interface used to specify the arguments required
    /// to create an instance of the <see cref="IAdmDirectoryObjectRequirements"/> interface.</param>
    /// <returns>The instance of the <see cref="IAdmDirectoryObjectRequirements"/> interface.</returns>
    /// <exception cref="ArgumentNullException">The <paramref name="args"/> parameter is not specified.</exception>
    /// <seealso cref="IAdmDirectoryObjectRequirementsArgs"/>
    IAdmDirectoryObjectRequirements Create(
      IAdmDirectoryObjectRequirementsArgs args);
  }
}
