using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns;
using ValueLengthConstraintInfo = Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns.ValueLengthConstraintInfo;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	/// <summary>
	/// Holds the two photo size limits, one from the schema and one from property patterns; how
	/// they are combined is left to the caller.
	/// </summary>
	public class ObjectPhotoRestrictions
	{
		private readonly int schemaMaxLength;
		private readonly ValueLengthConstraintInfo propertyPatternRestriction;

		/// <summary>
		/// Creates a new instance of <see cref="ObjectPhotoRestrictions"/>
		/// </summary>
		public ObjectPhotoRestrictions(int schemaMaxLength, ValueLengthConstraintInfo propertyPatternRestriction)
		{
			this.schemaMaxLength = schemaMaxLength;
			this.propertyPatternRestriction = propertyPatternRestriction;
		}

		/// <summary>
		/// Gets a max length constraint restriction is based on schema.
		/// </summary>
		public int SchemaMaxLength
		{
			get { return this.schemaMaxLength; }
		}

		/// <summary>
		/// Gets a max length constraint restriction for an <see cref="Adsi.DirectoryObject"/> photo property.
		/// </summary>
		public ValueLengthConstraintInfo PropertyPatternRestriction
		{
			get { return this.propertyPatternRestriction; }
		}
	}
}
