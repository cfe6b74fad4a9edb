using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Daldalio.Adaxes.Utils.Mime.Mcdf;

namespace Daldalio.Adaxes.Utils.Mime
{
    /// <summary>
    /// Contains info about file type. 
    /// </summary>
    public class FileType
    {
        private readonly string extenstion;
        private readonly MimeTypeEnum mimeType;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileType"/> class.
        /// </summary>
        /// <param name="extenstion">The extenstion.</param>
        /// <param name="mimeType">Type of the file.</param>
        public FileType( string extenstion, MimeTypeEnum mimeType )
        {
            this.extenstion = extenstion;
            this.mimeType = mimeType;
        }

        /// <summary>
        /// Gets the type of the mime.
        /// </summary>
        public MimeTypeEnum MimeType
        {
            get { return mimeType; }
        }

        /// <summary>
        /// Gets the extension.
        /// </summary>
        public string Extension
        {
            get
            {
                return extenstion;
            }
        }
    }

    /// <summary>
    /// Used to analyze input file and determine file type (MIME type)
    /// </summary>
    public abstract class FileAnalyzer
    {
        private FileType[] fileTypes;

        /// <summary>
        /// Detects type of the file (MIME type) by provided bytes. Returns null, if file is wrong
        /// </summary>
        /// <param name="fileBytes">File bytes</param>
        /// <returns>Detected type of the file</returns>
        public abstract FileType Detect( byte[] fileBytes );

        /// <summary>
        /// Gets the array of determinable file types.
        /// </summary>
        public FileType[] FileTypes
        {
            get { return fileTypes; }
        }

        /// <summary>
        /// Registers determinable file types.
        /// </summary>
        protected void RegisterFileTypes( FileType[] fileTypesArg )
        {
            fileTypes = fileTypesArg;
        }
    }

    /// <summary>
    /// Analyzes office file based on the signature. OOXML-based documents are created with a MIME (Multipurpose Internet Mail Extensions). 
    /// MIME Content-Type for office documents from Microsoft Office 2007: application/vnd.openxmlformats. So this analyzer checks ZipArchiveEntry file names (this is zip format).
    /// For example, MS Office 2007 Word has following files: '[Content_Types].xml', 'docProps/app.xml', 'docProps/core.xml', 'docProps/thumbnail.jpeg', 'word/document.xml', 
    /// '_rels/.rels', 'word/_rels/document.xml.rels', 'word/fontTable.xml', 'word/settings.xml', 'word/styles.xml', 'word/theme/theme1.xml', 'word/webSettings.xml'
    /// OpenDocument format has 'mimetype' file and 'META-INF/manifest.xml' file. Content of the file 'mimetype' determines which document has specified type.
    /// More info: 
    /// http://msdn.microsoft.com/ru-ru/library/aa338205%28v=office.12%29.aspx
    /// http://ru.wikipedia.org/wiki/OpenDocument
    /// </summary>
    public class OfficeFileAnalyzer : FileAnalyzer
    {
        private static readonly FileType docx = new FileType( "docx", MimeTypeEnum.Docx );
        private static readonly FileType pptx = new FileType( "pptx", MimeTypeEnum.Pptx );
        private static readonly FileType xlsx = new FileType( "xlsx", MimeTypeEnum.Xlsx );

        // http://www.wikiservant.com/en/List_of_OpenDocument_MIME_Types
        private static readonly FileType odg = new FileType( "odg", MimeTypeEnum.Odg );
        private static readonly FileType odp = new FileType( "odp", MimeTypeEnum.Odp );
        private static readonly FileType ods = new FileType( "ods", MimeTypeEnum.Ods );
        private static readonly FileType odt = new FileType( "odt", MimeTypeEnum.Odt );

		private static readonly FileType generic = new FileType("dat", MimeTypeEnum.GenericBinary);

        /// <summary>
        /// Detects type of the file (MIME type) by provided bytes. Returns null, if file is wrong
        /// </summary>
        /// <param name="fileBytes">File bytes</param>
        /// <returns>Detected type of the file</returns>
        public override FileType Detect( byte[] fileBytes )
        {
            // A null array throws here and escapes to the caller, because the call is made before
            // the try block.
            ExceptionHelper.ThrowIfNull( fileBytes, "fileBytes" );
            try
            {
                // The archive reads the array in place through the stream; neither one writes to
                // it.
                using ( MemoryStream memoryStream = new MemoryStream( fileBytes, 0, fileBytes.Length ) )
                using ( ZipArchive archive = new ZipArchive( memoryStream, ZipArchiveMode.Read ) )
                {
                    // Entries are checked in archive order and the first match wins. An archive
                    // that holds both "word/" and "xl/" entries gets the type of whichever comes
                    // first.
                    foreach ( ZipArchiveEntry archiveEntry in archive.Entries )
                    {
                        if ( archiveEntry.FullName.StartsWith( "word/", StringComparison.Ordinal ) )
                        {
                            return docx;
                        }
                        if ( archiveEntry.FullName.StartsWith( "xl/", StringComparison.Ordinal ) )
                        {
                            return xlsx;
                        }
                        if ( archiveEntry.FullName.StartsWith( "ppt/", StringComparison.Ordinal ) )
                        {
                            return pptx;
                        }
                        // Only an exact, case-sensitive root entry named "mimetype" marks an
                        // OpenDocument file; its content then picks the type.
                        if ( archiveEntry.FullName == "mimetype" )
                        {
                            return ReadOpenDocumentType( archiveEntry );
                        }
                    }
                }
            }
            catch ( InvalidDataException )
            {
                return generic;
            }
            catch ( Exception )
            {
            }
            // Also reached by a valid archive with no recognised entry, or after any other
            // exception, so null means "not an Office archive".
            return null;
        }

        /// <summary>
        /// Compares the whole entry text to the four OpenDocument MIME strings, ignoring case;
        /// whitespace or a trailing newline prevents a match and gives null.
        /// </summary>
        private static FileType ReadOpenDocumentType( ZipArchiveEntry archiveEntry )
        {
            using ( StreamReader reader = new StreamReader( archiveEntry.Open() ) )
            {
                string data = reader.ReadToEnd();
                if ( string.Equals( data, "application/vnd.oasis.opendocument.text", StringComparison.OrdinalIgnoreCase ) )
                {
                    return odt;
                }
                if ( string.Equals( data, "application/vnd.oasis.opendocument.spreadsheet", StringComparison.OrdinalIgnoreCase ) )
                {
                    return ods;
                }
                if ( string.Equals( data, "application/vnd.oasis.opendocument.presentation", StringComparison.OrdinalIgnoreCase ) )
                {
                    return odp;
                }
                if ( string.Equals( data, "application/vnd.oasis.opendocument.graphics", StringComparison.OrdinalIgnoreCase ) )
                {
                    return odg;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Analyzes office binary file.
    /// </summary>
    public class OfficeBinaryFileAnalyzer : FileAnalyzer
    {
        private static readonly FileType doc = new FileType( "doc", MimeTypeEnum.Doc );
        private static readonly FileType xls = new FileType( "xls", MimeTypeEnum.Xls );
        private static readonly FileType ppt = new FileType( "ppt", MimeTypeEnum.Ppt );
        private static readonly FileType vsd = new FileType( "vsd", MimeTypeEnum.Vsd );

        /// <summary>
        /// Detects type of the file (MIME type) by provided bytes. Returns null, if file is wrong
        /// </summary>
        /// <param name="fileBytes">File bytes</param>
        /// <returns>Detected type of the file</returns>
        public override FileType Detect( byte[] fileBytes )
        {
            try
            {
                // Walks the children of the root storage in order and returns the type of the
                // first stream name that CheckName recognises.
                McdfReader reader = new McdfReader( fileBytes );
                McdfEntry rootEnry = reader.GetRootStorage();
                McdfEntry node = reader.GetChildNode( rootEnry );
                while ( node != null )
                {
                    FileType type = CheckName( node.Name );
                    if ( type != null )
                    {
                        return type;
                    }
                    node = reader.GetNextEntry( node );
                }
            }
            catch ( InvalidDataException )
            {
                // Here malformed data gives null, unlike OfficeFileAnalyzer, which returns the
                // generic type.
                return null;
            }
            catch ( Exception )
            {
            }
            return null;
        }

        /// <summary>
        /// "WordDocument", "Book" and "Workbook" must match whole; "PowerPoint" and "Visio" need
        /// only begin the name. Case is ignored throughout.
        /// </summary>
        private static FileType CheckName( string name )
        {
            if ( name.Equals( "WordDocument", StringComparison.OrdinalIgnoreCase ) )
            {
                return doc;
            }
            if ( name.StartsWith( "PowerPoint", StringComparison.OrdinalIgnoreCase ) )
            {
                return ppt;
            }
            if ( name.Equals( "Book", StringComparison.OrdinalIgnoreCase ) || name.Equals( "Workbook", StringComparison.OrdinalIgnoreCase ) )
            {
                return xls;
            }
            if ( name.StartsWith( "Visio", StringComparison.OrdinalIgnoreCase ) )
            {
                return vsd;
            }
            return null;
        }
    }

    /// <summary>
    /// Parser. Determines file type (MIME type)
    /// </summary>
    public class MimeParser : IMimeParser
    {
        private static readonly StaticFileAnalyzer staticFileAnalyzer = new StaticFileAnalyzer();
        private static readonly OfficeBinaryFileAnalyzer officeBinaryFileAnalyzer = new OfficeBinaryFileAnalyzer();
        private static readonly OfficeFileAnalyzer officeFileAnalyzer = new OfficeFileAnalyzer();
        private static readonly XmlFileAnalyzer xmlFileAnalyzer = new XmlFileAnalyzer();
        private static readonly CsvFileAnalyzer csvFileAnalyzer = new CsvFileAnalyzer();

        /// <summary>
        /// The interface member passes the call to the static Detect, so both entry points give the
        /// same result.
        /// </summary>
        MimeTypeEnum IMimeParser.Detect( byte[] value )
        {
            return Detect( value );
        }

        /// <summary>
        /// Determinates file type (MIME type) of the file by file bytes
        /// </summary>
        /// <param name="value">File bytes</param>
        /// <returns>File type</returns>
        public static MimeTypeEnum Detect( byte[] value )
        {
            // A null array gives None; an array whose type is not found gives GenericBinary.
            if ( value == null )
            {
                return MimeTypeEnum.None;
            }

            FileType type = GetFileType( value );

            if ( type != null )
            {
                return type.MimeType;
            }

            return MimeTypeEnum.GenericBinary;
        }

        /// <summary>
        /// Get type of file contained in provided array of bytes.
        /// </summary>
        /// <param name="value">Array of bytes.</param>
        /// <returns>Type of file contained in provided array of bytes.</returns>
        public static FileType GetFileType( byte[] value )
        {
            // Reached through Detect only with a non-null array; a direct call with null throws
            // here.
            ExceptionHelper.ThrowIfNull( value, "value" );

            // The static analyzer runs first. XML and CSV are tried only when it finds nothing, so
            // a recognised header always wins over a text check.
            FileType res = staticFileAnalyzer.Detect( value );
            if ( res != null )
            {
                // A GenericOffice result with no recognised stream gives null, not the generic
                // result, so Detect reports GenericBinary.
                if ( res.MimeType == MimeTypeEnum.GenericOffice )
                {
                    FileType osiff = officeBinaryFileAnalyzer.Detect( value );
                    if ( osiff != null )
                    {
                        return osiff;
                    }
                    return null;
                }
                // A ZIP that is not an Office or OpenDocument archive keeps the Zip type. A ZIP
                // that ZipArchive cannot read gets the generic binary type from the Office
                // analyzer instead.
                if ( res.MimeType == MimeTypeEnum.Zip )
                {
                    // MIME Content-Type for office documents from Microsoft Office 2007: application/vnd.openxmlformats
                    FileType oosiff = officeFileAnalyzer.Detect( value );
                    if ( oosiff != null )
                    {
                        return oosiff;
                    }
                }
                return res;
            }

            res = xmlFileAnalyzer.Detect( value );
            if ( res != null )
            {
                return res;
            }

            res = csvFileAnalyzer.Detect( value );
            if ( res != null )
            {
                return res;
            }

            return null;
        }
    }
}
