/*
 * Maintains the ComputerToDepartment link table with direct SQL text: Link inserts one computer
 * and department pair, and the two Clear methods delete every link of one department or one
 * computer.
 */
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class ComputerToDepartment
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static void Link(int computerId, int departmentId)
        {
            // The insert lists no columns, so values go in the table's column order, computer ID
            // first. Example: Link(3, 12) runs insert into ComputerToDepartment values(3,12).
            string Query = "insert into ComputerToDepartment values(" + computerId + "," + departmentId + ")";
            ComputerToDepartment.SqlHelper.ExecuteNonQuery(Query);
        }

        public static void ClearDepartmentLinks(int departmentId)
        {
            string Query = "delete from ComputerToDepartment where DepartmentId=" + departmentId;
            ComputerToDepartment.SqlHelper.ExecuteNonQuery(Query);
        }

        public static void ClearComputerLinks(int computerId)
        {
            string Query = "delete from ComputerToDepartment where ComputerId=" + computerId;
            ComputerToDepartment.SqlHelper.ExecuteNonQuery(Query);
        }
    }
}
