/*
 * Checks the built PrideRen.Ui assembly: each of a fixed list of string keys must have a non-empty
 * value in all eight language sets, and the compiled WPF resources must hold the status icons and
 * the theme.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace PrideRen.Ui.Tests
{
    public class ResourceTests
    {
        /// <summary>
        /// Loaded once, by simple name; an assembly that cannot be found fails the type initializer
        /// and with it both tests.
        /// </summary>
        private static readonly Assembly Ui = Assembly.Load("PrideRen.Ui");

        [Fact]
        public void EachLanguageHasEveryKey()
        {
            string[] keys =
            {
                "Res_Aborted", "Res_Administrator", "Res_AllDataLoaded", "Res_Apply", "Res_Cancel", "Res_Checking",
                "Res_Close", "Res_Connected", "Res_Connecting", "Res_DTM_Information", "Res_DTM_Version", "Res_DataSet",
                "Res_Datasetlocked", "Res_Date", "Res_Description", "Res_Device", "Res_Device_Information",
                "Res_Device_Name", "Res_Devicesetlocked", "Res_Disconnected", "Res_Disconnecting", "Res_Disturbed",
                "Res_FDT_Version", "Res_Failure", "Res_FunctionCheck", "Res_Good", "Res_InitialData", "Res_Intermediate",
                "Res_InvalidDevice", "Res_InvalidModified", "Res_Maintenance", "Res_MaintenanceRequired",
                "Res_Navigation_Menu", "Res_NotConnected", "Res_NotSupported", "Res_Observer", "Res_Operator",
                "Res_OutofSpecification", "Res_PlanningEngineer", "Res_Revert", "Res_Standby", "Res_UserRole",
                "Res_ValidModified", "Res_Vendor", "Res_Version", "Res_Zombie"
            };
            foreach (string language in new[] { "EN", "RU", "ZH", "FR", "DE", "JA", "ES", "IT" })
            {
                // Each language is its own base name, e.g. "DE" reads
                // PrideRen.Ui.Resources.Strings.Resources-DE; if no such set is embedded,
                // GetString throws instead of returning null.
                var resources = new ResourceManager("PrideRen.Ui.Resources.Strings.Resources-" + language, Ui);
                foreach (string key in keys)
                {
                    // A missing key (null) and an empty value both fail, and the message names the
                    // first failing pair, e.g. "FR Res_Zombie".
                    Assert.False(string.IsNullOrEmpty(resources.GetString(key)), language + " " + key);
                }
            }
        }

        [Fact]
        public void IconsAndThemeAreBuiltIn()
        {
            // A missing g.resources gives a null stream, which the ResourceReader constructor
            // rejects, so the test fails with an exception rather than an assertion.
            using (var reader = new ResourceReader(Ui.GetManifestResourceStream("PrideRen.Ui.g.resources")))
            {
                var entries = reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key).ToList();
                // For example, "device ok" must be listed as resources/device%20ok.ico.
                foreach (string name in new[]
                {
                    "Connected", "Connecting", "DataSetUnequalDevice", "Disconnected", "DisconnectedDisturbed",
                    "Disconnecting", "Locked", "Standby", "database", "device diagnosis passiv", "device failure",
                    "device maintenance required", "device off specification", "device ok", "device under test",
                    "device", "value is changed by user"
                })
                {
                    // The markup compile keeps the names lower-case, with spaces escaped as in a pack URI.
                    Assert.Contains("resources/" + name.ToLowerInvariant().Replace(" ", "%20") + ".ico", entries);
                }
                Assert.Contains("theme/standardtheme.baml", entries);
            }
        }
    }
}
