/*
 * Parses one 128-byte directory entry of a compound file: a UTF-16 name, a type byte, and the IDs
 * of its left sibling, right sibling and first child. McdfReader creates the entries and passes
 * the entry a sibling was reached from as parentNode. As its traversal walks the sibling tree,
 * McdfReader flips the two visited flags, so the flags record the progress of one walk over that
 * entry object.
 */
using System.IO;

namespace Daldalio.Adaxes.Utils.Mime.Mcdf
{
	public class McdfEntry
	{
		public const int SIZE = 0x80;

		/// <summary>
		/// Offsets are relative to the start of the entry; the name occupies the first 0x40 bytes
		/// as 32 UTF-16 units.
		/// </summary>
		private const int nameLenOffset = 0x40;
		private const int typeOffset = 0x42;
		private const int leftSiblingIDOffset = 0x44;
		private const int rightSiblingIDOffset = 0x48;
		private const int childIDOffset = 0x4C;

		private string name;
		private McdfEntryType type;

		private readonly uint leftSiblingId;
		private readonly uint rightSiblingID;
		private readonly uint childId;

		private readonly McdfEntry parentNode;

		private bool isLeftNodeVisited;
		private bool isRightNodeVisited;

		internal McdfEntry(byte[] fileBytes, uint offset)
		{
			McdfHelper.CheckAvailableArrayLength(fileBytes, offset, SIZE);

			ReadEntryName(fileBytes, offset);
			ReadEntryType(fileBytes, offset);
			leftSiblingId = McdfHelper.ParseUInt32(fileBytes, offset + leftSiblingIDOffset);
			rightSiblingID = McdfHelper.ParseUInt32(fileBytes, offset + rightSiblingIDOffset);
			childId = McdfHelper.ParseUInt32(fileBytes, offset + childIDOffset);

			isLeftNodeVisited = false;
			isRightNodeVisited = false;
		}

		internal McdfEntry(byte[] fileBytes, uint offset, McdfEntry parentNode)
			: this(fileBytes, offset)
		{
			this.parentNode = parentNode;
		}

		public string Name { get { return name; } }
		public McdfEntryType Type { get { return type; } }

		public McdfEntry ParentNode { get { return parentNode; } }

		internal bool IsLeftNodeVisited { get { return isLeftNodeVisited; } set { isLeftNodeVisited = value; } }
		internal bool IsRightNodeVisited { get { return isRightNodeVisited; } set { isRightNodeVisited = value; } }
		internal uint ChildId { get { return childId; } }
		internal uint LeftSiblingId { get { return leftSiblingId; } }
		internal uint RightSiblingId { get { return rightSiblingID; } }

		private void ReadEntryName(byte[] fileBytes, uint offset)
		{
			var nameBytes = new char[32];
			for (uint i = 0; i < nameBytes.Length; ++i)
			{
				nameBytes[i] = (char)McdfHelper.ParseUInt16(fileBytes, offset + i * 2);
			}

			var nameLength = McdfHelper.ParseUInt16(fileBytes, offset + nameLenOffset);
			// The stored length is in bytes, so 0x40 (32 units of 2 bytes each) is the largest
			// value accepted.
			if (nameLength > nameLenOffset)
			{
				throw new InvalidDataException();
			}

			// Converts bytes to characters and drops the final counted unit: a stored length of 10
			// gives 10 / 2 - 1 = 4 characters.
			nameLength = (ushort)(nameLength / 2 - 1);

			name = new string(nameBytes, 0, nameLength);
		}

		private void ReadEntryType(byte[] fileBytes, uint offset)
		{
			type = (McdfEntryType)fileBytes[offset + typeOffset];
		}
	}
}
