// Stand-in for the data server's plug-in interface, which the server hands its plug-ins.
namespace Atlas.SoftwareConfiguration.DataServer.Shared
{
    public interface IDataPlugin
    {
        bool Initialize();
        void UnInitialize();
    }
}
