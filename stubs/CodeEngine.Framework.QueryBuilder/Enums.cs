// Stand-in for the CodeEngine.Framework.QueryBuilder library's enums: every name the portal's code passes.
namespace CodeEngine.Framework.QueryBuilder.Enums
{
    public enum Comparison
    {
        Equals, EQUALS, EqualTo, Is,
        NotEquals, NotEqualTo, DoesNotEqual,
        LessThan, LessOrEquals, LowerOrEqualTo, LessThanOrEqualTo,
        GreaterOrEquals, GreaterOrEqualTo, GreaterThanOrEqualTo,
        Like, DoesNotContain,
        In, IN, Include
    }

    public enum Sorting
    {
        Ascending, ASC, Acending, Descending
    }

    public enum JoinType
    {
        InnerJoin
    }
}
