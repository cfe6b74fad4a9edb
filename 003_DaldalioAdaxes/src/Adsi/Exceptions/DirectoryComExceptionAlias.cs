// One DirectoryComException is built: Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException, the fuller copy (with Clone).
// Its twin Daldalio.Adaxes.Adsi.DirectoryComException (src/Adsi/DirectoryComException.cs) stays out of the build; the files
// that name it through the Daldalio.Adaxes.Adsi namespace reach the built copy through this alias.
global using DirectoryComException = Daldalio.Adaxes.Adsi.Exceptions.DirectoryComException;
