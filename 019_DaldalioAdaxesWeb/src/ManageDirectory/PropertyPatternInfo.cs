/*
 * Captures one property pattern item's settings at construction: whether the property is required,
 * its default value and its constraints, each read once from the COM item and then exposed
 * read-only. Each read tolerates a COMException carrying PropertyNotFoundErrorCode and keeps the
 * field's default, while any other COM error propagates out of the constructor. ParsedDefaultValue
 * is the one setting left for callers to fill.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    /// <summary>
    /// Stores the information about the property pattern.
    /// </summary>
    public class PropertyPatternInfo
    {
        /// <summary>
        /// Every guarded read in the constructor treats this error code as "value not set".
        /// </summary>
        private const int PropertyNotFoundErrorCode = -2147463155;

        private readonly bool required;
        private readonly IAdmPropertyPatternItem propertyPatternItem;
        private object defaultValue;
        private object parsedDefaultValue;
        private readonly List<IAdmPropertyPatternConstraint> constraints;
        private readonly string propertyPatternDisplayName;

        public PropertyPatternInfo(IAdmPropertyPatternItem propertyPatternItem, bool isObjectBound, string propertyPatternDisplayName)
        {
            if (propertyPatternItem == null)
                throw new ArgumentNullException("propertyPatternItem");

            ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");

            this.propertyPatternItem = propertyPatternItem;
            this.propertyPatternDisplayName = propertyPatternDisplayName;
            try
            {
                // If the required flag is absent, the field stays false.
                required = this.propertyPatternItem.IsPropertyRequired;
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != PropertyNotFoundErrorCode)
                    throw;
            }

            // This is null when the item lacks the extended interface or fails Ping; in that case
            // the create-time flag keeps its default of true.
            IAdmPropertyPatternItem2 propPatternItem2 = GetPropertyPatternItem2();
            bool generateDefaultValueDuringCreating = true;
            if (propPatternItem2 != null)
            {
                try
                {
                    generateDefaultValueDuringCreating = propPatternItem2.GenerateDefaultValueDuringCreating;
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != PropertyNotFoundErrorCode)
                        throw;
                }
            }

            // Editing defaults to false, so a bound object gets a default value only when the item
            // says so.
            bool generateDefaultValueDuringEditing = false;
            try
            {
                generateDefaultValueDuringEditing = propertyPatternItem.GenerateDefaultValueDuringEditing;
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != PropertyNotFoundErrorCode)
                    throw;
            }

            // Not bound means the object is being created. Example: isObjectBound false with no
            // extended interface leaves the create flag true, so DefaultValue is read;
            // isObjectBound true with the editing flag missing leaves DefaultValue null.
            if ((!isObjectBound && generateDefaultValueDuringCreating) || 
                (isObjectBound && generateDefaultValueDuringEditing))
            {                
                try
                {
                    defaultValue = propertyPatternItem.DefaultValue;
                }
                catch (COMException ex)
                {
                    if (ex.ErrorCode != PropertyNotFoundErrorCode)
                        throw;
                }
            }

            IAdmPropertyPatternConstraints suitableConstraints = null;
            try
            {
                suitableConstraints = propertyPatternItem.GetConstraints();

            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != PropertyNotFoundErrorCode)
                    throw;
            }

            // Constraints are copied into a list owned by this instance; when none are available
            // an empty list is used, so Constraints is never null.
            if (suitableConstraints != null)
            {
                constraints = new List<IAdmPropertyPatternConstraint>(suitableConstraints.Count);
                foreach (IAdmPropertyPatternConstraint constraint in suitableConstraints)
                {
                    constraints.Add(constraint);
                }
            }
            else
            {
                constraints = new List<IAdmPropertyPatternConstraint>(1);
            }
        }

        public bool Required
        {
            get { return required; }
        }

        public object DefaultValue
        {
            get { return defaultValue; }
        }

        /// <summary>
        /// Not computed here; the constructor never sets it, so it stays null until a caller
        /// assigns it.
        /// </summary>
        public object ParsedDefaultValue
        {
            get { return parsedDefaultValue; }
            set { parsedDefaultValue = value; }
        }

        public IList<IAdmPropertyPatternConstraint> Constraints
        {
            get { return constraints; }
        }

        public IAdmPropertyPatternItem PropertyPatternItem
        {
            get { return propertyPatternItem; }
        }
        
        public string PropertyPatternDisplayName
        {
            get { return propertyPatternDisplayName; }
        }
        
        /// <summary>
        /// Returns the extended interface only if the cast succeeds and Ping raises no exception of
        /// any kind; otherwise it returns null, which the constructor treats as the interface being
        /// unavailable.
        /// </summary>
        private IAdmPropertyPatternItem2 GetPropertyPatternItem2()
        {
            IAdmPropertyPatternItem2 propertyPatternItem2 = propertyPatternItem as IAdmPropertyPatternItem2;
            if (propertyPatternItem2 == null)
                return null;

            try
            {
                propertyPatternItem2.Ping();
            }
            catch (Exception)
            {
                return null;
            }

            return propertyPatternItem2;
        }
    }
}
