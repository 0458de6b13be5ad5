/*
 * Hosts a WCF service that saves and returns one audio mapping configuration as an XML file in a
 * fixed folder. The MEF-exported plugin builds a single configurator object, wraps it in a
 * ServiceHost with a data contract surrogate wired in, and opens it in Initialize, while
 * UnInitialize closes the host or aborts it. The configurator makes sure the folder exists when it
 * is constructed. Save overwrites the file with the whole configuration, and retrieve reads it
 * back or hands out an empty configuration when nothing has been saved.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using System.ServiceModel;
using System.Xml.Serialization;
using Atlas.Infrastructure.Common;
using Atlas.Service.Contracts.Configuration;
using Atlas.Service.Contracts.Serialization;
using Atlas.SoftwareConfiguration.DataServer.Shared;
using Atlas.SoftwareConfiguration.Services.Contracts;

namespace Atlas.SoftwareConfiguration.Services
{
    [Export(typeof(IDataPlugin))]
    public class K2AudioMappingConfigServicePlugin : IDataPlugin
    {
        #region IDataPlugin Interface Members

        public bool Initialize()
        {
            var ret = true;

            try
            {
                LoggerHelper.WriteMessage("@ENTRY" + "Initializing K2AudioMappingConfig service.", EventSeverity.Info);

                _svcInstance = new K2AudioMappingConfigurator();
                // Passing an already built instance to ServiceHost requires the service class to
                // use InstanceContextMode.Single, which the attribute on
                // K2AudioMappingConfigurator supplies.
                _svcHost = new ServiceHost(_svcInstance);

                var enumConvertFix = new StringifiedEnumDataContractSurrogate(true);
                // The surrogate has to be wired in before Open, because the host builds its
                // runtime from the service description when it opens.
                ServiceHostExtension.WireDataContractSurrogate(_svcHost, enumConvertFix);

                _svcHost.Open();
                LoggerHelper.WriteDebugMessage("K2AudioMappingConfig service host open.");
            }
            catch (Exception ex)
            {
                LoggerHelper.WriteMessage("Initialize K2AudioMappingConfig service failed. Error: " + ex.Message, EventSeverity.Emergency);
                ret = false;
            }
            finally
            {
                LoggerHelper.WriteMessage("@EXIT", EventSeverity.Info);
            }

            return ret;
        }

        /// <summary>
        /// Close waits for a graceful shutdown and can throw, for example on a faulted host; in
        /// that case Abort tears the host down at once.
        /// </summary>
        public void UnInitialize()
        {
            try
            {
                if (_svcHost != null)
                    _svcHost.Close();
            }
            catch (Exception)
            {
                _svcHost.Abort();
            }
        }

        #endregion IDataPlugin Interface Members

        /// <summary>
        /// Stays null until Initialize runs, and is already set even if Open then fails.
        /// </summary>
        ServiceHost _svcHost;
        K2AudioMappingConfigurator _svcInstance;
    }


    /// <summary>
    /// A single shared instance serves every client call, so all saves and reads go through this
    /// object and the same file.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class K2AudioMappingConfigurator : IAudioMappingConfigurationData
    {
        private const string _audioMappingConfigLocation = @"C:\profile\config";
        private const string _audioMappingConfigFileName = @"audioMapping.xml";

        public K2AudioMappingConfigurator()
        {
            Initialize();
        }

        /// <summary>
        /// Failures are only logged, so the object is still constructed and later file operations
        /// fail on their own.
        /// </summary>
        private void Initialize()
        {
            try
            {
                if (false == Directory.Exists(_audioMappingConfigLocation))
                {
                    Directory.CreateDirectory(_audioMappingConfigLocation);
                }
            }
            catch (IOException ioEx)
            {
                LoggerHelper.WriteMessage("Create audio mapping folder failed" + ioEx.Message, EventSeverity.Error);
            }
            catch (UnauthorizedAccessException urEx)
            {
                LoggerHelper.WriteMessage("Create audio mapping folder failed" + urEx.Message, EventSeverity.Error);
            }
            catch (Exception ex)
            {
                LoggerHelper.WriteMessage("Create audio mapping folder failed. General exception" + ex.Message, EventSeverity.Error);
            }
        }

        public void SaveAudioMappingConfigurationData(AudioMappingConfigurationData mappingData)
        {
            // Joins the two constants into C:\profile\config\audioMapping.xml; retrieve builds the
            // same path.
            string fileLocation = string.Format("{0}\\{1}", _audioMappingConfigLocation, _audioMappingConfigFileName);

            try
            {
                // FileMode.Create truncates an existing file, so each save replaces the entire
                // stored configuration.
                using (FileStream fileStream = new FileStream(fileLocation, FileMode.Create))
                {
                    //create namespace to generate no namespaces
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    // Mapping the empty prefix to the empty namespace keeps the xsi and xsd
                    // declarations out of the root element.
                    ns.Add("", "");
                    XmlSerializer serializer = new XmlSerializer(typeof(AudioMappingConfigurationData));
                    serializer.Serialize(fileStream, mappingData, ns);
                }
            }
            catch (SecurityException securityEx)
            {
                // Only this exception and SerializationException are logged and swallowed; any
                // other exception reaches the caller.
                LoggerHelper.WriteMessage("Audio Mapping Save-Security Exception" + securityEx.Message, EventSeverity.Error);
            }
            catch (SerializationException serEx)
            {
                LoggerHelper.WriteMessage("Audio Mapping Save-Serialization Exception" + serEx.Message, EventSeverity.Error);
            }
        }

        #region IAudioMappingConfigurationData Members

        public AudioMappingConfigurationData RetrieveAudioMappingConfigurationData()
        {
            string fileLocation = string.Format("{0}\\{1}", _audioMappingConfigLocation, _audioMappingConfigFileName);
            AudioMappingConfigurationData mappingData = null;

            try
            {
                // FileMode.Open throws FileNotFoundException when nothing exists yet, which the
                // catch below turns into an empty configuration.
                using (FileStream fileStream = new FileStream(fileLocation, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(AudioMappingConfigurationData));
                    mappingData = (AudioMappingConfigurationData)serializer.Deserialize(fileStream);
                }

                // This replacement happens after a successful read; a missing file gets one in
                // its catch. After a SecurityException, the method returns null.
                if (null == mappingData)
                {
                    mappingData = new AudioMappingConfigurationData();
                }
            }
            catch (FileNotFoundException)
            {
                // Nothing has been saved yet.
                mappingData = new AudioMappingConfigurationData();
            }
            catch (SecurityException securityEx)
            {
                LoggerHelper.WriteMessage("Audio Mapping Get-Security Exception" + securityEx.Message, EventSeverity.Error);
            }

            // Exceptions other than the two caught ones, such as malformed XML from Deserialize,
            // propagate instead of returning a value.
            return mappingData;
        }

        #endregion
    }
}
