/*
 * Defines a WCF service contract with one operation that saves a list of source-to-destination
 * audio mappings and one that returns it. The data contract classes below carry that list through
 * DataContractSerializer, in the order it was given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Atlas.SoftwareConfiguration.Services.Contracts
{
    [ServiceContract]
    public interface IAudioMappingConfigurationData
    {
        [OperationContract]
        void SaveAudioMappingConfigurationData(AudioMappingConfigurationData mappingData);

        [OperationContract]
        AudioMappingConfigurationData RetrieveAudioMappingConfigurationData();
    }

    /// <summary>
    /// The audio mapping configuration saved to audioMapping.xml and sent over the service.
    /// </summary>
    [DataContract]
    public class AudioMappingConfigurationData
    {
        /// <summary>
        /// This may be null. The tests save a null configuration and expect to get back a
        /// configuration whose list is still null.
        /// </summary>
        [DataMember]
        public List<AudioMapping> Mappings { get; set; }
    }

    [DataContract]
    public class AudioMapping
    {
        [DataMember]
        public string Source { get; set; }

        [DataMember]
        public string Destination { get; set; }
    }
}
