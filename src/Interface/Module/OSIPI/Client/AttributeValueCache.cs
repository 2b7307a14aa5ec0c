/*
 * Looks up PI attributes by path on a web API and reads their current values, mapping the JSON
 * replies into AttributeModel and the generic AttributeValue<T> with Newtonsoft. The constructor
 * picks one of three authentication schemes and keeps a single HttpClient for every request.
 * TryGetAttributeValueByName first resolves the attribute through TryGetAttributeByName, which
 * answers repeat lookups from an in-memory dictionary keyed by full path. It then follows the
 * attribute's Value link with a second request. Both methods block on the async calls, catch and
 * log exceptions, and report failure through a false return rather than throwing.
 */
namespace UBIK.Interface.Module.OSIPI.Client
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Text;

    using UBIK.Kernel;

    using Newtonsoft.Json;

    /// <summary>
    /// Target of a value reply: T is chosen by the caller and must fit the JSON Value, while the
    /// boolean flags carry the quality bits sent alongside it.
    /// </summary>
    public class AttributeValue<T>
    {
        public DateTime Timestamp { get; set; }

        public T Value { get; set; }

        public string UnitsAbbreviation { get; set; }

        public bool Good { get; set; }

        public bool Questionable { get; set; }

        public bool Substituted { get; set; }

        public bool Annotated { get; set; }
    }

    public class PiWebApiAttributeClient
    {
        #region Members

        private HttpClient client;

        /// <summary>
        /// Keyed by the full "\\server\name" path built in TryGetAttributeByName; an entry is added
        /// only after a reply whose Links.Value is non-empty, so failed lookups are sent again on
        /// the next call.
        /// </summary>
        private Dictionary<string, AttributeModel> cache;

        #endregion

        #region Public Properties

        public string ServerName { get; private set; }

        public string UrlPiWebApiEndpoint { get; private set; }

        #endregion

        #region Public Constructor

        public PiWebApiAttributeClient(string serverName, string urlPiWebApiEndpoint, string loginname, string password)
        {
            this.ServerName = serverName;
            this.UrlPiWebApiEndpoint = urlPiWebApiEndpoint.EndsWith("/") ? urlPiWebApiEndpoint : urlPiWebApiEndpoint + "/";

            // Both blank selects the process's Windows credentials, and a password with no login
            // name is sent as a "keyID" header; any other combination, including a login with a
            // blank password, falls through to basic authentication.
            if(string.IsNullOrWhiteSpace(loginname) && string.IsNullOrWhiteSpace(password))
            {
                // default use windows credential
                var handler = new HttpClientHandler { UseDefaultCredentials = true };
                this.client = new HttpClient(handler);
            }
            else if(string.IsNullOrWhiteSpace(loginname) && !string.IsNullOrWhiteSpace(password))
            {
                this.client = new HttpClient();
                this.client.DefaultRequestHeaders.Add("keyID", password);
            }
            else
            {
                // use basic authentication
                this.client = new HttpClient();
                // The header value is Base64 of the ASCII bytes of "login:password", so login
                // "user" with password "pw" encodes "user:pw"; characters outside ASCII become '?'
                // under ASCIIEncoding.
                this.client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(loginname + ":" + password)));
            }

            this.cache = new Dictionary<string, AttributeModel>();
        }

        /// <summary>
        /// Delegates with a null login, so a non-blank secret takes the keyID branch and a blank
        /// one takes Windows credentials.
        /// </summary>
        public PiWebApiAttributeClient(string serverName, string urlPiWebApiEndpoint, string secret)
            : this(serverName, urlPiWebApiEndpoint, null, secret)
        {

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Tries to get a datapoint in general by name and converts it to the generic <syntax>AttributeModel</syntax>
        /// </summary>
        public bool TryGetAttributeByName<T>(string name, out AttributeModel attribute)
        {
            attribute = null;

            try
            {
                // For server "SRV" and name "Tag1" the path is \\SRV\Tag1; it is escaped whole
                // below, so the request carries path=%5C%5CSRV%5CTag1.
                var path = "\\\\" + this.ServerName + "\\" + name;

                if(this.cache.ContainsKey(path))
                {
                    attribute = this.cache[path];
                    return true;
                }

                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, this.UrlPiWebApiEndpoint + "attributes?path=" + Uri.EscapeDataString(path));
                // .Result blocks the calling thread until the reply arrives.
                var response = this.client.SendAsync(requestMessage).Result;

                if(response != null && response.IsSuccessStatusCode)
                {
                    string result = response.Content.ReadAsStringAsync().Result;

                    if(!string.IsNullOrEmpty(result))
                    {
                        var attr = JsonConvert.DeserializeObject<AttributeModel>(result);
                        // An attribute without a Value link cannot be read later, so it is neither
                        // cached nor reported as found.
                        if(!string.IsNullOrEmpty(attr?.Links?.Value))
                        {
                            this.cache.Add(path, attr);
                            attribute = attr;

                            return true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                UBIKKernel.LogException(LogCodes.EXC_TRY_GET_ATR_BY_NAME, this, ex);
            }

            return false;
        }

        /// <summary>
        /// Tries to get a datapoint in general by name and converts it to the generic <syntax>AttributeModel</syntax>
        /// </summary>
        public bool TryGetAttributeValueByName<T>(string name, out AttributeModel attribute, out AttributeValue<T> piValue, out T value)
        {
            piValue = null;
            value = default(T);
            attribute = null;

            try
            {
                // Goes through the cache, so for a path already resolved only the value request is
                // sent.
                if(this.TryGetAttributeByName<T>(name, out attribute))
                {
                    if(attribute != null && !string.IsNullOrEmpty(attribute.Links?.Value))
                    {
                        // The Value link from the attribute reply is an absolute URL and is
                        // requested as-is, not joined with UrlPiWebApiEndpoint.
                        HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, attribute.Links.Value);
                        var response = this.client.SendAsync(requestMessage).Result;

                        if(response != null && response.IsSuccessStatusCode)
                        {
                            var result = response.Content.ReadAsStringAsync().Result;

                            AttributeDataTypes type;
                            // attribute.Type must name an AttributeDataTypes member for
                            // Enum.TryParse; an unparsable type or an empty body returns false
                            // without logging.
                            if(!string.IsNullOrEmpty(result) && Enum.TryParse(attribute.Type, out type))
                            {
                                switch(type)
                                {
                                    // Only these five boolean and numeric types are deserialized;
                                    // Newtonsoft converts the reply's Value into T, and a mismatch
                                    // it cannot convert throws and is logged by the catch below.
                                    case AttributeDataTypes.Boolean:
                                    case AttributeDataTypes.Int16:
                                    case AttributeDataTypes.Int32:
                                    case AttributeDataTypes.Single:
                                    case AttributeDataTypes.Double:

                                        piValue = JsonConvert.DeserializeObject<AttributeValue<T>>(result);
                                        value = piValue.Value;

                                        return true;

                                    default:
                                        // Any other type is logged and the method returns false
                                        // with value and piValue still at their defaults.
                                        UBIKKernel.LogInformation(MethodBase.GetCurrentMethod(), LogCodes.INF_TRY_GET_DP_BY_NAME, $"The type {type} is not supported", this);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                UBIKKernel.LogException(LogCodes.EXC_TRY_GET_ATR_VAL_BY_NAME, this, ex);
            }

            return false;
        }

        #endregion
    }
}
