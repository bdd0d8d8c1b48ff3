/*
 * Pairs a non-generic sequence of rows with a Total count that is set separately.
 */
using System.Collections;

namespace GarneRel.Services.Models
{
    public class DataResult
    {
        public IEnumerable Data { get; set; }

        public int Total { get; set; }
    }
}
