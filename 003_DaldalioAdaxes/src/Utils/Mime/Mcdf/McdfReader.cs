/*
 * Navigates the directory of a compound file held entirely in memory. Each entry is found by
 * walking the directory sector chain through the FAT. FAT sectors are located through the header's
 * DIFAT array and, past 109 of them, through the DIFAT chain. GetChildNode steps down to a
 * storage's first child, and GetNextEntry walks the sibling tree. Every entry read on this reader
 * counts against one lifetime limit held in entriesRead.
 */
using System;
using System.IO;

namespace Daldalio.Adaxes.Utils.Mime.Mcdf
{
	public class McdfReader
	{
		public McdfReader(byte[] fileBytes)
		{
			buffer = fileBytes;
			header = new McdfHeader(fileBytes);
		}

		public McdfEntry GetRootStorage()
		{
			var entry = GetEntry(0);
			if (entry.Type != McdfEntryType.RootStorage && !string.Equals(entry.Name, "Root Entry", StringComparison.OrdinalIgnoreCase))
			{
				// cfb file must have a root storage entry with a name "Root Entry"
				throw new InvalidDataException();
			}

			return entry;
		}

		public McdfEntry GetChildNode(McdfEntry entry)
		{
			if (entry == null)
			{
				return null;
			}

			return GetEntry(entry.ChildId);
		}

		public McdfEntry GetNextEntry(McdfEntry entry)
		{
			if (entry == null)
			{
				return null;
			}

			// Climbs through ParentNode until some ancestor still has an unvisited sibling link,
			// and returns null once the top is passed.
			var result = TreeGetNextEntry(entry);
			while (result == null)
			{
				entry = entry.ParentNode;
				if (entry == null)
				{
					break;
				}
				result = TreeGetNextEntry(entry);
			}

			return result;
		}

		private McdfEntry TreeGetNextEntry(McdfEntry entry)
		{
			McdfEntry result = null;

			// The left link is tried before the right, and each is marked visited even when
			// absent, so each link is followed at most once per entry object.
			if (!entry.IsLeftNodeVisited)
			{
				result = GetEntry(entry.LeftSiblingId, entry);
				entry.IsLeftNodeVisited = true;
			}

			if (result == null && !entry.IsRightNodeVisited)
			{
				result = GetEntry(entry.RightSiblingId, entry);
				entry.IsRightNodeVisited = true;
			}

			return result;
		}

		private McdfEntry GetEntry(uint entryId, McdfEntry parentEntry = null)
		{
			// 0xFFFFFFFF marks an absent sibling or child link.
			if (entryId == 0xFFFFFFFF)
			{
				return null;
			}

			if (buffer.Length / McdfEntry.SIZE <= entryId)
			{
				throw new InvalidDataException();
			}

			// a traversal reads each entry once, so it cannot read more entries than the file can hold
			if (++entriesRead > buffer.Length / McdfEntry.SIZE)
			{
				throw new InvalidDataException();
			}

			LocateFinalSector(header.FirstDirectorySectorId, entryId * McdfEntry.SIZE, out uint finalSectorOffset, out uint finalOffset);
			return new McdfEntry(buffer, SectorOffsetToGlobalOffset(finalSectorOffset, finalOffset), parentEntry);
		}

		private void LocateFinalSector(uint startSector, uint startOffset, out uint finalSector, out uint finalOffset)
		{
			var sector = startSector;
			var entryOffset = startOffset;
			// Each full sector skipped moves one step along the chain: with 512-byte sectors,
			// entry 9 at byte 1152 lands in the third chain sector at offset 128.
			while (entryOffset >= header.SectorSize)
			{
				entryOffset -= header.SectorSize;
				sector = GetNextSector(sector);
			}

			finalSector = sector;
			finalOffset = entryOffset;
		}

		private uint GetNextSector(uint sector)
		{
			var fatSectorEntriesCount = header.SectorSize / sizeof(uint);
			// With 512-byte sectors a FAT sector holds 128 entries, so sector 300 is found in FAT
			// sector 2 at entry 44, which is byte 176.
			var fatSectorNumber = sector / fatSectorEntriesCount;
			var fatSectorOffset = GetFATSectorLocation(fatSectorNumber);

			return McdfHelper.ParseUInt32(buffer, SectorOffsetToGlobalOffset(fatSectorOffset, sector % fatSectorEntriesCount * sizeof(uint)));
		}

		private uint GetFATSectorLocation(uint sectorNumber)
		{
			if (sectorNumber < 109)
			{
				return header.DiFat[sectorNumber];
			}

			// searching for the sector in DiFat linked list

			sectorNumber -= 109;
			// number of FAT sector indexes per DiFat sector
			var diFatSectorElementCount = header.SectorSize / sizeof(uint) - 1;

			var diFatSector = header.FirstDiFatSectorLocation;

			// The last slot of each DIFAT sector links to the next DIFAT sector: with 512-byte
			// sectors, FAT sector 250 becomes 141 and then entry 14 of the second DIFAT sector.
			while (sectorNumber >= diFatSectorElementCount)
			{
				sectorNumber -= diFatSectorElementCount;
				var nextDiFatSectorId = SectorOffsetToGlobalOffset(diFatSector, header.SectorSize - sizeof(uint));
				diFatSector = McdfHelper.ParseUInt32(buffer, nextDiFatSectorId);
			}

			return McdfHelper.ParseUInt32(buffer, SectorOffsetToGlobalOffset(diFatSector, sectorNumber * sizeof(uint)));
		}

		private uint SectorOffsetToGlobalOffset(uint sector, uint offset)
		{
			// Sector 0 starts after one sector-sized block at the start of the file, which holds
			// the header: sector 2 at offset 16, with 512-byte sectors, is byte 1552.
			uint result = header.SectorSize * sector + header.SectorSize + offset;

			// Values from 0xFFFFFFFA up are the special markers listed in McdfSector, not real
			// sectors.
			if ((sector >= 0xFFFFFFFA) || (offset >= header.SectorSize) || (buffer.Length <= result))
			{
				throw new InvalidDataException();
			}

			return result;
		}

		private readonly McdfHeader header;
		private readonly byte[] buffer;
		private int entriesRead;
	}
}
