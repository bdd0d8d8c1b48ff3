namespace GarneRel.Core.DAL.Interfaces
{
    /// <summary>
    /// Interface IDbObject
    /// </summary>
    public interface IDbObject
    {
        /// <summary>
        /// Gets or sets the resource identifier.
        /// </summary>
        /// <value>The resource identifier.</value>
        string ResourceID { get; set; }
    }
}
