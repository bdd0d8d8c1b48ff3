namespace GarneRel.UI.Controllers
{
    /// <summary>
    /// The company settings document as posted to api/CompanySettings: the XML that is kept in the settings file.
    /// </summary>
    public class CompanySettings
    {
        public string Content { get; set; }
    }
}
