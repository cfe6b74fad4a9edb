/*
 * Recognises XML and SVG by parsing the bytes with XmlReader up to the first element. An XML
 * declaration selects the generic XML type. A root element named svg, compared case-insensitively,
 * selects SVG instead. Input that fails to parse yields null.
 */
using System;
using System.IO;
using System.Xml;

namespace Daldalio.Adaxes.Utils.Mime
{
	internal class XmlFileAnalyzer : FileAnalyzer
	{
		/// <summary>
		/// Each instance fills only the field its own check reads: xml is matched by Declaration
		/// and svg by RootElement, so the null fields are never compared.
		/// </summary>
		private static readonly XmlFileType xml = new XmlFileType("XML", MimeTypeEnum.Xml, null, "xml");
		private static readonly XmlFileType svg = new XmlFileType("SVG", MimeTypeEnum.Svg, "svg", null);

		public override FileType Detect(byte[] fileBytes)
		{
			var settings = new XmlReaderSettings
			{
				Async = true,
				IgnoreComments = true,
				IgnoreWhitespace = true,
				IgnoreProcessingInstructions = true
			};

			using (var reader = XmlReader.Create(new MemoryStream(fileBytes, 0, fileBytes.Length), settings))
			{
				try
				{
					FileType declarationFile = null;
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.XmlDeclaration)
						{
							// XmlReader reports the declaration node's name as xml, which is what
							// CheckDeclarationName compares against.
							declarationFile = CheckDeclarationName(reader.Name);
						}

						if (reader.NodeType != XmlNodeType.Element)
						{
							continue;
						}

						var elementFile = CheckElementName(reader.Name);
						// Only the first element decides: '<?xml ...?><svg>' gives SVG, '<?xml
						// ...?><html>' gives XML, '<svg>' without a declaration still gives SVG,
						// and '<root/>' alone gives null.
						return elementFile ?? declarationFile;
					}
				}
				catch (XmlException)
				{
					// reading an arbitrary binary file will result with an exception, which means
					// the file is not xml
				}
			}

			// Reached when the input has no element or throws XmlException, so a declaration seen
			// before a parse error is not reported.
			return null;
		}

		private static FileType CheckElementName(string elementName)
		{
			if (svg.RootElement.Equals(elementName, StringComparison.OrdinalIgnoreCase))
			{
				return svg;
			}

			return null;
		}

		private static FileType CheckDeclarationName(string elementName)
		{
			if (xml.Declaration.Equals(elementName, StringComparison.OrdinalIgnoreCase))
			{
				return xml;
			}

			return null;
		}

		private class XmlFileType : FileType
		{
			public XmlFileType(string extenstion, MimeTypeEnum mimeType, string rootElement, string declaration)
				: base(extenstion, mimeType)
			{
				this.rootElement = rootElement;
				this.declaration = declaration;
			}

			private readonly string rootElement;
			public string RootElement => rootElement;

			private readonly string declaration;
			public string Declaration => declaration;
		}
	}
}
