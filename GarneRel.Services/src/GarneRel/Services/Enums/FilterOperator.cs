/*
 * Lists eleven filter operators (comparisons, equality, string prefix, suffix and containment);
 * each value is its declaration position, 0 to 10.
 */
namespace GarneRel.Services.Enums
{
    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        IsContainedIn,
        DoesNotContain
    }
}
