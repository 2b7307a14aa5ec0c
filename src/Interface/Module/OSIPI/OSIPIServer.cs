/*
 * Adapts a server content object to ILiveValueServerConfiguration. The typed settings cast the
 * wrapped content to OSIPI_SERVER. These are the active flag, update interval, URL, formatting
 * culture, trimming and credentials. When the content is null or of another type, they return
 * null, false or -1. The OCS settings are instead read by property name through TryGetValue, and
 * return null or false when the key is missing. Credentials are taken from ServiceLogin only when
 * it is a BasicAuthServiceLogin.
 */
using System;
using UBIK.Content;
using UBIK.Data.SystemDefinitions;
using UBIK.Kernel;
using UBIK.LiveValues;
using UBIK.Runtime;

// ReSharper disable once CheckNamespace
namespace UBIK.Interface.Module.OSIPI
{
    /// <summary>
    /// A <i>ContentWrapper</i> wrapping OSIPI server instances.
    /// </summary>
    public class OSIPIServer : ContentWrapper, ILiveValueServerConfiguration
    {

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="content">the ContentClass wrapped by instances of OSIPIServer.</param>
        public OSIPIServer(ContentClass content) : base(content)
        {
        }

        /// <summary>
        /// Looks up by OSIPiServerMetaClass.UID, which OSIPiServerMetaClass440 shares.
        /// </summary>
        public static MetaClass ServerMetaClass(UBIKEnvironment environment)
        {
            return environment.UBIKDataFactory().MetaClass(OSIPiServerMetaClass.UID);
        }

        #region implementation of ILiveValueServerConfiguration

        /// <summary>
        /// check if a ContentClass instance can be wrapped to an OSIPIServer instance.
        /// </summary>
        /// <param name="content">a ContentClass instance</param>
        /// <returns>true if @content@ can be wrapped to an OSIPI server, false otherwise</returns>
        protected override bool IsValidInstance(ContentClass content)
        {
            // Accepts any non-null content without checking its type. That is why every typed
            // getter below casts with as and falls back to a default.
            return content != null;
        }


        /// <see cref="ILiveValueServerConfiguration.UID"/>
        public Guid UID => base.WrappedContent.UID;

        /// <see cref="ILiveValueServerConfiguration.Name"/>
        public string Name => (WrappedContent == null) ? null : WrappedContent.Name;

        /// <see cref="ILiveValueServerConfiguration.LoginName"/>
        public string LoginName
        {
            get
            {
                if (WrappedContent != null)
                {
                    // The as-cast gives null for content that is not an OSIPI_SERVER, which leads
                    // to the null return below instead of an exception.
                    var server = WrappedContent as OSIPI_SERVER;
                    if (server != null)
                    {
                        // Any login type other than BasicAuthServiceLogin casts to null, and ?.
                        // then yields null.
                        return (server.ServiceLogin as BasicAuthServiceLogin)?.UserName;
                    }
                }
                return null;
            }
        }

        internal string PasswordPlainText
        {
            get
            {
                if (WrappedContent != null)
                {
                    var server = WrappedContent as OSIPI_SERVER;
                    if (server != null)
                    {
                        // Unlike Password, this returns the result of GetDecryptedPassword().
                        // Being internal, it is reachable only inside this assembly.
                        return (server.ServiceLogin as BasicAuthServiceLogin)?.GetDecryptedPassword();
                    }
                }
                return null;
            }
        }

        /// <see cref="ILiveValueServerConfiguration.Password"/>
        public string Password
        {
            get
            {
                if (WrappedContent != null)
                {
                    var server = WrappedContent as OSIPI_SERVER;
                    if (server != null)
                    {
                        // Returns the login's Password property as it stands, with no decryption
                        // step.
                        return (server.ServiceLogin as BasicAuthServiceLogin)?.Password;
                    }
                }
                return null;
            }
        }

        /// <see cref="ILiveValueServerConfiguration.Active"/>
        public bool Active
        {
            get
            {
                if (WrappedContent != null)
                {
                    var server = WrappedContent as OSIPI_SERVER;
                    if (server != null)
                    {
                        // Content that is not an OSIPI_SERVER falls through to false, so the
                        // server counts as inactive.
                        return server.ACTIVE;
                    }
                }
                return false;
            }
        }

        /// <see cref="ILiveValueServerConfiguration.UpdateInterval"/>
        public int UpdateInterval
        {
            get
            {
                if (WrappedContent != null)
                {
                    var server = WrappedContent as OSIPI_SERVER;
                    if (server != null)
                    {
                        return server.UPDATE_INTERVAL;
                    }
                }
                // -1 signals that no interval could be read, so callers must handle a negative
                // value.
                return -1;
            }
        }

        /// <see cref="ILiveValueServerConfiguration.FormattingCulture"/>
        public string FormattingCulture
        {
            get
            {
                if (WrappedContent != null)
                {
                    var server = WrappedContent as OSIPI_SERVER;
                    if (server != null)
                    {
                        // Null both when the content is not an OSIPI_SERVER and when the property
                        // is unset.
                        return server.FORMATTING_CULTURE;
                    }
                }
                return null;
            }
        }

        /// <see cref="ILiveValueServerConfiguration.TrimLeadingZeroes"/>
        public bool TrimLeadingZeroes
        {
            get
            {
                if (WrappedContent != null)
                {
                    var server = WrappedContent as OSIPI_SERVER;
                    if (server != null)
                    {
                        // False both when the content is not an OSIPI_SERVER and when the property
                        // is unset.
                        return server.TRIM_LEADING_ZEROES;
                    }
                }
                return false;
            }
        }

        /// <see cref="ILiveValueServerConfiguration.OpcUaMessageSecurity"/>
        public int OpcUaMessageSecurity
        {
            // A fixed 0, whatever the wrapped content holds.
            get { return 0;
            }
        }

        /// <see cref="ILiveValueServerConfiguration.WebApiUrl"/>
        public string WebApiUrl {
            get
            {
                if (WrappedContent != null)
                {
                    var server = WrappedContent as OSIPI_SERVER;
                    if (server != null)
                    {
                        // The endpoint comes from the URL property of OSIPI_SERVER.
                        return server.URL;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// When true, the OCS API is used.
        /// </summary>
        public bool UseOcs {
            get
            {
                // Read by the key "USE_OCS" instead of a typed property, so it works for any
                // content that carries that key. A missing key gives false.
                if (WrappedContent != null && (WrappedContent.TryGetValue("USE_OCS", out bool useOcs)))
                {
                    return useOcs;
                }
                return false;
            }
        }

        /// <summary>
        /// Tenant identifier for the OCS API (TENANT_ID).
        /// </summary>
        public string TenantId {
            // TENANT_ID and the other OCS strings below all follow one pattern: the stored string
            // if the key exists, otherwise null.
            get { if (WrappedContent != null && (WrappedContent.TryGetValue("TENANT_ID", out string val)))
                return val;
                return null;
            }
        }

        /// <summary>
        /// Application id for the OCS API (CLIENT_ID).
        /// </summary>
        public string ClientId {
            get { if (WrappedContent != null && (WrappedContent.TryGetValue("CLIENT_ID", out string val)))
                return val;
                return null;
            }
        }

        /// <summary>
        /// Security credential for the OCS API (CLIENT_SECRET).
        /// </summary>
        public string ClientSecret {
            // The secret is returned exactly as stored. There is no decryption step here, unlike
            // PasswordPlainText.
            get { if (WrappedContent != null && (WrappedContent.TryGetValue("CLIENT_SECRET", out string val)))
                    return val;
                return null;
            }
        }

        /// <summary>
        /// URI resource for the OCS API (RESOURCE_URI).
        /// </summary>
        public string ResourceUri {
            get { if (WrappedContent != null && (WrappedContent.TryGetValue("RESOURCE_URI", out string val)))
                return val;
                return null;
            }
        }

        /// <summary>
        /// API version used for the OCS API (API_VERSION).
        /// </summary>
        public string ApiVersion {
            get { if (WrappedContent != null && (WrappedContent.TryGetValue("API_VERSION", out string val)))
                return val;
                return null;
            }
        }

        /// <summary>
        /// Namespace of the OCS API (OCS_NAMESPACE).
        /// </summary>
        public string OcsNamespace {
            get { if (WrappedContent != null && (WrappedContent.TryGetValue("OCS_NAMESPACE", out string val)))
                return val;
                return null;
            }
        }


        #endregion
    }
}
