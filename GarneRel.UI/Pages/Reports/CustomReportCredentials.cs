/*
 * Declares an internal class with no members, holding no state or behaviour.
 */
namespace GarneRel.UI.Pages.Reports
{
    internal class CustomReportCredentials
    {
    }
}
