using System.Collections.Generic;
using System.IO;

namespace Daldalio.Adaxes.Utils.Ldif
{
	/// <summary>
	/// An <see cref="LdifRecordModifierApplier"/> class is intended to apply modifications to
	/// <see cref="LdifRecord"/> instances.
	/// </summary>
	public sealed class LdifRecordModifierApplier
	{
		private readonly IReadOnlyCollection<LdifRecordModifier> modifiers; 
		private readonly ILdifRecordModifierContext modifierContext;

		/// <summary>
		/// Initializes new instance of the <see cref="LdifRecordModifierApplier"/>
		/// with the specified modifiers and modifier context.
		/// </summary>
		/// <param name="modifiers">An <see cref="IReadOnlyCollection{T}"/> of <see cref="LdifRecordModifier"/> instances to apply to the ldif.</param>
		/// <param name="modifierContext">An <see cref="ILdifRecordModifierContext"/> instance.</param>
		public LdifRecordModifierApplier(IReadOnlyCollection<LdifRecordModifier> modifiers, ILdifRecordModifierContext modifierContext)
		{
			this.modifiers = modifiers;
			this.modifierContext = modifierContext;
		}

		/// <summary>
		/// Applies modifiers to ldif data provided by the <paramref name="inputStream"/> and writes the results to the <paramref name="outputStream"/>
		/// </summary>
		/// <param name="inputStream">A stream with ldif data which is read by an ldif reader and passed to modifiers.</param>
		/// <param name="outputStream">A stream to write the result of the applying process.</param>
		public void Apply(Stream inputStream, Stream outputStream)
		{
			// With no modifiers nothing is written, and the output stream is not even turned into
			// a copy of the input.
			if (this.modifiers == null || this.modifiers.Count == 0)
			{
				return;
			}

			// Reader and writer both leave the caller's streams open, so the file overload closes
			// its own streams.
			using (var reader = new LdifReader(inputStream))
			{
				using (var writer = new LdifWriter(outputStream))
				{
					LdifRecord entryRecord;
					while ((entryRecord = reader.ReadRecord()) != null)
					{
						foreach (var modifier in this.modifiers)
						{
							// Modifiers run in collection order, each receiving the record left by
							// the one before it.
							if (modifier.ModifyRecord(ref entryRecord, this.modifierContext))
							{
								if (entryRecord == null)
								{
									break;
								}
							}
						}

						if (entryRecord != null)
						{
							writer.WriteRecord(entryRecord);
						}
					}

					// Extra records are collected only after the input is exhausted, so modifiers
					// can build them from everything they have seen.
					foreach (var modifier in this.modifiers)
					{
						var additionalRecords = modifier.GetAdditionalRecords();
						if (additionalRecords == null)
						{
							continue;
						}

						foreach (var additionalRecord in additionalRecords)
						{
							writer.WriteRecord(additionalRecord);
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies modifiers to ldif data provided by the <paramref name="inputFilePath"/> and writes the results to the <paramref name="outputFilePath"/>
		/// </summary>
		/// <param name="inputFilePath">An input file path with ldif data which is read by an ldif reader and passed to modifiers.</param>
		/// <param name="outputFilePath">An output file path to write the result of the applying process.</param>
		public void Apply(string inputFilePath, string outputFilePath)
		{
			using (var input = new FileStream(inputFilePath, FileMode.Open, FileAccess.Read))
			{
				// FileMode.Create truncates an existing output file, so the output path must not
				// be the input path.
				using (var output = new FileStream(outputFilePath, FileMode.Create, FileAccess.Write))
				{
					this.Apply(input, output);
				}
			}
		}
	}
}
