/*
 * Parses LDIF text into LdifRecord objects, returning one record per ReadRecord call until the
 * input runs out. The nested LineReader turns physical lines into logical ones: it drops '#'
 * comment lines, joins continuation lines that start with a space, keeps one line of lookahead and
 * counts lines for error messages. ParseRecord reads an optional "version: 1" line and the "dn:"
 * line. ParseLdifContent then either collects plain attribute lines or switches on "changetype:"
 * to the add, delete, modify or moddn parser. Blank lines end records and "-" lines end modify
 * blocks; the currEntryDone field tells callers that ParseLdifContent stopped on a blank line.
 * Malformed input raises LdifException with a line number, and values given by URL raise
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.IO;
using System.Text;

using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils.Ldif
{
	/// <summary>
	/// Implements a reader that will read LDIF format
	/// from a stream, text reader or file
	/// </summary>
	public class LdifReader : IDisposable
	{
		/// <summary>
		/// Source of logical lines for every parser method; Dispose sets it to null.
		/// </summary>
		private LineReader lineReader;
		/// <summary>
		/// Value of the most recent "version:" line, which ParseRecord requires to be 1; a record
		/// without a version line leaves it unchanged.
		/// </summary>
		private int version;

		/// <summary>
		/// Set to true when ParseLdifContent stops on a blank line, meaning the current record has
		/// ended. ParseAddContent and ParseModifyContent reset it, and ParseModifyContent also uses
		/// it to stop reading blocks.
		/// </summary>
		private bool currEntryDone = false;

		#region Constants

		/// <summary>
		/// LdifWriter builds its output from these same prefixes and characters. Every prefix match
		/// is ordinal and case-sensitive, so "DN:" or "ChangeType:" is not recognised.
		/// </summary>
		internal const string VersionPrefix = "version:";
		internal const string DNPrefix = "dn:";

		internal const string ChangeTypePrefix = "changetype:";
		internal const string ModifyChangeType = "modify";
		internal const string AddChangeType = "add";
		internal const string DeleteChangeType = "delete";
		internal const string ModDNChangeType = "moddn";
		internal const string ModRdnChangeType = "modrdn";

		internal const string ControlPrefix = "control:";
		internal const string TrueValue = "true";
		internal const string FalseValue = "false";

		internal const string AddModificationPrefix = "add:";
		internal const string DeleteModificationPrefix = "delete:";
		internal const string ReplaceModificationPrefix = "replace:";

		internal const string NewRdnPrefix = "newrdn:";
		internal const string DeleteOldRdnPrefix = "deleteoldrdn:";
		internal const string NewSuperiorPrefix = "newsuperior:";
		internal const string NewParentPrefix = "newparent:";

		/// <summary>
		/// A physical line whose first character is Comment is skipped, and one whose first
		/// character is Space continues the previous line.
		/// </summary>
		internal const char Comment = '#';
		internal const char Colon = ':';
		internal const char Hyphen = '-';
		/// <summary>
		/// A '&lt;' right after "name:" marks a value given by URL, which the parser rejects.
		/// </summary>
		internal const char LeftBrocket = '<';
		internal const char Space = ' ';

		#endregion // Constants

		/// <summary>
		/// Initializes a new instance of the LdifReader class with the specified file path.
		/// 
		/// This constructor uses System.IO.StreamReader to open the
		/// specified path.
		/// </summary>
		/// <param name="sourceFilePath">The file path to read from</param>
		/// <exception cref="ArgumentNullException"><code>sourceFilePath</code> is null.</exception>
		/// <exception cref="ArgumentException"><code>sourceFilePath</code> is empty. -or- <code>sourceFilePath</code> contains invalid chars</exception>
		/// <exception cref="FileNotFoundException"><code>sourceFilePath</code> file is not found</exception>
		/// <exception cref="IOException"><code>sourceFilePath</code> is open</exception>
		public LdifReader(string sourceFilePath)
		{
			// The reader opens the file itself, so disposing this LdifReader also closes the file.
			lineReader = new LineReader(new StreamReader(sourceFilePath, Encoding.Default));
		}

		/// <summary>
		/// Initializes a new instance of the LdifReader class with the specified stream.
		/// 
		/// This constructor uses System.IO.Stream to open the
		/// specified path.
		/// </summary>
		/// <param name="stream">The stream to read from</param>
		/// <exception cref="ArgumentNullException"><code>stream</code> is null.</exception>
		/// <exception cref="ArgumentException"><code>stream</code> stream cannot be read from</exception>
		public LdifReader(Stream stream)
		{
			// leaveOpen is true, so disposing the reader releases the StreamReader but leaves the
			// caller's stream open. Byte order mark detection is off, so bytes are always decoded
			// with Encoding.Default, and 512 is the buffer size.
			lineReader = new LineReader(new StreamReader(stream, Encoding.Default, false, 512, true));
		}

		/// <summary>
		/// Read the next ldif record from the stream.
		/// </summary>
		/// <returns>An <code>LdifRecord</code> object</returns>
		/// <exception cref="LdifException">The ldif record is malformed.</exception>
		public LdifRecord ReadRecord()
		{
			// Done becomes true as soon as LineReader reaches the end of input, usually while the
			// previous record's last line is being read; this is how a fully read source yields
			// null here.
			if (lineReader.Done)
			{
				return null;
			}

			return ParseRecord();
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

		/// <summary>
		/// Dispose the <see cref="LdifReader"/>
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Only managed objects are held, so nothing is released on the non-disposing path.
			if (!disposing)
			{
				return;
			}

			if (lineReader != null)
			{
				lineReader.Dispose();
				// Clearing the field makes a repeated Dispose call do nothing.
				lineReader = null;
			}
		}

		#endregion // IDisposable implementation

		private LdifRecord ParseRecord()
		{
			string line;

			// Blank separator lines before a record are skipped; a null from ReadLine means the
			// input has ended.
			do
			{
				line = lineReader.ReadLine();
			}
			while (line != null && String.IsNullOrEmpty(line));

			if (line == null)
			{
				return null;
			}

			//
			// parse version spec
			//

			if (line.StartsWith(VersionPrefix, StringComparison.Ordinal))
			{
				// The number is parsed with the invariant culture. A value that is not an integer,
				// or any integer other than 1, throws an LdifException that carries no message.
				if (!Int32.TryParse(line.Substring(VersionPrefix.Length).Trim(),
					NumberStyles.Integer, CultureInfo.InvariantCulture, out version))
				{
					throw new LdifException();
				}

				if (version != 1)
				{
					throw new LdifException();
				}

				// One blank line may follow the version line before the dn line.
				line = lineReader.ReadLine();
				if (line != null && line.Length == 0)
				{
					// skip after version empty line
					line = lineReader.ReadLine();
				}

				if (line == null)
				{
					return null;
				}
			}

			// Every record must begin with "dn:"; the exception reports where the current logical
			// line starts.
			if (!line.StartsWith(DNPrefix, StringComparison.Ordinal))
			{
				throw lineReader.CreateLdifException(Strings.LdifDNExpected);
			}

			// "dn: cn=a" gives "cn=a" directly, while "dn:: <base64>" trims to text that starts
			// with ':', which is decoded from base64 as UTF-8.
			string DN = line.Substring(DNPrefix.Length).Trim();

			// base64 decoded dn
			if (DN.StartsWith(Colon.ToString(), StringComparison.Ordinal) && DN.Length > 1)
			{
				byte[] buf = Convert.FromBase64String(DN.Substring(1).Trim());
				DN = Encoding.UTF8.GetString(buf);
			}

			// Parsing of the body starts with the line right after the dn line.
			LdifContent content = ParseLdifContent();

			return new LdifRecord(DN, content);
		}

		/// <summary>
		/// Reads either the body that follows a dn line or one value block inside a modify record.
		/// It returns null if the first line is empty, "-" or the end of input. Otherwise it
		/// returns the result of a changetype parser, or an LdifAttributeContent built from the
		/// lines up to the next blank line, "-" or the end of input.
		/// </summary>
		private LdifContent ParseLdifContent()
		{
			string line = lineReader.ReadLine();

			if (String.IsNullOrEmpty(line) || line.Equals(Hyphen.ToString(), StringComparison.Ordinal))
			{
				// Only a real blank line marks the end of the record; "-" and the end of input
				// leave the flag unchanged.
				if (line != null && line.Length == 0)
				{
					currEntryDone = true;
				}

				return null;
			}

			// changetype is recognised only on the first body line. Its value is compared
			// ordinally, so "Modify" is rejected, and moddn and modrdn share one parser.
			if (line.StartsWith(ChangeTypePrefix, StringComparison.Ordinal))
			{
				string changeType = line.Substring(ChangeTypePrefix.Length).Trim();

				LdifContent content;
				if (changeType.Equals(ModifyChangeType, StringComparison.Ordinal))
				{
					content = ParseModifyContent();
				}
				else if (changeType.Equals(AddChangeType, StringComparison.Ordinal))
				{
					content = ParseAddContent();
				}
				else if (changeType.Equals(DeleteChangeType, StringComparison.Ordinal))
				{
					content = ParseDeleteContent();
				}
				else if (changeType.Equals(ModDNChangeType, StringComparison.Ordinal)
					|| changeType.Equals(ModRdnChangeType, StringComparison.Ordinal))
				{
					content = ParseModDNContent();
				}
                else
                {
                    string message = string.Format(CultureInfo.CurrentCulture, Strings.LdifChangeTypeNotSupportedTemplate, changeType);
                    throw lineReader.CreateLdifException(message);
                }

				return content;
			}
			else
			{
				// Names are compared case-insensitively, so "cn: a" followed by "CN: b" becomes
				// one attribute with two values, keeping the first spelling, "cn".
				Dictionary<string, DirectoryAttribute> attributes = new Dictionary<string, DirectoryAttribute>(StringComparer.OrdinalIgnoreCase);
				LdifAttributeContent attributeContent = new LdifAttributeContent();

				while (!String.IsNullOrEmpty(line) && !line.Equals(Hyphen.ToString(), StringComparison.Ordinal))
				{
					// Control lines may be mixed with attribute lines; they go to Controls rather
					// than to the attribute map.
					if (line.StartsWith(ControlPrefix, StringComparison.Ordinal))
					{
						// parse control
						attributeContent.Controls.Add(ParseControl(line));
					}
					else
					{
						// parse attribute
						int lineLength = line.Length;
						if (lineLength == 0)
						{
							break;
						}

						// The name is everything before the first colon. For "cn: John" the name
						// is "cn", index moves from 2 to 3, line[3] is a space, and the trimmed
						// value is "John".
						int index = line.IndexOf(Colon);
						if (index == -1)
						{
							throw lineReader.CreateLdifException(Strings.LdifColonNotFound);
						}

						string name = line.Substring(0, index);
						// A line such as "name:" with nothing after the colon gives an
						// empty-string value.
						object val = String.Empty;
						++index;
						if (lineLength > index)
						{
							// A second colon, as in "photo:: AAEC", means the rest is base64, and
							// the decoded value is kept as bytes rather than as a string.
							if (line[index] == Colon)
							{
								// base64 encoded
								++index;
								val = Convert.FromBase64String(line.Substring(index).Trim());
							}
							else if (line[index] == LeftBrocket)
							{
								// values referenced by url are not supported
								throw new NotSupportedException();
							}
							else
							{
								val = line.Substring(index).Trim();
							}
						}

						DirectoryAttribute attribute;
						if (!attributes.TryGetValue(name, out attribute))
						{
							// A new attribute starts with no values, and each line adds one value.
							attribute = new DirectoryAttribute(name, new object[] { });
							attributes.Add(name, attribute);
						}

						// Strings and byte arrays go through separate Add overloads so that each
						// value keeps its type.
						var strVal = val as string;
						if (strVal != null)
						{
							attribute.Add(strVal);
						}
						else
						{
							attribute.Add((byte[])val);
						}
					}

					// A blank line, "-" or the end of input ends the block. The "-" line is
					// consumed here, so ParseModifyContent reads the next block header with its
					// own ReadLine.
					line = lineReader.ReadLine();
					if (String.IsNullOrEmpty(line) || line.Equals(Hyphen.ToString(), StringComparison.Ordinal))
					{
						break;
					}
				}

				// As at the top of the method, only a blank line marks the end of the record.
				if (line != null && line.Length == 0)
				{
					currEntryDone = true;
				}

				foreach (var attr in attributes)
				{
					attributeContent.Attributes.Add(attr.Value);
				}

				return attributeContent;
			}
		}

		private LdifAddContent ParseAddContent()
		{
			// Add records use the same attribute-line grammar, so ParseLdifContent reads the body
			// and the result is rewrapped as LdifAddContent. The blank line that ended the body
			// has already been consumed, and clearing the flag keeps a later ParseModifyContent
			// from treating its first block as the last one of its record.
			var attrContent = (LdifAttributeContent)ParseLdifContent();

			// in add changetype entry done
			if (currEntryDone)
			{
				//  try next entry recover from empty options
				currEntryDone = false;
			}

			return new LdifAddContent(attrContent.Attributes, attrContent.Controls);
		}

		/// <summary>
		/// A delete record may contain only control lines up to a blank line or the end of input;
		/// any other line throws with that line quoted.
		/// </summary>
		private LdifDeleteContent ParseDeleteContent()
		{
			List<DirectoryControl> controls = null;

			LdifDeleteContent deleteContent = new LdifDeleteContent();

			string line = lineReader.ReadLine();

			while (!String.IsNullOrEmpty(line))
			{
				if (line.StartsWith(ControlPrefix, StringComparison.Ordinal))
				{
					if (controls == null)
					{
						controls = new List<DirectoryControl>();
					}

					controls.Add(ParseControl(line));
				}
				else
				{
					string message = string.Format(CultureInfo.CurrentCulture, Strings.LdifUnexpectedChunkTemplate, line);
					throw lineReader.CreateLdifException(message);
				}

				line = lineReader.ReadLine();
			}

			if (controls != null)
			{
				foreach (var control in controls)
				{
					deleteContent.Controls.Add(control);
				}
			}

			return deleteContent;
		}

		/// <summary>
		/// Reads modify blocks, each a header ("add:", "delete:" or "replace:") followed by value
		/// lines up to "-" or a blank line. For example, "replace: description", "description: x",
		/// "-" gives one Replace modification named "description" with the value "x".
		/// </summary>
		private LdifModifyContent ParseModifyContent()
		{
			List<DirectoryControl> controls = null;

			string line = lineReader.ReadLine();
			LdifModifyContent modifyContent = new LdifModifyContent();

			do
			{
				DirectoryAttributeOperation op;
				// The prefix checks are ordinal, so any other header, including "Add:", throws.
				if (line.StartsWith(AddModificationPrefix, StringComparison.Ordinal))
				{
					op = DirectoryAttributeOperation.Add;
				}
				else if (line.StartsWith(DeleteModificationPrefix, StringComparison.Ordinal))
				{
					op = DirectoryAttributeOperation.Delete;
				}
				else if (line.StartsWith(ReplaceModificationPrefix, StringComparison.Ordinal))
				{
					op = DirectoryAttributeOperation.Replace;
				}
				else
				{
					throw lineReader.CreateLdifException(Strings.LdifModifyTypeUnknown);
				}

				// ParseLdifContent reads the value lines of the block. It returns null when the
				// header is followed directly by "-", a blank line or the end of input.
				LdifAttributeContent attributeContent = (LdifAttributeContent)ParseLdifContent();
				if (attributeContent != null)
				{
					// Each attribute in the block becomes its own modification with the header's
					// operation. The names come from the value lines, not from the header.
					foreach (var attr in attributeContent.Attributes)
					{
						var modification = new DirectoryAttributeModification();
						modification.Name = attr.Name;
						modification.Operation = op;
						foreach (var val in attr)
						{
							var strVal = val as string;
							if (strVal != null)
							{
								modification.Add(strVal);
							}
							else
							{
								modification.Add((byte[])val);
							}
						}

						modifyContent.Modifications.Add(modification);
					}

					if (attributeContent.Controls.Count > 0)
					{
						// initialize controls list if it was not
						if (controls == null)
						{
							controls = new List<DirectoryControl>();
						}

						foreach (DirectoryControl control in attributeContent.Controls)
						{
							controls.Add(control);
						}
					}
				}
				else
				{
					// With no value lines, the attribute name is taken from the header: "delete:
					// description" gives "description", and the modification has an empty value
					// list.
					int index = line.IndexOf(Colon);
					if (index == -1)
					{
						throw lineReader.CreateLdifException(Strings.LdifColonNotFound);
					}

					string name = line.Substring(index + 1).Trim();

					DirectoryAttributeModification modification;
					// this is attribute with value specified in-place on modification entry
					if (op == DirectoryAttributeOperation.Add)
					{
						// add attribute operation should be preceded with line with values
						// illegal content
						string message = string.Format(CultureInfo.CurrentCulture, Strings.LdifAddOperationNeedValueTemplate, name);
						// An add operation needs at least one value, so an add block with no
						// values throws.
						throw lineReader.CreateLdifException(message);
					}

					modification = new DirectoryAttributeModification();
					modification.Name = name;
					modification.Operation = op;

					modifyContent.Modifications.Add(modification);
				}

				// If a blank line ended the block, the record is complete. Otherwise the next
				// ReadLine takes the line after "-" as the next header, and a blank line or the
				// end of input there also ends the loop.
				if (currEntryDone)
				{
					//in modify changetype entry done
					currEntryDone = false;
					break;
				}

				// return to next block
				line = lineReader.ReadLine();
			}
			while (!String.IsNullOrEmpty(line));

			if (controls != null)
			{
				foreach (var ctrl in controls)
				{
					modifyContent.Controls.Add(ctrl);
				}
			}

			return modifyContent;
		}

		/// <summary>
		/// Accepts newrdn, deleteoldrdn, newsuperior, newparent and control lines in any order
		/// until a blank line or the end of input. Other lines are ignored, and a later line of the
		/// same kind overwrites an earlier one.
		/// </summary>
		private LdifModDNContent ParseModDNContent()
		{
			List<DirectoryControl> controls = null;

			string line = lineReader.ReadLine();
			LdifModDNContent content = new LdifModDNContent();

			do
			{
				// The length test requires at least two characters after the prefix: "newrdn: x"
				// (length 9 > 8) passes, while "newrdn:x" (length 8) is skipped.
				if (line.StartsWith(NewRdnPrefix, StringComparison.Ordinal)
					&& line.Length > (NewRdnPrefix.Length + 1))
				{
					content.Rdn = line.Substring(NewRdnPrefix.Length).Trim();
				}
				else if (line.StartsWith(DeleteOldRdnPrefix, StringComparison.Ordinal)
					&& line.Length > (DeleteOldRdnPrefix.Length + 1))
				{
					string str = line.Substring(DeleteOldRdnPrefix.Length).Trim();
					// Only "0" and "1" are accepted; any other text throws.
					if (str.Equals("0", StringComparison.Ordinal))
					{
						content.DeleteOldRdn = false;
					}
					else if (str.Equals("1", StringComparison.Ordinal))
					{
						content.DeleteOldRdn = true;
					}
                    else
                    {
                        string message = string.Format(CultureInfo.CurrentCulture, Strings.LdifUnexpectedChunkTemplate, str);
                        throw lineReader.CreateLdifException(message);
                    }
				}
				else if (line.StartsWith(NewSuperiorPrefix, StringComparison.Ordinal)
					&& line.Length > (NewSuperiorPrefix.Length + 1))
				{
					// newsuperior and newparent both set NewParent.
					content.NewParent = line.Substring(NewSuperiorPrefix.Length).Trim();
				}
				else if (line.StartsWith(NewParentPrefix, StringComparison.Ordinal)
					&& line.Length > (NewParentPrefix.Length + 1))
				{
					content.NewParent = line.Substring(NewParentPrefix.Length).Trim();
				}
				else if (line.StartsWith(ControlPrefix, StringComparison.Ordinal))
				{
					if (controls == null)
					{
						controls = new List<DirectoryControl>();
					}

					controls.Add(ParseControl(line));
				}

				line = lineReader.ReadLine();
			}
			while (!String.IsNullOrEmpty(line));

			if (controls != null)
			{
				foreach (var control in controls)
				{
					content.Controls.Add(control);
				}
			}

			return content;
		}

		/// <summary>
		/// Turns "control: &lt;oid&gt; [true|false][:text | :: base64]" into a server-side
		/// DirectoryControl; criticality is true unless the token is "false".
		/// </summary>
		private DirectoryControl ParseControl(string line)
		{
			bool isCritical = true;
			byte[] val = null;

			int lineLength = line.Length;
			// Callers pass only lines that begin with "control:", so the colon is at position 7
			// and index 9 skips "control: ". A line with nothing after that point throws.
			int index = line.IndexOf(Colon) + 2;
			if (index >= lineLength)
			{
				throw lineReader.CreateLdifException(Strings.LdifOidRequired);
			}

			line = line.Substring(index).Trim();

			string oid;
			// For example, "control: 1.2.3 false:: AAE=" leaves "1.2.3 false:: AAE=", which gives
			// oid "1.2.3", the criticality token "false" and the base64 text "AAE=".
			index = line.IndexOf(Space);
			if (index < 0)
			{
				oid = line;
			}
			else
			{
				oid = line.Substring(0, index);
				line = line.Substring(index + 1);
				index = line.IndexOf(Colon);

				string str;
				// If no colon follows the token, the whole remainder must be "true" or "false",
				// and the control gets no value.
				if (index > 0)
				{
					str = line.Substring(0, index);
				}
				else
				{
					str = line;
				}

				if (!str.Equals(TrueValue, StringComparison.Ordinal))
				{
					if (str.Equals(FalseValue, StringComparison.Ordinal))
					{
						isCritical = false;
					}
                    else
                    {
                        string message = string.Format(CultureInfo.CurrentCulture, Strings.LdifUnexpectedChunkTemplate, str);
                        throw lineReader.CreateLdifException(message);
                    }
                }

				// The value follows the colon after the criticality token: "::" means base64, '<'
				// means a URL (rejected), and anything else is the trimmed text stored as UTF-8
				// bytes.
				if (index > 0)
				{
					++index;
					if (line.Length > index)
					{
						if (line[index] == Colon)
						{
							// handle base64 encoded value
							++index;
							line = line.Substring(index).Trim();
							val = Convert.FromBase64String(line);
						}
						else if (line[index] == LeftBrocket)
						{
							// handle external to ldif entry value
							// currently not supported
							throw new NotSupportedException();
						}
						else
						{
							try
							{
								val = Encoding.UTF8.GetBytes(line.Substring(index).Trim());
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}

			// The fourth argument marks the control as server-side.
			var control = new DirectoryControl(oid, val, isCritical, true);
			return control;
		}

		/// <summary>
		/// Reads logical ldif lines, joining continuation lines and skipping comments
		/// </summary>
		private sealed class LineReader : IDisposable
		{
			/// <summary>
			/// Owned by this LineReader and disposed with it.
			/// </summary>
			private TextReader textReader;
			/// <summary>
			/// One physical line that was read ahead and pushed back because it starts the next
			/// logical line.
			/// </summary>
			private string next;
			/// <summary>
			/// Number of physical lines, comments included, consumed up to the end of the last
			/// logical line returned.
			/// </summary>
			private int currentLineNum;
			/// <summary>
			/// Number of continuation lines in the last logical line; CreateLdifException subtracts
			/// it to point at that line's first physical line.
			/// </summary>
			private int currentContinuationLength;
			/// <summary>
			/// True once the underlying reader has returned null.
			/// </summary>
			private bool done;

			public LineReader(TextReader textReader)
			{
				this.textReader = textReader;
			}

			public bool Done
			{
				get
				{
					return done;
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Returns one logical line: a physical line plus every following line that starts with
			/// a space, each appended without that space. For example, "description: ab" followed
			/// by " cd" returns "description: abcd". A blank line comes back as an empty string,
			/// comment lines are skipped anywhere, and null means the end of input.
			/// </summary>
			public string ReadLine()
			{
				string line;
				StringBuilder builder = null;
				int linesRead = 0;
				int continuationCount = 0;

				while (true)
				{
					// A pushed-back line is used before anything new is read.
					if (next != null)
					{
						line = next;
						next = null;
					}
					else
					{
						line = textReader.ReadLine();
					}

					if (line == null)
					{
						break;
					}

					++linesRead;

					// An empty physical line starts a logical line of its own; if something has
					// already been read in this call, it is pushed back for the next call.
					if (line.Length == 0)
					{
						if (builder == null)
						{
							builder = new StringBuilder(line);
							continue;
						}

						next = line;
						break;
					}

					if (line[0] == Comment)
					{
						// skip comment line
						continue;
					}

					// A line without a leading space starts a new logical line. If one is already
					// being built, this line is kept in next and the loop stops.
					if (line[0] != Space)
					{
						if (builder == null)
						{
							builder = new StringBuilder(line);
							continue;
						}

						next = line;
						break;
					}

					// continuation line
					if (builder == null)
					{
						// A continuation with nothing before it in this call is an error. The
						// count is brought up to date first so the exception includes the lines
						// read in this call.
						currentLineNum += linesRead;
						throw CreateLdifException(Strings.LdifContinuationOutOfNowhere);
					}

					builder.Append(line.Substring(1));
					++continuationCount;
				}

				// Done can become true in the same call that returns the last line.
				done = line == null;
				currentLineNum += linesRead;
				// The pushed-back line belongs to the next logical line, so it is subtracted now
				// and counted again when the next call takes it; each physical line is counted
				// once.
				if (next != null)
				{
					--currentLineNum;
				}

				currentContinuationLength = continuationCount;

				if (builder == null)
				{
					return null;
				}

				return builder.ToString();
			}

			public LdifException CreateLdifException(string message)
			{
				string text = string.Format(CultureInfo.CurrentCulture, Strings.LdifExceptionMessageTemplate,
					currentLineNum - currentContinuationLength, message);
				return new LdifException(FormattedMessageUtils.EnsureAccuracy(text));
			}

			private void Dispose(bool disposing)
			{
				if (!disposing)
				{
					return;
				}

				// Whether the underlying stream stays open depends on the leaveOpen choice made in
				// LdifReader's constructors. Clearing the field makes repeated calls do nothing.
				if (textReader != null)
				{
					textReader.Dispose();
					textReader = null;
				}
			}
		}
	}
}
