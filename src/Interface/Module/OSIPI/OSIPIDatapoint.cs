using System;
using System.Runtime.InteropServices;
using UBIK.Content;
using UBIK.Data.SystemDefinitions;
using UBIK.Kernel;
using UBIK.LiveValues;


namespace UBIK.Interface.Module.OSIPI
{
    /// <summary>
    /// An <i>IDataPointConfiguration</i> representing an OSIPI datapoint
    /// </summary>
    public class OSIPIDatapoint : ContentWrapper, IDataPointConfiguration
    {

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="content">the <i>ContentClass</i> wrapped by instances of <i>OSIPIDatapoint</i></param>
        public OSIPIDatapoint(ContentClass content)
            : base(content)
        {
        }

        /// <summary>
        /// The OSIPI datapoint class' unique ID.
        /// </summary>
        internal static readonly Guid _GUID_OSIPIDATAPOINT = OSIPiDataPointMetaClass.UID;

        /// <summary>
        /// Retrieves the meta class of the datapoint.
        /// </summary>
        /// <remarks>
        /// It is intended to be used by persistor implementations only.
        /// </remarks>
        public static MetaClass DataPointMetaClass(UBIKEnvironment environment)
        {
            // Resolved on each call through the factory; this is not cached.
            return environment.UBIKDataFactory().MetaClass(_GUID_OSIPIDATAPOINT);
        }

        /// <summary>
        /// check if a given <i>ContentClass</i> instance can be wrapped to an <i>OSIPIDatapoint</i> instance.
        /// </summary>
        /// <param name="content">a <i>ContentClass</i> instance</param>
        /// <returns><i>true</i> if <i>content</i> can be wrapped to an OSIPI datapoint, <i>false</i> otherwise</returns>
        protected override bool IsValidInstance(ContentClass content)
        {
            // Any non-null content is accepted; the meta class is not checked.
            return content != null;
        }

        /// <summary>
        /// Throws if no content is wrapped, unlike the other members, which return defaults.
        /// </summary>
        public Guid UID => base.WrappedContent.UID;

        public Guid Server
        {
            get
            {
                Guid? serverUid;
                // A missing link gives Guid.Empty, so callers must treat Empty as no server.
                if ((WrappedContent != null) && (WrappedContent.TryGetValue(OSIPiMetaProperties.PROPERTY_NAME_LK_OSIPI_SERVER, out serverUid)) && serverUid != null)
                {
                    return serverUid.Value;
                }
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Always polled, never subscribed.
        /// </summary>
        public bool Subscribe => false;

        public TimeSpan PublishingInterval
        {
            get
            {
                int interval;
                if ((WrappedContent != null) && (WrappedContent.TryGetValue("SUBSCRIBE", out interval)))
                {
                    // The stored value counts milliseconds, so 1000 gives 1 s.
                    return TimeSpan.FromMilliseconds(interval);
                }
                // The default is likewise 1000 ms.
                return TimeSpan.FromMilliseconds(1000);
            }
        }

        public bool AutoRead => true;

        /// <summary>
        /// -1 means no content or no TYPE value.
        /// </summary>
        public int Type => (WrappedContent != null && WrappedContent.TryGetValue("TYPE", out int value)) ? value : -1;

        #region implementation of IDataPointConfiguration

        public string Name => (WrappedContent != null && WrappedContent.TryGetValue("NAME", out string value)) ? value : null;

        public string OcsId => (WrappedContent != null && WrappedContent.TryGetValue("OCS_ID", out string value)) ? value : null;

        public OSIPISources OSIPISource
        {
            get
            {
                int intSource;
                if ((WrappedContent != null) && (WrappedContent.TryGetValue(OSIPiMetaProperties.PROPERTY_NAME_OSIPI_SOURCE, out intSource)))
                {
                    // Cast without range check: an unknown integer gives an undefined enum value.
                    return (OSIPISources)intSource;
                }
                return OSIPISources.Datapoints; // this is the default, if no value set in the Config
            }
        }
        #endregion

        /// <summary>
        /// Alias matching the schema property name.
        /// </summary>
        public OSIPISources OSIPI_SOURCE => OSIPISource;

    }
}
