/*
 * A pattern whose criteria come entirely from a supplied factory delegate. The match context is
 * ignored, and the factory is invoked anew on every call.
 */
using System;

namespace Daldalio.Adaxes.Directory.Criteria.CriteriaParsing.PatternDetection
{
    internal class GlobalPattern : Pattern
    {
        private readonly Func<Criteria> createCriteria;

        public GlobalPattern(PatternInfo patternInfo, Func<Criteria> createCriteria) : base(patternInfo)
        {
            this.createCriteria = createCriteria;
        }

        protected override Criteria TryCreateCriteria(DetectPatternContext context)
        {
            return createCriteria();
        }
    }
}
