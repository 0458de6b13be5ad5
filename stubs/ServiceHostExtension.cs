// Stand-in for the shared service library's helper that attaches a data contract surrogate to a host.
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Atlas.Service.Contracts.Configuration
{
    public static class ServiceHostExtension
    {
        public static void WireDataContractSurrogate(ServiceHost host, IDataContractSurrogate surrogate)
        {
            foreach (var endpoint in host.Description.Endpoints)
            {
                foreach (var operation in endpoint.Contract.Operations)
                {
                    var behavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                    if (behavior == null)
                    {
                        // Mono adds this behaviour only when the host opens.
                        behavior = new DataContractSerializerOperationBehavior(operation);
                        operation.Behaviors.Add(behavior);
                    }
                    behavior.DataContractSurrogate = surrogate;
                }
            }
        }
    }
}
