/*
 * Names one member to order by, with SortAscending giving the direction; the parameterless
 * constructor leaves Member null.
 */
namespace GarneRel.Services.Models
{
    public class DataSort
    {
        public DataSort(string member, bool sortAscending)
        {
            Member = member;
            SortAscending = sortAscending;
        }

        public DataSort()
        {
        }

        public string Member { get; set; }

        public bool SortAscending { get; set; }
    }
}
