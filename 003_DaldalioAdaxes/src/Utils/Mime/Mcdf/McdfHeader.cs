/*
 * Validates and parses the 512-byte header of a compound file: the leading signature, a major
 * version of 3 or 4, and a sector shift of 9 or 12. Any failed check throws InvalidDataException.
 * The header then exposes the sector size, the first directory sector, the first DIFAT sector and
 * the 109 FAT sector locations it stores. McdfReader uses these values to follow sector chains.
 */
using System;
using System.IO;
using System.Linq;

namespace Daldalio.Adaxes.Utils.Mime.Mcdf
{
	internal class McdfHeader
	{
		public const int SIZE = 0x200;

		private const int majorVersionOffset = 0x1A;
		private const int sectorShiftOffset = 0x1E;
		private const int firstDirectorySectorIdOffset = 0x30;
		private const int firstDiFatSectorIdOffset = 0x44;
		private const int diFatBytesOffset = 0x4C;

		private static readonly byte[] mcdFileSignature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

		private uint sectorSize;
		private uint firstDirectorySectorId;

		private uint firstDiFatSectorLocation;
		/// <summary>
		/// The header holds 109 FAT sector locations; McdfReader reads any further ones from the
		/// DIFAT sector chain.
		/// </summary>
		private readonly uint[] diFatBytes = new uint[109];

		public McdfHeader(byte[] fileBytes)
		{
			McdfHelper.CheckAvailableArrayLength(fileBytes, 0, SIZE);

			CheckSignature(fileBytes);
			CheckVersion(fileBytes);
			ReadSectorShift(fileBytes);
			ReadFirstDirectorySectorId(fileBytes);
			ReadFirstDiFatSectorLocation(fileBytes);
			ReadDiFat(fileBytes);
		}

		public uint SectorSize { get { return sectorSize; } }
		public uint FirstDirectorySectorId { get { return firstDirectorySectorId; } }
		public uint FirstDiFatSectorLocation { get { return firstDiFatSectorLocation; } }
		public uint[] DiFat { get { return diFatBytes; } }

		private static void CheckSignature(byte[] fileBytes)
		{
			for (var i = 0; i < mcdFileSignature.Length; ++i)
			{
				if (fileBytes[i] != mcdFileSignature[i])
				{
					throw new InvalidDataException();
				}
			}
		}

		private static void CheckVersion(byte[] fileBytes)
		{
			var majorVersion = McdfHelper.ParseUInt16(fileBytes, majorVersionOffset);
			if (majorVersion != 0x3 && majorVersion != 0x4)
			{
				throw new InvalidDataException();
			}
		}

		private void ReadSectorShift(byte[] fileBytes)
		{
			var sectorShift = McdfHelper.ParseUInt16(fileBytes, sectorShiftOffset);
			if (sectorShift != 0x9 && sectorShift != 0xC)
			{
				throw new InvalidDataException();
			}

			// Equals 1 << sectorShift: a shift of 9 gives 512-byte sectors, and a shift of 12
			// gives 4096.
			sectorSize = (uint)(2 << (sectorShift - 1));
		}

		private void ReadFirstDirectorySectorId(byte[] fileBytes)
		{
			firstDirectorySectorId = McdfHelper.ParseUInt32(fileBytes, firstDirectorySectorIdOffset);
		}

		private void ReadFirstDiFatSectorLocation(byte[] fileBytes)
		{
			firstDiFatSectorLocation = McdfHelper.ParseUInt32(fileBytes, firstDiFatSectorIdOffset);
		}

		private void ReadDiFat(byte[] fileBytes)
		{
			for (uint i = 0; i < diFatBytes.Count(); ++i)
			{
				// Entries start at 0x4C and take 4 bytes each, so 0x4C + 109 * 4 = 512 ends
				// exactly at the end of the header.
				diFatBytes[i] = McdfHelper.ParseUInt32(fileBytes, diFatBytesOffset + i * 4);
			}
		}
	}
}
