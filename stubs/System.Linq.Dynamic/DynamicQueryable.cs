// Stand-in for the System.Linq.Dynamic library: hands string predicates on to System.Linq.Dynamic.Core.
namespace System.Linq.Dynamic
{
    public static class DynamicQueryable
    {
        public static IQueryable<T> Where<T>(this IQueryable<T> source, string predicate)
        {
            return global::System.Linq.Dynamic.Core.DynamicQueryableExtensions.Where(source, predicate);
        }
    }
}
