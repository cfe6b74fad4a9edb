using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils.Ldif
{
	/// <summary>
	/// A default implementation of the <see cref="ILdifRecordModifierContext"/> interface.
	/// </summary>
	public class LdifRecordModifierContext : ILdifRecordModifierContext
	{
		/// <summary>
		/// Initializes new instance of the <see cref="LdifRecordModifierContext"/> with the specified <paramref name="schema"/>.
		/// </summary>
		/// <param name="schema">An <see cref="IDirectorySchema"/> instance.</param>
		public LdifRecordModifierContext(IDirectorySchema schema)
		{
			// Holds the schema that modifiers use to read schema and rootDSE data and to normalize
			// attribute values and DNs.
			this.Schema = schema;
		}

		/// <summary>
		/// Gets a reference to an <see cref="IDirectorySchema"/> instance which can be used
		/// to access a schema and rootDSE attributes, and for attribute value and DN normalization purposes.
		/// </summary>
		public IDirectorySchema Schema { get; }
	}
}
