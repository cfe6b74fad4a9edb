// A stand-in for MigraDoc's RTF renderer (MigraDoc.RtfRendering.RtfDocumentRenderer), written for this
// project: MigraDoc's own served build is AGPL and MigraDocCore has no RTF renderer.
// What it does: it walks a MigraDocCore document (sections with their page setup, primary headers and
// footers, paragraphs with text, formatted text, hyperlinks, symbols, line breaks and page fields,
// tables with their rows and cells, text frames, images as embedded JPEG pictures) and writes it as RTF.
// Bold, italic, underline, size and alignment come from the element, its table cell and its style chain;
// colours, shading, tab stops and charts are not written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Fields;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;

namespace MigraDoc.RtfRendering
{
    public class RtfDocumentRenderer
    {
        private const int DefaultColumnWidth = 1440;
        private const double DefaultImageResolution = 96.0;

        private StringBuilder rtf;
        private Document document;
        private bool inCell;
        private bool cellHasParagraph;
        // Formats and style names of the header, footer or table cell being written, innermost first.
        private readonly List<ParagraphFormat> outerFormats = new List<ParagraphFormat>();
        private readonly List<string> outerStyles = new List<string>();

        /// <summary>
        /// Writes the document as RTF into the stream, and closes the stream when closeStream is set.
        /// MigraDocCore images carry their own image source, so workingDirectory (the folder that
        /// MigraDoc resolves relative image file names against) is not needed.
        /// </summary>
        public void Render(Document document, Stream stream, bool closeStream, string workingDirectory)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            this.document = document;
            rtf = new StringBuilder();
            Font normalFont = document.Styles.Normal.Font;
            string fontName = string.IsNullOrEmpty(normalFont.Name) ? "Arial" : normalFont.Name;
            // The font table holds only the Normal style's font, or Arial when that font has no
            // name, and all text uses \f0. MigraDoc's renderer lists each font the document uses
            // and writes a style sheet; this stub does neither.
            rtf.Append(@"{\rtf1\ansi\ansicpg1252\deff0\uc1{\fonttbl{\f0\fnil ");
            AppendText(fontName);
            rtf.Append(";}}\r\n");

            for (int i = 0; i < document.Sections.Count; i++)
                WriteSection((Section)document.Sections[i], i == 0);

            rtf.Append("}\r\n");
            // Every character outside ASCII is written as \uN, so the RTF text is pure ASCII.
            byte[] bytes = Encoding.ASCII.GetBytes(rtf.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            if (closeStream)
                stream.Close();
        }

        private void WriteSection(Section section, bool first)
        {
            if (!first)
                rtf.Append(@"\sect");
            rtf.Append(@"\sectd");

            // PageWidth/PageHeight are the portrait sizes; a landscape page swaps them.
            bool landscape = PageValue(section, "Orientation", s => s.Orientation) == Orientation.Landscape;
            int width = Twips(PageValue(section, "PageWidth", s => s.PageWidth));
            int height = Twips(PageValue(section, "PageHeight", s => s.PageHeight));
            rtf.Append(@"\pgwsxn").Append(landscape ? height : width)
                .Append(@"\pghsxn").Append(landscape ? width : height);
            if (landscape)
                rtf.Append(@"\lndscpsxn");
            rtf.Append(@"\marglsxn").Append(Twips(PageValue(section, "LeftMargin", s => s.LeftMargin)))
                .Append(@"\margrsxn").Append(Twips(PageValue(section, "RightMargin", s => s.RightMargin)))
                .Append(@"\margtsxn").Append(Twips(PageValue(section, "TopMargin", s => s.TopMargin)))
                .Append(@"\margbsxn").Append(Twips(PageValue(section, "BottomMargin", s => s.BottomMargin)))
                .Append("\r\n");

            WriteHeaderFooter(@"{\header ", section.Headers);
            WriteHeaderFooter(@"{\footer ", section.Footers);
            WriteElements(section.Elements);
        }

        private T PageValue<T>(Section section, string name, Func<PageSetup, T> get)
        {
            PageSetup setup = section.PageSetup;
            return setup == null || setup.IsNull(name) ? get(document.DefaultPageSetup) : get(setup);
        }

        private void WriteHeaderFooter(string group, HeadersFooters headersFooters)
        {
            if (!headersFooters.HasHeaderFooter(HeaderFooterIndex.Primary))
                return;

            HeaderFooter headerFooter = headersFooters.Primary;
            rtf.Append(group);
            outerFormats.Insert(0, headerFooter.Format);
            outerStyles.Insert(0, headerFooter.Style);
            WriteElements(headerFooter.Elements);
            outerFormats.RemoveAt(0);
            outerStyles.RemoveAt(0);
            rtf.Append("}\r\n");
        }

        private void WriteElements(DocumentElements elements)
        {
            foreach (DocumentObject element in elements)
            {
                switch (element)
                {
                    case Paragraph paragraph:
                        StartParagraph(paragraph);
                        WriteInlines(paragraph.Elements);
                        EndParagraph();
                        break;
                    case Table table when inCell:
                        // RTF nests tables only with extra nesting groups: a table inside a cell is
                        // written as the paragraphs of its cells.
                        foreach (Row row in table.Rows)
                            foreach (Cell cell in row.Cells)
                                WriteElements(cell.Elements);
                        break;
                    case Table table:
                        WriteTable(table);
                        break;
                    // A text frame is written as its paragraphs in the text flow, not as a
                    // positioned RTF shape as MigraDoc's renderer writes it, so its size, position
                    // and wrapping are lost.
                    case TextFrame textFrame:
                        WriteElements(textFrame.Elements);
                        break;
                    case Image image:
                        StartParagraph(null);
                        WriteImage(image);
                        EndParagraph();
                        break;
                    case PageBreak _:
                        if (!inCell)
                            rtf.Append(@"\page" + "\r\n");
                        break;
                }
            }
        }

        private void WriteTable(Table table)
        {
            int[] rightEdges = new int[table.Columns.Count];
            int x = 0;
            for (int c = 0; c < rightEdges.Length; c++)
            {
                Unit width = table.Columns[c].Width;
                x += width.IsEmpty ? DefaultColumnWidth : Twips(width);
                rightEdges[c] = x;
            }

            foreach (Row row in table.Rows)
            {
                // Row height is not written, and \trgaph72 sets a fixed cell gap of 72 twips (0.05
                // inch) whatever the cell padding. MigraDoc's renderer writes row heights with
                // \trrh.
                rtf.Append(@"\trowd\trgaph72");
                if (row.HeadingFormat)
                    rtf.Append(@"\trhdr");
                // Cell definitions: a cell merged to the right spans the columns it covers.
                for (int c = 0; c < row.Cells.Count && c < rightEdges.Length; c += row.Cells[c].MergeRight + 1)
                {
                    Cell cell = row.Cells[c];
                    // Only top and bottom borders are written, each as a single 0.5 pt line
                    // (\brdrw10 is 10 twips) whatever its set width or style. Left and right
                    // borders, which MigraDoc's renderer also writes, are dropped.
                    if (IsBorderVisible(cell.Borders.Top) || IsBorderVisible(row.Borders.Top))
                        rtf.Append(@"\clbrdrt\brdrs\brdrw10");
                    if (IsBorderVisible(cell.Borders.Bottom) || IsBorderVisible(row.Borders.Bottom))
                        rtf.Append(@"\clbrdrb\brdrs\brdrw10");
                    rtf.Append(@"\cellx").Append(rightEdges[Math.Min(c + cell.MergeRight, rightEdges.Length - 1)]);
                }
                rtf.Append("\r\n");

                for (int c = 0; c < row.Cells.Count && c < rightEdges.Length; c += row.Cells[c].MergeRight + 1)
                {
                    Cell cell = row.Cells[c];
                    outerFormats.InsertRange(0, new[] { cell.Format, row.Format, cell.Column.Format, table.Format });
                    outerStyles.InsertRange(0, new[] { cell.Style, row.Style, cell.Column.Style, table.Style });
                    inCell = true;
                    cellHasParagraph = false;
                    WriteElements(cell.Elements);
                    if (!cellHasParagraph)
                        rtf.Append(@"\pard\intbl");
                    rtf.Append(@"\cell" + "\r\n");
                    inCell = false;
                    outerFormats.RemoveRange(0, 4);
                    outerStyles.RemoveRange(0, 4);
                }
                rtf.Append(@"\row" + "\r\n");
            }
            rtf.Append(@"\pard" + "\r\n");
        }

        private static bool IsBorderVisible(Border border)
        {
            return !border.IsNull("Visible") && border.Visible;
        }

        private void StartParagraph(Paragraph paragraph)
        {
            // In a cell the paragraphs are separated by \par and the last one is closed by \cell.
            if (inCell && cellHasParagraph)
                rtf.Append(@"\par" + "\r\n");
            cellHasParagraph = true;

            List<ParagraphFormat> formats = GetFormats(paragraph);
            rtf.Append(@"\pard\plain");
            if (inCell)
                rtf.Append(@"\intbl");
            switch (Resolve(formats, f => !f.IsNull("Alignment"), f => f.Alignment, ParagraphAlignment.Left))
            {
                case ParagraphAlignment.Center: rtf.Append(@"\qc"); break;
                case ParagraphAlignment.Right: rtf.Append(@"\qr"); break;
                case ParagraphAlignment.Justify: rtf.Append(@"\qj"); break;
                default: rtf.Append(@"\ql"); break;
            }
            // Of the paragraph format, only alignment, spacing before and after, and font are
            // written. Indents and line spacing, which MigraDoc's renderer writes as \li, \ri, \fi
            // and \sl, are dropped.
            rtf.Append(@"\sb").Append(Twips(Resolve(formats, f => !f.IsNull("SpaceBefore"), f => f.SpaceBefore, Unit.Zero)));
            rtf.Append(@"\sa").Append(Twips(Resolve(formats, f => !f.IsNull("SpaceAfter"), f => f.SpaceAfter, Unit.Zero)));
            rtf.Append(@"\f0\fs").Append(HalfPoints(Resolve(formats, f => !f.Font.IsNull("Size"), f => f.Font.Size, Unit.FromPoint(10))));
            if (Resolve(formats, f => !f.Font.IsNull("Bold"), f => f.Font.Bold, false))
                rtf.Append(@"\b");
            if (Resolve(formats, f => !f.Font.IsNull("Italic"), f => f.Font.Italic, false))
                rtf.Append(@"\i");
            if (Resolve(formats, f => !f.Font.IsNull("Underline"), f => f.Font.Underline, Underline.None) != Underline.None)
                rtf.Append(@"\ul");
            rtf.Append(' ');
        }

        private void EndParagraph()
        {
            if (!inCell)
                rtf.Append(@"\par" + "\r\n");
        }

        // The formats that apply to a paragraph, the nearest first: its own, those of the cell or
        // header it stands in, then its style and the style's base styles.
        private List<ParagraphFormat> GetFormats(Paragraph paragraph)
        {
            List<ParagraphFormat> formats = new List<ParagraphFormat>();
            string styleName = null;
            if (paragraph != null)
            {
                formats.Add(paragraph.Format);
                styleName = paragraph.Style;
            }
            formats.AddRange(outerFormats);
            foreach (string outerStyle in outerStyles)
                if (string.IsNullOrEmpty(styleName))
                    styleName = outerStyle;

            Style style = string.IsNullOrEmpty(styleName) ? null : document.Styles[styleName];
            for (style = style ?? document.Styles.Normal; style != null; style = style.GetBaseStyle())
                formats.Add(style.ParagraphFormat);
            return formats;
        }

        private static T Resolve<T>(List<ParagraphFormat> formats, Func<ParagraphFormat, bool> isSet, Func<ParagraphFormat, T> get, T fallback)
        {
            foreach (ParagraphFormat format in formats)
                if (format != null && isSet(format))
                    return get(format);
            return fallback;
        }

        private void WriteInlines(ParagraphElements elements)
        {
            foreach (DocumentObject element in elements)
            {
                switch (element)
                {
                    case Text text:
                        AppendText(text.Content);
                        break;
                    case FormattedText formattedText:
                        rtf.Append('{');
                        AppendFont(formattedText.Font);
                        WriteInlines(formattedText.Elements);
                        rtf.Append('}');
                        break;
                    case Hyperlink hyperlink:
                        rtf.Append(@"{\field{\*\fldinst HYPERLINK ");
                        if (hyperlink.Type == HyperlinkType.Local || hyperlink.Type == HyperlinkType.Bookmark)
                            rtf.Append(@"\\l ");
                        rtf.Append('"');
                        AppendText(hyperlink.Name);
                        rtf.Append(@"""}{\fldrslt{");
                        AppendFont(hyperlink.Font);
                        WriteInlines(hyperlink.Elements);
                        rtf.Append("}}}");
                        break;
                    case Character character:
                        WriteCharacter(character);
                        break;
                    case PageField _:
                        rtf.Append(@"{\field{\*\fldinst PAGE}{\fldrslt 1}}");
                        break;
                    case NumPagesField _:
                        rtf.Append(@"{\field{\*\fldinst NUMPAGES}{\fldrslt 1}}");
                        break;
                    case Image image:
                        WriteImage(image);
                        break;
                }
            }
        }

        /// <summary>
        /// Font name, superscript and subscript are not written here, unlike MigraDoc's renderer,
        /// which writes the font and \super or \sub.
        /// </summary>
        private void AppendFont(Font font)
        {
            if (!font.IsNull("Bold"))
                rtf.Append(font.Bold ? @"\b" : @"\b0");
            if (!font.IsNull("Italic"))
                rtf.Append(font.Italic ? @"\i" : @"\i0");
            if (!font.IsNull("Underline"))
                rtf.Append(font.Underline == Underline.None ? @"\ulnone" : @"\ul");
            if (!font.IsNull("Size"))
                rtf.Append(@"\fs").Append(HalfPoints(font.Size));
            rtf.Append(' ');
        }

        private void WriteCharacter(Character character)
        {
            string symbol;
            switch (character.SymbolName)
            {
                case SymbolName.Tab: symbol = @"\tab "; break;
                case SymbolName.LineBreak: symbol = @"\line "; break;
                case SymbolName.ParaBreak: symbol = inCell ? @"\line " : @"\par "; break;
                case SymbolName.NonBreakableBlank: symbol = @"\~"; break; // also HardBlank
                case SymbolName.Blank:
                case SymbolName.En:
                case SymbolName.Em:
                case SymbolName.EmQuarter: symbol = " "; break; // also Em4
                case SymbolName.Euro: symbol = @"\u8364?"; break;
                case SymbolName.Copyright: symbol = @"\u169?"; break;
                case SymbolName.Trademark: symbol = @"\u8482?"; break;
                case SymbolName.RegisteredTrademark: symbol = @"\u174?"; break;
                case SymbolName.Bullet: symbol = @"\u8226?"; break;
                case SymbolName.Not: symbol = @"\u172?"; break;
                case SymbolName.EmDash: symbol = @"\u8212?"; break;
                case SymbolName.EnDash: symbol = @"\u8211?"; break;
                default:
                    if (character.Char == '\0')
                        return;
                    symbol = null;
                    break;
            }

            for (int i = 0; i < Math.Max(1, character.Count); i++)
            {
                if (symbol != null)
                    rtf.Append(symbol);
                else
                    AppendText(character.Char.ToString());
            }
        }

        // An image is written as a JPEG picture: MigraDocCore's image source can give its pixels as
        // JPEG. Its size is the image's Width/Height where set (keeping the aspect ratio for the
        // other side), else the pixel size at the image's resolution.
        private void WriteImage(Image image)
        {
            ImageSource.IImageSource source = image.Source;
            if (source == null || source.Width <= 0 || source.Height <= 0)
                return;

            byte[] jpeg;
            using (MemoryStream ms = new MemoryStream())
            {
                source.SaveAsJpeg(ms);
                jpeg = ms.ToArray();
            }

            double resolution = image.IsNull("Resolution") || image.Resolution <= 0 ? DefaultImageResolution : image.Resolution;
            double width = source.Width * 1440.0 / resolution;
            double height = source.Height * 1440.0 / resolution;
            double scaleX = image.Width.IsEmpty ? double.NaN : Twips(image.Width) / width;
            double scaleY = image.Height.IsEmpty ? double.NaN : Twips(image.Height) / height;
            if (double.IsNaN(scaleX) && double.IsNaN(scaleY))
                scaleX = scaleY = 1.0;
            else if (double.IsNaN(scaleY) || (image.LockAspectRatio && !double.IsNaN(scaleX)))
                scaleY = scaleX;
            else if (double.IsNaN(scaleX) || image.LockAspectRatio)
                scaleX = scaleY;

            rtf.Append(@"{\pict\jpegblip\picw").Append(source.Width).Append(@"\pich").Append(source.Height)
                .Append(@"\picwgoal").Append((int)Math.Round(width * scaleX))
                .Append(@"\pichgoal").Append((int)Math.Round(height * scaleY)).Append("\r\n");
            for (int i = 0; i < jpeg.Length; i++)
            {
                rtf.Append(jpeg[i].ToString("x2", CultureInfo.InvariantCulture));
                if (i % 64 == 63)
                    rtf.Append("\r\n");
            }
            rtf.Append('}');
        }

        // Escapes text for RTF: \ { } are escaped, line breaks and tabs become control words, and
        // every character outside ASCII is written as \uN? (N a signed 16-bit UTF-16 unit).
        private void AppendText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c == '\n')
                    rtf.Append(@"\line ");
                else if (c == '\t')
                    rtf.Append(@"\tab ");
                else if (c < 0x20)
                    continue;
                else if (c < 0x80)
                    rtf.Append(c);
                else
                    rtf.Append(@"\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
            }
        }

        private static int Twips(Unit unit)
        {
            return unit.IsEmpty ? 0 : (int)Math.Round(unit.Point * 20.0);
        }

        private static int HalfPoints(Unit unit)
        {
            return (int)Math.Round(unit.Point * 2.0);
        }
    }
}
