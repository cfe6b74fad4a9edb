namespace Daldalio.Adaxes.Utils.Mime
{
    /// <summary>
    /// Represents MIME type.
    /// </summary>
    public enum MimeTypeEnum
    {
        /// <summary>
        /// Unknown type.
        /// </summary>
        None = 0,

        /// <summary>
        /// Generic binary type (i.e. - not matching any known type).
        /// </summary>
        GenericBinary = 1,

        /// <summary>
        /// Generic text type (no markup detected).
        /// </summary>
        GenericText = 2,

        /// <summary>
        /// Image in Windows Bitmap format (*.bmp).
        /// </summary>
        Bmp = 3,

        /// <summary>
        /// Archive with bz2 compression (*.bz2).
        /// </summary>
        Bz2 = 4,

        /// <summary>
        /// Text file with comma-separated values (*.csv).
        /// </summary>
        Csv = 5,

        /// <summary>
        /// Microsoft Word Document (97-2003) (*.doc).
        /// </summary>
        Doc = 6,

        /// <summary>
        /// Microsoft Word Document (2007+) (*.docx).
        /// </summary>
        Docx = 7,

        /// <summary>
        /// Gzipped archive (*.gz).
        /// </summary>
        Gz = 8,

        /// <summary>
        /// Image in Graphical Interchange Format (*.gif).
        /// </summary>
        Gif = 9,

        /// <summary>
        /// Image in Icon format (*.ico).
        /// </summary>
        Ico = 10,

        /// <summary>
        /// Image in JPEG Interchange Format (*.jpg).
        /// </summary>
        Jpeg = 11,

        /// <summary>
        /// OpenDocument graphics document (*.odg).
        /// </summary>
        Odg = 12,

        /// <summary>
        /// OpenDocument presentation document (*.odp).
        /// </summary>
        Odp = 13,

        /// <summary>
        /// OpenDocument spreadsheet document (*.ods).
        /// </summary>
        Ods = 14,

        /// <summary>
        /// OpenDocument text document (*.odt).
        /// </summary>
        Odt = 15,

        /// <summary>
        /// Image in Portable Network Graphics format (*.png).
        /// </summary>
        Png = 16,

        /// <summary>
        /// Portable Document Format document (*.pdf).
        /// </summary>
        Pdf = 17,

        /// <summary>
        /// Microsoft PowerPoint presentation (97-2003) (*.ppt).
        /// </summary>
        Ppt = 18,

        /// <summary>
        /// Microsoft PowerPoint presentation (2007+) (*.pptx).
        /// </summary>
        Pptx = 19,

        /// <summary>
        /// Rar packed archive (*.rar).
        /// </summary>
        Rar = 20,

        /// <summary>
        /// ASCII Rich Text Format document (*.rtf).
        /// </summary>
        Rtf = 21,

        /// <summary>
        /// Scalable Vector Graphics format (*.svg).
        /// </summary>
        Svg = 22,

        /// <summary>
        /// Tar archive (*.tar).
        /// </summary>
        Tar = 23,

        /// <summary>
        /// Tagged Image File Format (*.tif/*.tiff).
        /// </summary>
        Tiff = 24,

        /// <summary>
        /// Visio Drawing File (*.vsd).
        /// </summary>
        Vsd = 25,

        /// <summary>
        /// Microsoft Excel workbook (97-2003) (*.xls).
        /// </summary>
        Xls = 26,

        /// <summary>
        /// Microsoft Excel workbook (2007+) (*.xlsx).
        /// </summary>
        Xlsx = 27,

        /// <summary>
        /// Extensible Markup Language data (*.xml).
        /// </summary>
        Xml = 28,

        /// <summary>
        /// PkZip packed archive (*.zip).
        /// </summary>
        Zip = 29,

        /// <summary>
        /// 7Zip packed archive (*.7z).
        /// </summary>
        Zip7Z = 30,

        /// <summary>
        /// Generic Microsoft Office file (strings in UTF-16 format).
        /// </summary>
        GenericOffice = 31
    }
}
