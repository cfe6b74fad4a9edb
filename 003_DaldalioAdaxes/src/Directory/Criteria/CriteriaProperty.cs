/*
 * Describes one attribute usable in criteria and answers schema questions about it for a given
 * object class. Names that CriteriaSchema defines as virtual properties are answered from that
 * definition, and all others go to the directory schema through the service context held since
 * construction. Display names come from PropertyNameHelper, and whether the attribute may be left
 * empty is derived from the required and optional attribute lists of the schema classes.
 */
using System;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// Defines a property of a directory object.
    /// </summary>
    public class CriteriaProperty : IAdmCriteriaProperty
    {
        #region constructors

        /// <summary>
        /// The context is kept for later schema and display-name lookups; no argument is checked
        /// here.
        /// </summary>
        internal CriteriaProperty(string name, SyntaxType syntax, bool multiValued, DirectoryTypes directoryType, IAdmServiceContext context)
        {
            this.name = name;
            this.syntax = syntax;
            this.multiValued = multiValued;
            this.directoryType = directoryType;
            this.context = context;
        }

        #endregion

        #region public properties

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaProperty.Name" select="summary"/>
        /// </summary>
        public string Name => this.name;

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaProperty.Syntax" select="summary"/>
        /// </summary>
        public SyntaxType Syntax => this.syntax;

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaProperty.MultiValued" select="summary"/>
        /// </summary>
        public bool MultiValued => this.multiValued;

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaProperty.DirectoryType" select="summary"/>
        /// </summary>
        public DirectoryTypes DirectoryType => this.directoryType;

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaProperty.IsParameter" select="summary"/>
        /// </summary>
        public virtual bool IsParameter => false;

        #endregion

        #region public methods

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaProperty.GetDisplayName(string)" select="summary"/>
        /// </summary>
        public virtual string GetDisplayName(string objectType)
        {
            CriteriaVirtualPropertyDef pd;

            // A virtual property definition takes priority over the schema-based name.
            if (CriteriaSchema.TryGetVirtualProperty(this.name, out pd))
            {
                return pd.GetDisplayName(objectType);
            }

            return PropertyNameHelper.GetDisplayName(this.name, objectType, this.context);
        }

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaProperty.GetDisplayName(string)" select="summary"/>
        /// </summary>
        public virtual string GetDisplayName(string[] objectTypes)
        {
            CriteriaVirtualPropertyDef pd;

            if (CriteriaSchema.TryGetVirtualProperty(this.name, out pd))
            {
                return pd.GetDisplayName(objectTypes);
            }

            // The array overload uses the Ex helper, which accepts several object types at once.
            return PropertyNameHelper.GetDisplayNameEx(this.name, objectTypes, this.context);
        }

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaProperty.CanBeEmpty(string)" select="summary"/>
        /// </summary>
        public virtual bool CanBeEmpty(string objectType)
        {
            CriteriaVirtualPropertyDef pd;

            if (CriteriaSchema.TryGetVirtualProperty(this.name, out pd))
            {
                // A virtual property answers from its fixed flag, whatever object type is passed.
                return pd.CanBeEmpty;
            }

            // With an object type, the attribute may be empty exactly when it is not required for
            // that class, counting as required the attributes inherited from superiors, those
            // added by content rules, and the naming attribute (RDN). For example, a property that
            // is the RDN of the class returns false.
            if (!String.IsNullOrEmpty(objectType))
            {
                return !context.Schema.GetQueries().IsInAttributes(
                    objectType,
                    this.name,
                    QueryAttributeOptions.GetRequiredAttributes
                    | QueryAttributeOptions.IncludeSuperiors
                    | QueryAttributeOptions.RespectContentRule
                    | QueryAttributeOptions.TreatRdnAsRequired
                );
            }

            // If no object type was specified, try to find any object class
            // the specified attribute belongs to. If so much as one class includes
            // it, then this attribute may be empty.
            foreach (ObjectClass cls in context.Schema.ObjectClasses)
            {
                if (cls.IsInAttributes(this.name, AttributeRelationTypes.Optional))
                {
                    return true;
                }
            }

            // Reached when no class lists the attribute as optional, for instance when it is
            // mandatory in each class that has it or belongs to none.
            return false;
        }

        #endregion

        #region private fields

        private readonly string name;
        private readonly SyntaxType syntax;
        private readonly bool multiValued;
        private readonly DirectoryTypes directoryType;
        private readonly IAdmServiceContext context;

        #endregion
    }
}
