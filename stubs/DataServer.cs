// Stand-in for the data server: loads every IDataPlugin in its folder through MEF, initializes each,
// and uninitializes them when Enter is pressed.
using System;
using System.ComponentModel.Composition.Hosting;
using Atlas.SoftwareConfiguration.DataServer.Shared;

namespace Atlas.SoftwareConfiguration.DataServer
{
    public static class Program
    {
        public static void Main()
        {
            using (var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory)))
            {
                var plugins = container.GetExportedValues<IDataPlugin>();
                foreach (var plugin in plugins)
                {
                    Console.WriteLine("{0} initialized: {1}", plugin.GetType().Name, plugin.Initialize());
                }

                Console.ReadLine();
                foreach (var plugin in plugins)
                {
                    plugin.UnInitialize();
                }
            }
        }
    }
}
