using CodeEngine.Framework.QueryBuilder;


namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Select items from database. Adds nothing to the framework builder, so all query building
    /// comes from the base class.
    /// </summary>
    public class SelectQueryBuilder : CodeEngine.Framework.QueryBuilder.SelectQueryBuilder
    {
    }

    // Insert items in database
    public class InsertQueryBuilder : CodeEngine.Framework.QueryBuilder.InsertQueryBuilder
    {
    }

    // Update item in database
    public class UpdateQueryBuilder : CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder
    {
    }

    // Delete item from database
    public class DeleteQueryBuilder : CodeEngine.Framework.QueryBuilder.DeleteQueryBuilder
    {
    }

    // Represents the Where statement in the database.
    public class WhereStatement : CodeEngine.Framework.QueryBuilder.WhereStatement
    {
    }
}
