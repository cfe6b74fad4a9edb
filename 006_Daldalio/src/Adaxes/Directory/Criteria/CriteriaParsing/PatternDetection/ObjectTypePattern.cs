/*
 * Binds one PatternInfo to the Criteria it stands for, given either as type names or as a factory
 * delegate. TryCreateCriteria ignores any matched parameters and simply invokes the factory.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    /// <summary>
    /// Describes the pattern to detect objectType.
    /// </summary>
    internal class ObjectTypePattern : Pattern
    {
        #region Constructors

        public ObjectTypePattern(PatternInfo patternInfo, params string[] objectTypes)
            : base(patternInfo)
        {
            // ReSharper disable once CoVariantArrayConversion
            this.createCriteria = () => new Criteria().AddTypes(objectTypes);
        }

        public ObjectTypePattern(PatternInfo patternInfo, Func<Criteria> createCriteria)
            : base(patternInfo)
        {
            this.createCriteria = createCriteria;
        }

        #endregion

        #region Overrides

        protected override Criteria TryCreateCriteria(DetectPatternContext context)
        {
            return createCriteria();
        }

        #endregion

        private readonly Func<Criteria> createCriteria;
    }
}
