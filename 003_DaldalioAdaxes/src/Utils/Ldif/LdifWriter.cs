/*
 * Writes LdifRecord objects as LDIF text, one record per WriteRecord call. Each record is a "dn:"
 * line, then content chosen by its ContentType (plain attributes, or controls followed by a
 * changetype line and its body), then a blank line. SafeWriteValue picks the plain ": value" form
 * or the ":: base64" form for each value, using the character rules in IsSafeString. Attribute and
 * control lines go through the nested LineWriter, which folds them into physical lines of at most
 * 80 characters with space-led continuations that LdifReader joins back. The prefixes come from
 * LdifReader's constants.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Text;

namespace Daldalio.Adaxes.Utils.Ldif
{
	/// <summary>
	/// Implements a writer that will write ldif format
	/// to a stream, text writer, or file
	/// </summary>
	public sealed class LdifWriter : IDisposable
	{
		/// <summary>
		/// Wraps the text writer; Dispose sets it to null.
		/// </summary>
		private LineWriter lineWriter;

		/// <summary>
		/// Initializes a new instance of the LdifWriter class with the specified file path.
		/// 
		/// This constructor uses System.IO.StreamWriter to open the
		/// specified path.
		/// </summary>
		/// <param name="filePath">The file path to write to</param>
		/// <exception cref="ArgumentNullException"><code>sourceFilePath</code> is null.</exception>
		/// <exception cref="ArgumentException"><code>sourceFilePath</code> is empty. -or- <code>sourceFilePath</code> contains invalid chars</exception>
		/// <exception cref="IOException"><code>sourceFilePath</code> is open</exception>
		public LdifWriter(string filePath)
		{
			// append is false, so an existing file is overwritten. 80 is the longest physical line
			// that WriteFoldedLine produces.
			lineWriter = new LineWriter(new StreamWriter(filePath, false, Encoding.Default), 80);
		}

		/// <summary>
		/// Initializes a new instance of the LdifWriter class with the specified stream.
		/// 
		/// This constructor uses System.IO.Stream to open the
		/// specified path.
		/// </summary>
		/// <param name="stream">The stream to write to</param>
		/// <exception cref="ArgumentNullException"><code>stream</code> is null.</exception>
		/// <exception cref="ArgumentException"><code>stream</code> stream cannot be written to</exception>
		public LdifWriter(Stream stream)
		{
			// leaveOpen is true, so disposing the writer flushes and releases the StreamWriter but
			// leaves the caller's stream open.
			lineWriter = new LineWriter(new StreamWriter(stream, Encoding.Default, 512, true), 80);
		}

		/// <summary>
		/// Write a record to the ldif
		/// </summary>
		/// <param name="record">The ldif data to write</param>
		/// <exception cref="InvalidOperationException"><code>record</code> is neither a subtype of attribute nor add nor mod nor del nor modrdn</exception>
		public void WriteRecord(LdifRecord record)
		{
			if (record == null)
			{
				throw new ArgumentNullException(nameof(record));
			}

			// The capacity is an initial estimate for "dn:", the DN and a short marker; longer
			// base64 output simply grows the builder.
			var builder = new StringBuilder("dn:".Length + record.DN.Length + 2);
			builder.Append("dn:");
			SafeWriteValue(record.DN, builder);
			// The dn line is written with plain WriteLine, so it is never folded, however long it
			// is.
			lineWriter.WriteLine(builder.ToString());

			switch (record.Content.ContentType)
			{
				// Attribute content is written with neither a changetype line nor its controls.
				// The other types write their controls first, so the controls come before the
				// changetype line. A type not listed here writes nothing after the dn line.
				case LdifContentType.Attribute:
					WriteAttributeContent((LdifAttributeContent)record.Content);
					break;

				case LdifContentType.Add:
					WriteControls(record.Content);
					WriteAddContent((LdifAddContent)record.Content);
					break;

				case LdifContentType.Delete:
					WriteControls(record.Content);
					WriteDeleteContent();
					break;

				case LdifContentType.Modification:
					WriteControls(record.Content);
					WriteModifyContent((LdifModifyContent)record.Content);
					break;

				case LdifContentType.ModDN:
					WriteControls(record.Content);
					WriteModDNContent((LdifModDNContent)record.Content);
					break;
			}

			// This blank line ends the record, which is the separator LdifReader expects between
			// records.
			lineWriter.WriteLine();
		}

		private void WriteAddContent(LdifAddContent addContent)
		{
			lineWriter.Write(LdifReader.ChangeTypePrefix);
			lineWriter.Write(LdifReader.Space);
			lineWriter.Write(LdifReader.AddChangeType);
			lineWriter.WriteLine();

			WriteAttributes(addContent.Attributes);
		}

		private void WriteDeleteContent()
		{
			lineWriter.Write(LdifReader.ChangeTypePrefix);
			lineWriter.Write(LdifReader.Space);
			lineWriter.Write(LdifReader.DeleteChangeType);
			lineWriter.WriteLine();
		}

		private void WriteModifyContent(LdifModifyContent modifyContent)
		{
			lineWriter.Write(LdifReader.ChangeTypePrefix);
			lineWriter.Write(LdifReader.Space);
			lineWriter.Write(LdifReader.ModifyChangeType);
			lineWriter.WriteLine();

			// Each modification is written as a header such as "replace:description", then its
			// value lines, then "-".
			foreach (var modification in modifyContent.Modifications)
			{
				switch (modification.Operation)
				{
					case DirectoryAttributeOperation.Add:
						lineWriter.Write(LdifReader.AddModificationPrefix);
						break;

					case DirectoryAttributeOperation.Delete:
						lineWriter.Write(LdifReader.DeleteModificationPrefix);
						break;

					case DirectoryAttributeOperation.Replace:
						lineWriter.Write(LdifReader.ReplaceModificationPrefix);
						break;
				}

				// No space follows the colon in the header. The reader takes the name after the
				// colon and trims it, so both forms read back the same way.
				lineWriter.Write(modification.Name);
				lineWriter.WriteLine();

				// A modification without values skips WriteAttribute, whose "name: " line would
				// read back as one empty-string value. The header and "-" alone give the reader an
				// empty value list.
				if (modification.Count > 0)
				{
					WriteAttribute(modification);
				}

				// A hyphen closes each modification block.
				lineWriter.Write(LdifReader.Hyphen);
				lineWriter.WriteLine();
			}
		}

		private void WriteModDNContent(LdifModDNContent modDNContent)
		{
			lineWriter.Write(LdifReader.ChangeTypePrefix);
			lineWriter.Write(LdifReader.Space);
			lineWriter.Write(LdifReader.ModDNChangeType);
			lineWriter.WriteLine();

			// write new rdn
			var builder = new StringBuilder();
			// The new RDN goes through SafeWriteValue, so an unsafe RDN is written in base64.
			builder.Append(LdifReader.NewRdnPrefix);
			SafeWriteValue(modDNContent.Rdn, builder);
			lineWriter.WriteLine(builder.ToString());

			lineWriter.Write(LdifReader.DeleteOldRdnPrefix);
			lineWriter.Write(LdifReader.Space);
			// Written as "1" or "0", the only values ParseModDNContent accepts.
			if (modDNContent.DeleteOldRdn)
			{
				lineWriter.Write("1");
			}
			else
			{
				lineWriter.Write("0");
			}
			lineWriter.WriteLine();

			// write new parent
			if (modDNContent.NewParent != null)
			{
				// The newsuperior line is written only when there is a new parent.
				builder = new StringBuilder();
				builder.Append(LdifReader.NewSuperiorPrefix);
				SafeWriteValue(modDNContent.NewParent, builder);
				lineWriter.WriteLine(builder.ToString());
			}
		}

		private void WriteControls(LdifContent content)
		{
			// A critical control with oid "1.2.3" and a value becomes "control: 1.2.3 true:: "
			// followed by the base64 of the value bytes. Without a value, the line ends after
			// "true".
			foreach (DirectoryControl control in content.Controls)
			{
				var builder = new StringBuilder();
				builder.Append(LdifReader.ControlPrefix);
				builder.Append(LdifReader.Space);
				builder.Append(control.Type);
				builder.Append(LdifReader.Space);
				if (control.IsCritical)
				{
					builder.Append(LdifReader.TrueValue);
				}
				else
				{
					builder.Append(LdifReader.FalseValue);
				}

				var val = control.GetValue();
				if (val != null)
				{
					builder.Append(LdifReader.Colon);
					// The value is a byte array, so SafeWriteValue always writes it in base64.
					SafeWriteValue(val, builder);
				}

				lineWriter.WriteFoldedLine(builder.ToString());
			}
		}

		private void WriteAttributeContent(LdifAttributeContent attributeContent)
		{
			WriteAttributes(attributeContent.Attributes);
		}

		private void WriteAttributes(IList<DirectoryAttribute> attributes)
		{
			foreach (DirectoryAttribute attribute in attributes)
			{
				WriteAttribute(attribute);
			}
		}

		private void WriteAttribute(DirectoryAttribute directoryAttribute)
		{
			// An attribute without values becomes a single "name: " line, which LdifReader reads
			// back as one empty-string value.
			if (directoryAttribute.Count == 0)
			{
				lineWriter.Write(directoryAttribute.Name);
				lineWriter.Write(LdifReader.Colon);
				lineWriter.Write(LdifReader.Space);
				lineWriter.WriteLine();
			}
			else
			{
				// Each value gets its own line that repeats the attribute name.
				foreach (object val in directoryAttribute)
				{
					var builder = new StringBuilder();
					builder.Append(directoryAttribute.Name);
					builder.Append(LdifReader.Colon);
					SafeWriteValue(val, builder);

					lineWriter.WriteFoldedLine(builder.ToString());
				}
			}
		}

		/// <summary>
		/// Appends the part after the name's colon. A safe string becomes " text", any other string
		/// becomes ": " plus the base64 of its UTF-8 bytes, and anything else is cast to byte[] and
		/// base64-encoded. For example, "cn" and "John" give "cn: John".
		/// </summary>
		private static void SafeWriteValue(object value, StringBuilder target)
		{
			var str = value as string;
			if (str != null)
			{
				if (HasStringToBeBase64Encoded(str))
				{
					target.Append(LdifReader.Colon);
					target.Append(LdifReader.Space);
					target.Append(EncodeStringAsBase64(str));
				}
				else
				{
					target.Append(LdifReader.Space);
					target.Append(str);
				}
			}
			else
			{
				target.Append(LdifReader.Colon);
				target.Append(LdifReader.Space);
				target.Append(System.Convert.ToBase64String((byte[])value));
			}
		}

		private static string EncodeStringAsBase64(string str)
		{
			return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
		}

		private static bool HasStringToBeBase64Encoded(string str)
		{
			if (!IsSafeString(str))
			{
				return true;
			}

			// The reader trims values, so a trailing space would be lost; such strings are
			// encoded.
			if (!String.IsNullOrEmpty(str)
					&& str[str.Length - 1] == LdifReader.Space)
			{
				return true;
			}

			return false;
		}

		private static bool IsSafeString(string str)
		{
			// Empty strings count as safe, so they are written as a bare space after the colon.
			if (str == null) { return true; }
			if (str.Length == 0) { return true; }

			if (!IsSafeInitChar(str[0])) { return false; }

			if (str.Length > 1)
			{
				for (int chPos = 1; chPos < str.Length; ++chPos)
				{
					if (!IsSafeChar(str[chPos]))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Allows character codes 1–9, 11–12 and 14–127, so NUL, LF, CR and every non-ASCII
		/// character, for example 'é' (233), force base64.
		/// </summary>
		private static bool IsSafeChar(char c)
		{
			if ((c < 1) || (c > 9))
			{
				if ((c < 11) || (c > 12))
				{
					if ((c < 14) || (c > 127))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// The first character is also not allowed to be a space (32), ':' (58) or '&lt;' (60). The
		/// reader would trim a leading space and would read a leading ':' or '&lt;' as the base64
		/// or URL marker.
		/// </summary>
		private static bool IsSafeInitChar(char c)
		{
			if ((c < 1) || (c > 9))
			{
				if ((c < 11) || (c > 12))
				{
					if ((c < 14) || (c > 31))
					{
						if ((c < 33) || (c > 57))
						{
							if (c != 59)
							{
								if ((c < 61) || (c > 127))
								{
									return false;
								}
							}
						}
					}
				}
			}

			return true;
		}

		#region IDisposable implementation

		/// <summary>
		/// Performs defined by the application tasks associated with freeing, 
		/// releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}

			// Disposing LineWriter disposes the StreamWriter, which flushes buffered text.
			// Clearing the field makes repeated calls do nothing.
			if (lineWriter != null)
			{
				lineWriter.Dispose();
				lineWriter = null;
			}
		}

		#endregion // IDisposable implementation

		/// <summary>
		/// Writes ldif lines, folding long lines into continuation lines
		/// </summary>
		private sealed class LineWriter : IDisposable
		{
			private TextWriter textWriter;
			/// <summary>
			/// The longest physical line that WriteFoldedLine writes.
			/// </summary>
			private readonly int maxLineLength;

			public LineWriter(TextWriter textWriter, int maxLineLength)
			{
				this.textWriter = textWriter;
				this.maxLineLength = maxLineLength;
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			public void Write(string str)
			{
				textWriter.Write(str);
			}

			public void Write(char c)
			{
				textWriter.Write(c);
			}

			public void WriteLine()
			{
				textWriter.WriteLine();
			}

			public void WriteLine(string str)
			{
				textWriter.WriteLine(str);
			}

			/// <summary>
			/// Splits the line into chunks: the first holds up to maxLineLength characters, and
			/// each later chunk holds one fewer and is written after a space, so no physical line
			/// exceeds the limit. For example, a 200-character line with a limit of 80 becomes 80
			/// characters, then a space plus 79, then a space plus 41. An empty string writes
			/// nothing, not even a line break.
			/// </summary>
			public void WriteFoldedLine(string line)
			{
				int remaining = line.Length;
				int position = 0;
				int chunkLength = maxLineLength;

				while (remaining > 0)
				{
					int length = Math.Min(chunkLength, remaining);
					string chunk = line.Substring(position, length);
					if (position != 0)
					{
						textWriter.Write(" " + chunk);
					}
					else
					{
						textWriter.Write(chunk);
						// continuation lines start with a space
						--chunkLength;
					}

					position += length;
					remaining -= length;
					textWriter.WriteLine();
				}
			}

			private void Dispose(bool disposing)
			{
				if (!disposing)
				{
					return;
				}

				// Whether the underlying stream stays open depends on the leaveOpen choice made in
				// LdifWriter's constructors. Clearing the field makes repeated calls do nothing.
				if (textWriter != null)
				{
					textWriter.Dispose();
					textWriter = null;
				}
			}
		}
	}
}
