namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    /// <summary>
    /// Search comparison condition
    /// </summary>
    public enum SearchCondition
    {
        /// <summary>
        /// Property is equal value
        /// </summary>
        Equals = 0,
        /// <summary>
        /// Property starts with value
        /// </summary>
        StartWith = 1,
        /// <summary>
        /// Property ends with value.
        /// </summary>
        EndsWith = 2,
        /// <summary>
        /// Property contains value.
        /// </summary>
        Contains = 3,
        /// <summary>
        /// Property is empty
        /// </summary>
        IsEmpty = 4,
        /// <summary>
        /// Property does not equal. Negation of Equals.
        /// </summary>
        DoesNotEqual = 5,
        /// <summary>
        /// Property does not started with value. Negation of 
        /// StartWith.
        /// </summary>
        DoesNotStartWith = 6,
        /// <summary>
        /// Property does not end with value. Negation of 
        /// EndsWith.
        /// </summary>
        DoesNotEndWith = 7,
        /// <summary>
        /// Property does not contain value. Negation of 
        /// Contains.
        /// </summary>
        DoesNotContain = 8,
        /// <summary>
        /// Property is not empty. 
        /// </summary>
        IsNotEmpty = 9,
        /// <summary>
        /// Property is less or equal value.
        /// </summary>
        IsLessOrEqual = 10,
        /// <summary>
        /// Property is greater or equal value.
        /// </summary>
        IsGreaterOrEqual = 11,
        /// <summary>
        /// Custom search filter used
        /// </summary>
        Custom = 12,
    }
}
