using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UBIK.Kernel;

namespace UBIK.Interface.Module.OSIPI.OCS
{
    /// <summary>
    /// Wraps up the OCS (in a stateless manner) and advertises an 
    /// API that takes in client parameters and outputs the resultant values.
    /// </summary>
    public partial class OcsService
    {
        #region Constants

        /// <summary>
        /// Appended to Resource as is, so a Resource ending in "/" yields a double slash before
        /// "identity".
        /// </summary>
        public const string OpenIdConfigEndpoint = "/identity/.well-known/openid-configuration";

        #endregion

        #region Public Properties

        /// <summary>
        /// Base URL of the OCS resource
        /// </summary>
        public string Resource { get; private set; }

        /// <summary>
        /// The Id of the Tenant used by the Service
        /// </summary>
        public string TenantId { get; private set; }

        /// <summary>
        /// The Id of the client using the OCS
        /// </summary>
        public string ClientId { get; private set; }

        /// <summary>
        /// The shared client key
        /// </summary>
        public string ClientKey { get; private set; }

        /// <summary>
        /// The version of the API to use
        /// </summary>
        public string ApiVersion { get; private set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// The token, its type and the validity flag persist across calls on one instance. The
        /// first service call or a 401 triggers sign-in again.
        /// </summary>
        private string token;
        /// <summary>
        /// Cleared only in callOcsMethod after a 401. The next read of Token then fetches a new
        /// one.
        /// </summary>
        private bool isTokenValid;
        /// <summary>
        /// Set by getToken as a side effect and put in front of the token in the Authorization
        /// header, e.g. "Bearer &lt;token&gt;".
        /// </summary>
        private string tokenType;
        /// <summary>
        /// The OCS API token, when first requested will be fetched and stored for reuse, 
        /// incase token expires, update with a newly fetched one.
        /// </summary>
        private string Token
        {
            get
            {
                // Fetches when nothing is stored yet or the token was marked invalid. Otherwise
                // the cached value is returned without any network call.
                if (string.IsNullOrEmpty(token) || !isTokenValid)
                {
                    // On failure token keeps its previous value, which is null before the first
                    // success.
                    if (authenticate(out string t))
                    {
                        token = t;
                        isTokenValid = true;
                    }
                    else
                        UBIKKernel.LogError(
                            LogCodes.ERR_AUTHENTICATE_TOKEN, this, MethodBase.GetCurrentMethod(), "Couldn't fetch token :-( ");
                }
                return token;
            }
        }

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Creates a new instance of the ocs wrapper.
        /// </summary>
        /// <param name="resource">Base URL of the OCS resource</param>
        /// <param name="tenantId">The Id of the Tenant used by the Service</param>
        /// <param name="clientId">The Id of the client using the OCS</param>
        /// <param name="clientKey">The shared client key</param>
        /// <param name="apiVersion">The version of the API to use</param>
        public OcsService(string resource, string tenantId, string clientId, string clientKey, string apiVersion)
        {
            // Only stores the settings. No request is made until the first service call.
            Resource = resource;
            TenantId = tenantId;
            ClientId = clientId;
            ClientKey = clientKey;
            ApiVersion = apiVersion;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the requested stream meta for the given service parameters
        /// </summary>
        /// <param name="parameter">Service call parameter</param>
        /// <param name="returnValue">Service call returned value</param>
        /// <returns>If the call was successful</returns>
        public bool GetStreamsMeta(GetStreamsMetaParameter parameter, out GetStreamsMetaReturn returnValue)
        {
            // The cast gives null when the delegate left no GetStreamsMetaReturn in mr.
            bool ret = callOcsMethod(getStreamsMeta, parameter, out IMethodReturn mr);
            returnValue = mr as GetStreamsMetaReturn;
            return ret;
        }

        /// <summary>
        /// Returns the requested latest value for the given service parameters
        /// </summary>
        /// <param name="parameter">Service call parameter</param>
        /// <param name="returnValue">Service call returned value</param>
        /// <returns>If the call was successful</returns>
        public bool GetLatestValue(GetLatestValueParameter parameter, out GetLatestValueReturn returnValue)
        {
            bool ret = callOcsMethod(getLatestValue, parameter, out IMethodReturn mr);
            returnValue = mr as GetLatestValueReturn;
            return ret;
        }

        /// <summary>
        /// Returns the requested stream meta-data for the given service parameters
        /// </summary>
        /// <param name="parameter">Service call parameter</param>
        /// <param name="returnValue">Service call returned value</param>
        /// <returns>If the call was successfulf</returns>
        public bool GetStreamMetaData(GetStreamMetaDataParameter parameter, out GetStreamMetaDataReturn returnValue)
        {
            bool ret = callOcsMethod(getStreamMetaData, parameter, out IMethodReturn mr);
            returnValue = mr as GetStreamMetaDataReturn;
            return ret;
        }
        #endregion



        #region Private Methofs

        /// <summary>
        /// Runs the delegate once. If a WebException whose message contains "401" escapes, the
        /// token is marked invalid and the delegate runs exactly once more, which re-authenticates
        /// through Token. The delegate's own result is returned; a second failure of any kind is
        /// logged and returns false.
        /// </summary>
        private bool callOcsMethod(MyDelegate<IMethodParameter, IMethodReturn> method, IMethodParameter parameter, out IMethodReturn returnvalue)
        {
            returnvalue = null;
            try
            {
                return method.Invoke(parameter, out returnvalue);
            }
            catch (WebException e) when (e.Message.Contains("401"))
            {
                // Must come before the retry, or Token would hand back the same cached value.
                isTokenValid = false;
                try
                {
                    return method.Invoke(parameter, out returnvalue);
                }
                catch (Exception ex) { UBIKKernel.LogException(LogCodes.EXC_CALL_OCS_METHOD_AGAIN, this, ex); }
            }
            catch (Exception e) { UBIKKernel.LogException(LogCodes.EXC_CALL_OCS_METHOD, this, e); }
            return false;
        }
        private bool getLatestValue(IMethodParameter parameter, out IMethodReturn outvalue)
        {
            // Starts with an empty return object, so a wrong parameter type or an empty body
            // leaves Reading null and returns false.
            outvalue = new GetLatestValueReturn();

            if (parameter is GetLatestValueParameter tmp)
            {
                try
                {
                    WebRequest req = WebRequest.Create($@"{Resource}/api/{ApiVersion}/Tenants/{TenantId}/Namespaces/{tmp.Namespace}/Streams/{tmp.StreamId}/Data/Last");
                    req.PreAuthenticate = true;
                    // Token has to be read before the header is built, because fetching a new
                    // token is what sets tokenType.
                    string tkn = Token;
                    req.Headers.Add("Authorization", $@"{tokenType} {tkn}");
                    WebResponse response = req.GetResponse();
                    string json = null;
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        json = reader.ReadToEnd();
                    }
                    // A blank body counts as no reading and returns false.
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        var rdg = JsonConvert.DeserializeObject<OcsReading>(json);
                        outvalue = new GetLatestValueReturn() { Reading = rdg };
                        return true;
                    }
                }
                // A 401 is left to callOcsMethod, which signs in again and retries.
                catch (Exception e) when (!(e is WebException && e.Message.Contains("401"))) { UBIKKernel.LogException(LogCodes.EXC_GET_LATEST_VALUE, this, e); }
            }
            return false;
        }
        private bool getStreamsMeta(IMethodParameter parameter, out IMethodReturn outvalue)
        {
            // Starts with an empty return object; Streams stays null unless a non-blank body is
            // parsed.
            outvalue = new GetStreamsMetaReturn();

            if (parameter is GetStreamsMetaParameter tmp)
            {
                try
                {
                    WebRequest req = WebRequest.Create($@"{Resource}/api/{ApiVersion}/Tenants/{TenantId}/Namespaces/{tmp.Namespace}/Streams");
                    req.PreAuthenticate = true;
                    string tkn = Token;
                    req.Headers.Add("Authorization", $@"{tokenType} {tkn}");
                    WebResponse response = req.GetResponse();
                    string json = null;
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        json = reader.ReadToEnd();
                    }
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        var strms = JsonConvert.DeserializeObject<IEnumerable<OcsStream>>(json);
                        outvalue = new GetStreamsMetaReturn() { Streams = strms };
                    }
                    // Returns true even for a blank body; Streams is then null.
                    return true;
                }
                catch (Exception e) when (!(e is WebException && e.Message.Contains("401"))) { UBIKKernel.LogException(LogCodes.EXC_GET_STREAMS_META, this, e); }
            }
            return false;
        }
        private bool getStreamMetaData(IMethodParameter parameter, out IMethodReturn outvalue)
        {
            // Returns false with an empty return object when the parameter is of another type.
            outvalue = new GetStreamMetaDataReturn();

            if (parameter is GetStreamMetaDataParameter tmp)
            {
                WebRequest req = WebRequest.Create($@"{Resource}/api/{ApiVersion}/Tenants/{TenantId}/Namespaces/{tmp.Namespace}/Streams/{tmp.StreamId}/MetaData");
                req.PreAuthenticate = true;
                // Read before the header line for the same reason as in getLatestValue: it may set
                // tokenType.
                string tkn = Token;
                req.Headers.Add("Authorization", $@"{tokenType} {tkn}");
                WebResponse response = req.GetResponse();
                string json = null;
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    json = reader.ReadToEnd();
                }
                if (!string.IsNullOrWhiteSpace(json))
                {
                    var tmd = JsonConvert.DeserializeObject<OcsStreamMetaData>(json);
                    outvalue = new GetStreamMetaDataReturn() { EngineeringUnits = tmd.EngUnits };
                }
                // True even when the body is blank; EngineeringUnits then stays null.
                return true;
            }
            return false;
        }
        private bool authenticate(out string token)
        {
            token = null;
            // Discovery runs first, because the token endpoint comes from the discovery document
            // and not from a fixed path.
            if (getOpenIdConfig(out string auth_uri) && getToken(auth_uri, out token))
            {
                return true;
            }
            return false;
        }

        private bool getOpenIdConfig(out string authUri)
        {
            authUri = null;
            try
            {
                // Unauthenticated GET of the OpenID discovery document under Resource.
                WebRequest req = WebRequest.Create($@"{Resource}{OpenIdConfigEndpoint}");
                WebResponse response = req.GetResponse();
                string responseText = null;
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    responseText = reader.ReadToEnd();
                }
                if (!string.IsNullOrWhiteSpace(responseText))
                {
                    JObject authObj = JObject.Parse(responseText);
                    // A missing "token_endpoint" key gives null here while the method still
                    // returns true.
                    authUri = (string)authObj["token_endpoint"];
                    return true;
                }
            }
            catch (Exception e) { UBIKKernel.LogException(LogCodes.EXC_GET_OPEN_ID_CONFIG, this, e); }
            return false;
        }

        private bool getToken(string authUri, out string token)
        {
            token = null;
            try
            {
                WebRequest req = WebRequest.Create(authUri);
                // Client-credentials grant: the id and key go URL-encoded in a form-encoded POST
                // body with scope "ocsapi".
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                using (StreamWriter swt = new StreamWriter(req.GetRequestStream()))
                {
                    swt.Write($@"grant_type=client_credentials&scope=ocsapi&client_id={Uri.EscapeDataString(ClientId)}&client_secret={Uri.EscapeDataString(ClientKey)}");
                }
                WebResponse response = req.GetResponse();
                string responseText = null;
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    responseText = reader.ReadToEnd();
                }
                if (!string.IsNullOrWhiteSpace(responseText))
                {
                    JObject authObj = JObject.Parse(responseText);
                    token = (string)authObj["access_token"];
                    // Stored on the instance and used by every later request header until the next
                    // sign-in.
                    tokenType = (string)authObj["token_type"];
                    return true;
                }
            }
            catch (Exception e) { UBIKKernel.LogException(LogCodes.EXC_GET_TOKEN, this, e); }
            return false;
        }

        #endregion

        #region delegates
        /// <summary>
        /// Shared shape of the private request methods, so callOcsMethod can run and retry any of
        /// them the same way.
        /// </summary>
        public delegate bool MyDelegate<T, U>(T input, out U output) where T : IMethodParameter where U : IMethodReturn;
        #endregion

        #region Illustration
        public class GetStreamsMetaParameter : IMethodParameter
        {
            public string Namespace { get; set; }
        }
        public class GetStreamsMetaReturn : IMethodReturn
        {
            public IEnumerable<OcsStream> Streams { get; set; }
        }

        public class GetLatestValueParameter : IMethodParameter
        {
            public string Namespace { get; set; }
            public string StreamId { get; set; }
        }
        public class GetLatestValueReturn : IMethodReturn
        {
            public OcsReading Reading { get; set; }
        }

        public class GetStreamMetaDataParameter : IMethodParameter
        {
            public string Namespace { get; set; }
            public string StreamId { get; set; }
        }
        public class GetStreamMetaDataReturn : IMethodReturn
        {
            public string EngineeringUnits { get; set; }
        }
        #endregion
    }
}
