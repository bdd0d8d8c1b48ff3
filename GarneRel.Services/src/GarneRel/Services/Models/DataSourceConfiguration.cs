/*
 * Data source settings plus audit fields. The reader maps a null Id to 0, create sends no Id, only
 * update passes Id, and the audit fields are only ever read back.
 */
using System;

namespace GarneRel.Services.Models
{
    public class DataSourceConfiguration
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string ProviderName { get; set; }
        public string ConnectionString { get; set; }
        public bool Enabled { get; set; }
        public bool Sealed { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public int LastModifiedBy { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }
}
