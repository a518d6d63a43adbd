/*
 * Kinds of constraint comparison: less than, equal to or greater than.
 */
namespace RalleLin.LongTermTracking
{
    public enum ConstraintComparison
    {
        LessThan = 0,
        EqualTo = 1,
        GreaterThan = 2
    }
}
