using System;
using System.Linq;
using GarneRel.Core;
using GarneRel.Core.DAL;
using Xunit;
using LicenseValidation = GarneRel.Core.License.Validation;

namespace GarneRel.Tests
{
    /// <summary>Rules GarneRel.Core's jobs rest on that need no portal: licence validation, computer naming over the DAL.</summary>
    public class CoreTests
    {
        public CoreTests()
        {
            Assert.NotEmpty(PortalDatabase.ConnectionString);
        }

        [Fact]
        public void LicenceValidationRefusesEmptyAndMalformedKeys()
        {
            Assert.False(LicenseValidation.ValidateFormat(""));
            Assert.False(LicenseValidation.ValidateFormat("12345-ABCDE-12345-ABCDE-1234G"));
            Assert.ThrowsAny<Exception>(() => LicenseValidation.Validate(""));
            Assert.ThrowsAny<Exception>(() => LicenseValidation.Validate("12345-ABCDE-12345"));
            Assert.ThrowsAny<Exception>(() => LicenseValidation.Validate("1234G-ABCDE-12345-ABCDE-12345"));
        }

        [Fact]
        public void NameGeneratorSkipsNamesMdtHasAndReservesTheNumberItGives()
        {
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            new OSDNumberSerie(0, DateTime.Now) { Name = "Series " + suffix, StartNumber = 3, EndNumber = 5 }.Save();
            var series = OSDNumberSeries.GetItem("Series " + suffix);
            Assert.Equal(3, series.StartNumber);
            new OSDTemplateItem { Name = "Template " + suffix, NumberSerieID = series.Id, NamingTemplate = "PC(n:3)" }.Save();
            var template = OSDTemplate.GetItem("Template " + suffix);
            Assert.Equal("PC(n:3)", template.NamingTemplate);

            // PC003 is a computer in the MDT database, so the generator moves on to PC004.
            Assert.True(new NameGenerator().IsFirstComputerNameExistByTemplate(template.Id));
            Assert.Equal("PC004", new NameGenerator().GetComputerName(template.Id, true));
            Assert.Equal(5, OSDNumberSeries.GetItem(series.Id).StartNumber);
            Assert.Equal("PC005", new NameGenerator().GetComputerName(template.Id, true));
            Assert.Null(new NameGenerator().GetComputerName(template.Id, false));
        }
    }
}
