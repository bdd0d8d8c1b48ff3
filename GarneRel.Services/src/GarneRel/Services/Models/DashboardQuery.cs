/*
 * Holds a named query text together with the data source configuration it belongs to and an IsNew
 * flag.
 */
using System;

namespace GarneRel.Services.Models
{
    public class DashboardQuery
    {
        public Guid Id { get; set; }
        public String Name { get; set; }
        public String Query { get; set; }
        public DataSourceConfiguration DataSource { get; set; }
        public Boolean IsNew { get; set; }
    }
}
