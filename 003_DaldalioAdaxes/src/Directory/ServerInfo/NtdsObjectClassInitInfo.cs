/*
 * Holds the values parsed for one object class as plain settable properties: names, GUID, defunct
 * and system-only flags, the lists of superior, inferior and auxiliary classes, the default
 * security descriptor, RDN attribute, category, system flags and an artificial marker. Nothing is
 * validated, so arrays stay null and the GUID stays empty until they are set. Arrays are stored
 * and returned by reference, so a caller that changes one changes this object too.
 */
namespace Daldalio.Adaxes.Directory.ServerInfo
{
	using System;
	using System.Runtime.InteropServices;

	using Daldalio.Adaxes.Adsi.Resources;
	using Daldalio.Adaxes.Interop.Adsi.Schema;
	using Daldalio.Adaxes.Utils;
	using Resources = Adsi.Resources.Strings;

	internal class NtdsObjectClassInitInfo : SchemaParserItem
	{
		private string commonName;
		private string adminDisplayName;
		private Guid guid;
		private bool defunct;
		private bool systemOnly;
		private string[] possibleSuperiors;
		private string[] possibleInferiors;
		private string[] auxiliaryClasses;
		private string defaultSecurityDescriptor;
		private string rdnAttribute;
		private ObjectClassCategory category;
		private NtdsSystemFlags systemFlags;
		private bool isArtificial;

		public string CommonName
		{
			get { return commonName; }
			set { commonName = value; }
		}
		public string AdminDisplayName
		{
			get { return adminDisplayName; }
			set { adminDisplayName = value; }
		}
		public Guid Guid
		{
			get { return guid; }
			set { guid = value; }
		}
		public bool Defunct
		{
			get { return defunct; }
			set { defunct = value; }
		}
		public bool SystemOnly
		{
			get { return systemOnly; }
			set { systemOnly = value; }
		}
		public string[] PossibleSuperiors
		{
			get { return possibleSuperiors; }
			set { possibleSuperiors = value; }
		}
		public string[] PossibleInferiors
		{
			get { return possibleInferiors; }
			set { possibleInferiors = value; }
		}
		public string[] AuxiliaryClasses
		{
			get { return auxiliaryClasses; }
			set { auxiliaryClasses = value; }
		}
		public string DefaultSecurityDescriptor
		{
			get { return defaultSecurityDescriptor; }
			set { defaultSecurityDescriptor = value; }
		}
		public string RdnAttribute
		{
			get { return rdnAttribute; }
			set { rdnAttribute = value; }
		}
		public ObjectClassCategory Category
		{
			get { return category; }
			set { category = value; }
		}
		public NtdsSystemFlags SystemFlags
		{
			get { return systemFlags; }
			set { systemFlags = value; }
		}
		public bool IsArtificial
		{
			get { return isArtificial; }
			set { isArtificial = value; }
		}
	}
}
