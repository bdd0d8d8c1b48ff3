/*
 * Describes a filter in one of two forms: a leaf that compares Member against Value using
 * Operator, or a composite whose Components are joined as the And flag says. Each constructor
 * fills only the properties of its own form.
 */
using GarneRel.Services.Enums;

namespace GarneRel.Services.Models
{
    public class DataFilter
    {
        public DataFilter(string member, object value, FilterOperator filterOperator)
        {
            Member = member;
            Value = value;
            Operator = filterOperator;
        }

        public DataFilter(bool isComposite, bool and, DataFilter[] components)
        {
            IsComposite = isComposite;
            And = and;
            Components = components;
        }

        public DataFilter()
        {
        }

        public string Member { get; set; }

        public object Value { get; set; }

        public FilterOperator Operator { get; set; }

        public bool IsComposite { get; set; }

        public bool And { get; set; }

        public DataFilter[] Components { get; set; }
    }
}
