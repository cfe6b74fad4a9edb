using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils {
	
    /// <summary>
    /// Provides an interface for DirectoryProperty syntax detecting.
    /// </summary>
    public interface IPropertySyntaxDetector {

        /// <summary>
        /// Detects a DirectoryProperty syntax.
        /// </summary>
        /// <param name="name">A DirectoryProperty name.</param>
        /// <returns>Syntax of a DirectoryProperty.</returns>
        Syntax DetectSyntax(string name);
    }//interface
}//ns
