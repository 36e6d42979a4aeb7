/*
 * Checks that the connector list in the output settings survives a round trip through
 * PersistOutputSettings. Each round changes the list, calls Save and Persist, then reads a fresh
 * instance with GetInstance and compares names, order and fields. The rounds build on one another,
 * so each expected list follows from the one before.
 */
using System.Linq;
using Xunit;
using ZallaLor.Client.Settings.Classes;
using ZallaLor.Client.Settings.Persistence;

namespace ZallaLor.Client.Settings.Tests
{
    /// <summary>
    /// The connectors to run stand in the output settings file.
    /// </summary>
    [Collection("settings files")]
    public class ConnectorsTests
    {
        /// <summary>
        /// Keeps list order, so the assertions check order as well as membership.
        /// </summary>
        private static string[] Names(Qualeto.Connectors.IConnectors connectors) => connectors.Connectors.Select(c => c.Name).ToArray();

        [Fact]
        public void ConnectorsAddedReorderedAndRemovedSurviveAReload()
        {
            var persistence = new PersistOutputSettings();
            var settings = persistence.GetInstance();
            foreach (var name in new[] { "Archive", "Mail" })
            {
                settings.Connectors.AddConnector(new XmlConnector { Name = name, Guid = "{" + name + "}", InstanceGuid = name + "-1", Status = true, Settings = "<cfg><folder>/out/" + name + "</folder></cfg>" });
            }

            settings.Connectors.StoreMetadata = true;
            // Added as Archive, Mail; swapping 0 and 1 gives Mail, Archive.
            settings.Connectors.SwapConnectors(0, 1);
            settings.Save();
            persistence.Persist(settings);

            var loaded = persistence.GetInstance();
            Assert.Equal(new[] { "Mail", "Archive" }, Names(loaded.Connectors));
            Assert.True(loaded.Connectors.StoreMetadata);
            // After the swap, index 1 is Archive.
            var archive = loaded.Connectors.Connectors[1];
            Assert.Equal(new object[] { "{Archive}", "Archive-1", true }, new object[] { archive.Guid, archive.InstanceGuid, archive.Status });
            Assert.Contains("/out/Archive", archive.Settings);

            loaded.Connectors.AddConnector(new XmlConnector { Name = "Fax", InstanceGuid = "Fax-1" });
            // After the add the list is Mail, Archive, Fax. Moving index 2 to 0 gives Fax, Mail,
            // Archive, and removing Mail leaves Fax, Archive.
            loaded.Connectors.MoveConnector(2, 0);
            loaded.Connectors.RemoveConnector(loaded.Connectors.Connectors.Single(c => c.Name == "Mail"));
            loaded.Save();
            persistence.Persist(loaded);
            Assert.Equal(new[] { "Fax", "Archive" }, Names(persistence.GetInstance().Connectors));

            // A second Archive with its own instance guid is removed again. The instance guids
            // show that the removal took the connector passed in, not the first one named Archive,
            // both in memory and after reload.
            var second = loaded.Connectors.AddConnector(new XmlConnector { Name = "Archive", InstanceGuid = "Archive-2" });
            loaded.Connectors.RemoveConnector(second);
            loaded.Save();
            persistence.Persist(loaded);
            var instances = new[] { loaded.Connectors, persistence.GetInstance().Connectors }.Select(c => string.Join(",", c.Connectors.Select(x => x.InstanceGuid)));
            Assert.Equal(new[] { "Fax-1,Archive-1", "Fax-1,Archive-1" }, instances);

            // Emptying the list must persist too.
            loaded.Connectors.RemoveAllConnectors();
            loaded.Save();
            persistence.Persist(loaded);
            Assert.Empty(persistence.GetInstance().Connectors.Connectors);
        }
    }
}
