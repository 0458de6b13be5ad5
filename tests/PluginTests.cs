/*
 * Integration tests that load the plug-in through MEF, start it, and call its WCF endpoint at
 * localhost port 8733 over basic HTTP. They check that saved mappings come back in order, that an
 * empty save comes back empty, and that stopping the plug-in releases the address. Each test stops
 * its plug-ins in finally so that the next test can bind the same address.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.ServiceModel;
using Atlas.SoftwareConfiguration.DataServer.Shared;
using Atlas.SoftwareConfiguration.Services;
using Atlas.SoftwareConfiguration.Services.Contracts;
using Xunit;

namespace Backend.Tests
{
    public class PluginTests
    {
        static IDataPlugin LoadPlugin()
        {
            // Builds the catalog from the assembly that defines the plug-in class.
            // GetExportedValue needs exactly one IDataPlugin export there and throws otherwise,
            // and each call builds a new container and so a new instance.
            var catalog = new AssemblyCatalog(typeof(K2AudioMappingConfigServicePlugin).Assembly);
            return new CompositionContainer(catalog).GetExportedValue<IDataPlugin>();
        }

        static IAudioMappingConfigurationData Client()
        {
            // Each call creates a new factory and proxy. The address must be the one the plug-in
            // hosts.
            return new ChannelFactory<IAudioMappingConfigurationData>(new BasicHttpBinding(),
                "http://localhost:8733/K2AudioMappingConfig").CreateChannel();
        }

        [Fact]
        public void SavedMappingsAreRetrievedInOrder()
        {
            var plugin = LoadPlugin();
            try
            {
                Assert.True(plugin.Initialize());
                // The file is removed so that the next retrieval runs with nothing saved, and a
                // non-null result is still required. File.Delete does not fail when the file is
                // already gone.
                File.Delete(@"C:\profile\config\audioMapping.xml");
                Assert.NotNull(Client().RetrieveAudioMappingConfigurationData());
                Client().SaveAudioMappingConfigurationData(new AudioMappingConfigurationData
                {
                    Mappings = new List<AudioMapping>
                    {
                        new AudioMapping { Source = "Mic1", Destination = "Speaker1" },
                        new AudioMapping { Source = "Mic2", Destination = "Speaker2" }
                    }
                });
                var mappings = Client().RetrieveAudioMappingConfigurationData().Mappings;
                // The order of the two saved entries, Mic1 then Mic2, must survive the save and
                // the reload.
                Assert.Equal(new[] { "Mic1", "Mic2" }, mappings.ConvertAll(m => m.Source));
                Assert.Equal(new[] { "Speaker1", "Speaker2" }, mappings.ConvertAll(m => m.Destination));
                // The saved file must contain no namespace declarations.
                Assert.DoesNotContain("xmlns", File.ReadAllText(@"C:\profile\config\audioMapping.xml"));
            }
            finally
            {
                plugin.UnInitialize();
            }
        }

        [Fact]
        public void SavingNothingRetrievesAnEmptyConfiguration()
        {
            var plugin = LoadPlugin();
            try
            {
                Assert.True(plugin.Initialize());
                // Sends a null configuration rather than an empty list.
                Client().SaveAudioMappingConfigurationData(null);
                var data = Client().RetrieveAudioMappingConfigurationData();
                Assert.NotNull(data);
                // The returned object exists, but its Mappings list stays null.
                Assert.Null(data.Mappings);
            }
            finally
            {
                plugin.UnInitialize();
            }
        }

        [Fact]
        public void StopFreesThePortForAnotherStart()
        {
            var first = LoadPlugin();
            // This second instance is created directly rather than through MEF, so it competes
            // with the first for the same address.
            var second = new K2AudioMappingConfigServicePlugin();
            try
            {
                Assert.True(first.Initialize());
                // While the first instance holds the endpoint, starting the second must report
                // failure by returning false, not by throwing.
                Assert.False(second.Initialize());
                first.UnInitialize();
                Assert.True(second.Initialize());
            }
            finally
            {
                // The first instance is stopped a second time here. If UnInitialize throws on a
                // stopped plug-in, the test fails.
                first.UnInitialize();
                second.UnInitialize();
            }
        }
    }
}
