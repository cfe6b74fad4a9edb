using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	/// <summary>
	/// Base for constraint kinds; each kind decides in IsSimilar when two patterns' constraints
	/// agree.
	/// </summary>
	public abstract class PropertyPatternConstraintInfo
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyPatternConstraintInfo"/> class.
		/// </summary>
		/// <param name="constraintInfo">The <see cref="IAdmPropertyPatternConstraintInfo"/> object.</param>
		/// <exception cref="System.ArgumentNullException">The <paramref name="constraintInfo"/> is null.</exception>
		protected PropertyPatternConstraintInfo(IAdmPropertyPatternConstraintInfo constraintInfo)
		{
			if (constraintInfo == null)
			{
				throw new System.ArgumentNullException("constraintInfo");
			}
			// Values are copied once from the COM object, so later changes to the source are not
			// seen.
			this.description = constraintInfo.Description;
			this.descriptionXml = constraintInfo.DescriptionXml;
			this.constraintType = constraintInfo.Type;
			this.constraintCategory = constraintInfo.Category;
		}

		protected PropertyPatternConstraintInfo(string description, string descriptionXml,
			ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType, ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory)
		{
			this.description = description;
			this.descriptionXml = descriptionXml;
			this.constraintType = constraintType;
			this.constraintCategory = constraintCategory;
		}


		///<summary>Checks whether the constraint passed as a parameter is similar to the current one.</summary>
		///<param name="newConstraint">The constraint to compare with.</param>
		///<returns>true if constraints are similar; otherwise, false.</returns>
		public abstract bool IsSimilar(PropertyPatternConstraintInfo newConstraint);

		///<summary>Gets the constraint description.</summary>
		public string Description { get { return this.description; } }
		///<summary>Gets the constraint description in XML format.</summary>
		public string DescriptionXml { get { return this.descriptionXml; } }
		///<summary>Gets the constraint type.</summary>
		public ADM_PROPERTYCONSTRAINTTYPE_ENUM ConstraintType { get { return constraintType; } }
		///<summary>Gets the constraint category.</summary>
		public ADM_PROPERTYCONSTRAINTCATEGORY_ENUM ConstraintCategory { get { return constraintCategory; } }


		private string description;
		private string descriptionXml;
		private ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType;
		private ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory;
	}
}
