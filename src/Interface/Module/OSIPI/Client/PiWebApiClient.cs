/*
 * Reads PI data server and point details, current values and trend data from a web API through one
 * WebClient, deserializing the JSON with Newtonsoft into the PiWebApiDataModel types. The
 * constructor sets the endpoint and credentials, then looks up the data server by name, whose
 * WebId the wildcard search needs later. Value and trend reads resolve a point by name through
 * TryGetDataPoint, which caches each resolved point. They then follow the point's Value link or a
 * stream URL built from its WebId, and choose a typed deserialization by the point's PointType.
 * Every request passes through DownloadData under m_cacheLock, and the Try methods catch and log
 * exceptions and signal failure by return value.
 */
namespace UBIK.Interface.Module.OSIPI.Client
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;

    using UBIK.Interface.Module.OSIPI.PiWebApiDataModel;
    using UBIK.Kernel;

    using Newtonsoft.Json;

    #endregion

    /// <summary>
    /// The <syntax>PiWebApiClient</syntax> class provides easy access to time series data services at a PiWebApi service
    /// provider.
    /// </summary>
    public class PiWebApiClient
    {
        #region Public Constructors

        #region Private Constants

        private static readonly string URL_APPENDIX_DATASERVERS = "dataservers";

        /// <summary>
        /// The doubled backslashes in the literal yield "points?path=\\{0}\{1}"; for server "SRV"
        /// and point "Tag 1" the query becomes "points?path=\\SRV\Tag%201" once
        /// TryGetDatapointByName has escaped both parts.
        /// </summary>
        private static readonly string URL_APPENDIX_PATH_POINTS = "points?path=\\\\{0}\\{1}";

        /// <summary>
        /// {0} takes the data server's WebId and {1} the name filter, which is inserted as given.
        /// </summary>
        private static readonly string URL_APPENDIX_FILTER_POINTS = "dataservers/{0}/points?namefilter={1}";

        /// <summary>
        /// {0} is the point's WebId and {1} the caller's time string, inserted as given; the
        /// recorded variant below differs only in the resource segment.
        /// </summary>
        private static readonly string URL_APPENDIX_STREAM_PLOT = "streams/{0}/plot?startTime={1}";

        private static readonly string URL_APPENDIX_STREAM_RECORD = "streams/{0}/recorded?startTime={1}";

        #endregion

        public PiWebApiClient(string serverName, string piWebAPIEndpoint, string loginName, string password)
        {
            this.ServerName = serverName;
            this.URLPiWebApiEndpoint = piWebAPIEndpoint.EndsWith("/") ? piWebAPIEndpoint : piWebAPIEndpoint + "/";

            this.m_webClient = new WebClient();

            // if the fields are left empty use windows authentication
            if(string.IsNullOrWhiteSpace(loginName) && string.IsNullOrWhiteSpace(password))
            {
                // windows credentials
                this.m_webClient.UseDefaultCredentials = true;
            }
            // if only the password is set we assume a valid keyID for data center proxy authentication
            else if(string.IsNullOrWhiteSpace(loginName) && !string.IsNullOrWhiteSpace(password))
            {
                // we assume that the password is a keyid and the loginname can be empty
                this.m_webClient.Headers.Add("keyid", password);
            }
            // else we assume a basic authentication
            else
            {
                // username and password
                var nwc = new NetworkCredential(loginName, password);
                // NetworkCredential is used by WebClient when the server asks for authentication.
                this.m_webClient.Credentials = nwc;
            }

            this.m_datapointCache = new Dictionary<string, Datapoint>();

            // Runs last, once the client and cache exist; m_cacheLock comes from a field
            // initializer, so DownloadData can already lock it. If the lookup fails, m_dataServer
            // stays null and the failure is only logged.
            this.TryGetDataserverByName(this.ServerName, out this.m_dataServer);
        }

        /// <summary>
        /// With a null login, a non-blank secret is sent as a keyid header and a blank one selects
        /// Windows credentials.
        /// </summary>
        public PiWebApiClient(string serverName, string piWebAPIEndpoint, string secret)
            : this(serverName, piWebAPIEndpoint, null, secret)
        {
        }

        #endregion

        #region Public Properties

        public string ServerName { get; private set; }

        public string URLPiWebApiEndpoint { get; private set; }

        /// <summary>
        /// When set, TryGetDatapointByName replaces this prefix in every link of a point reply with
        /// URLPiWebApiEndpoint, so follow-up requests go to the configured endpoint instead of the
        /// address the server wrote into its links.
        /// </summary>
        public string ResponseProxyURL { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Has no out parameter, so it signals failure with null instead of false.
        /// </summary>
        public Dataservers TryGetDataservers()
        {
            try
            {
                string infoString =
                    Encoding.UTF8.GetString(this.DownloadData(this.URLPiWebApiEndpoint + URL_APPENDIX_DATASERVERS));

                return JsonConvert.DeserializeObject<Dataservers>(infoString);
            }
            catch(Exception ex)
            {
                UBIKKernel.LogException(LogCodes.EXC_TRY_GET_DS, this, ex);
                return null;
            }
        }

        public bool TryGetDataserverByName(string name, out Dataserver dataServer)
        {
            dataServer = null;
            try
            {
                // The name is URL-encoded, so names with reserved characters reach the server whole.
                string infoString = Encoding.UTF8.GetString(this.DownloadData(this.URLPiWebApiEndpoint + URL_APPENDIX_DATASERVERS + "?name=" + Uri.EscapeDataString(name)));
                dataServer = JsonConvert.DeserializeObject<Dataserver>(infoString);

                return true;
            }
            catch(Exception ex)
            {
                UBIKKernel.LogException(LogCodes.EXC_TRY_GET_DS_BY_NAME, this, ex);

                return false;
            }
        }

        public bool TryGetDataserverByWebID(string webID, out Dataserver dataServer)
        {
            dataServer = null;
            try
            {
                string infoString =
                    Encoding.UTF8.GetString(
                        this.DownloadData(this.URLPiWebApiEndpoint + URL_APPENDIX_DATASERVERS + "?id=" + webID));
                dataServer = JsonConvert.DeserializeObject<Dataserver>(infoString);

                return true;
            }
            catch(Exception ex)
            {
                UBIKKernel.LogException(LogCodes.EXC_TRY_GET_DS_BY_WEB_ID, this, ex);

                return false;
            }
        }

        public bool TryGetDatapointsByWildcard(string wildcard, out Datapoints dataPoints)
        {
            dataPoints = null;
            try
            {
                string infoString =
                    Encoding.UTF8.GetString(
                        this.DownloadData(
                            this.URLPiWebApiEndpoint
                            + string.Format(URL_APPENDIX_FILTER_POINTS, this.m_dataServer.WebId, wildcard)));

                dataPoints = JsonConvert.DeserializeObject<Datapoints>(infoString);

                return true;
            }
            catch(Exception ex)
            {
                UBIKKernel.LogException(LogCodes.EXC_TRY_GET_DP_BY_WILDCARD, this, ex);

                return false;
            }
        }

        private bool TryGetDatapointByName(string name, out Datapoint dataPoint)
        {
            try
            {
                string infoString = Encoding.UTF8.GetString(this.DownloadData(this.URLPiWebApiEndpoint + string.Format(URL_APPENDIX_PATH_POINTS, Uri.EscapeDataString(this.ServerName), Uri.EscapeDataString(name))));

                dataPoint = JsonConvert.DeserializeObject<Datapoint>(infoString);

                if(!string.IsNullOrEmpty(this.ResponseProxyURL))
                {
                    dataPoint.Links.Attributes = dataPoint.Links.Attributes.Replace(this.ResponseProxyURL, this.URLPiWebApiEndpoint);
                    dataPoint.Links.DataServer = dataPoint.Links.DataServer.Replace(this.ResponseProxyURL, this.URLPiWebApiEndpoint);
                    dataPoint.Links.EndValue = dataPoint.Links.EndValue.Replace(this.ResponseProxyURL, this.URLPiWebApiEndpoint);
                    dataPoint.Links.InterpolatedData = dataPoint.Links.InterpolatedData.Replace(this.ResponseProxyURL, this.URLPiWebApiEndpoint);
                    dataPoint.Links.PlotData = dataPoint.Links.PlotData.Replace(this.ResponseProxyURL, this.URLPiWebApiEndpoint);
                    dataPoint.Links.RecordedData = dataPoint.Links.RecordedData.Replace(this.ResponseProxyURL, this.URLPiWebApiEndpoint);
                    dataPoint.Links.Self = dataPoint.Links.Self.Replace(this.ResponseProxyURL, this.URLPiWebApiEndpoint);
                    dataPoint.Links.SummaryData = dataPoint.Links.SummaryData.Replace(this.ResponseProxyURL, this.URLPiWebApiEndpoint);
                    dataPoint.Links.Value = dataPoint.Links.Value.Replace(this.ResponseProxyURL, this.URLPiWebApiEndpoint);
                }

                return true;
            }
            catch(Exception ex)
            {
                UBIKKernel.LogException(LogCodes.EXC_TRY_GET_DP_BY_NAME, this, ex);
                dataPoint = null;

                return false;
            }
        }

        public bool TryGetDatapointValueByName<T>(string name, out T value, out string unit, out int displayDigits)
        {
            // The discard drops the raw Value object; the overload with five out parameters does
            // all the work.
            return this.TryGetDatapointValueByName(name, out value, out unit, out displayDigits, out Value _);
        }

        /// <summary>
        /// The <syntax>TryGetDataPoint</syntax> trys to get a date point by its name from either the internal cache or queries
        /// it in once.
        /// </summary>
        protected bool TryGetDataPoint(string name, out Datapoint dp)
        {
            dp = null;
            // Holding the lock across lookup and add keeps two threads that ask for the same new
            // name from both adding it. DownloadData takes the same lock again on this thread,
            // which C# lock allows because Monitor is re-entrant.
            lock(this.m_cacheLock)
            {
                if(!this.m_datapointCache.TryGetValue(name, out dp))
                {
                    if(this.TryGetDatapointByName(name, out dp))
                    {
                        // Only successful lookups are cached, so an unknown name is requested
                        // again on every call, and a cached point is kept unchanged for the
                        // client's lifetime.
                        this.m_datapointCache.Add(name, dp);
                    }
                }
            }

            return (dp != null);
        }

        public bool TryGetDatapointValueByName<T>(string name, out T value, out string unit, out int displayDigits, out Value piValue)
        {
            value = default(T);
            displayDigits = 0;
            unit = null;
            piValue = null;

            var flag = false;

            Datapoint dp;
            if(this.TryGetDataPoint(name, out dp))
            {
                try
                {
                    // PointType must parse as an OSIPI_DataTypes member; otherwise no value
                    // request is made and the method returns false.
                    if(Enum.TryParse(dp.PointType, out OSIPI_DataTypes type))
                    {
                        // Follows the point's Value link, already proxy-rewritten, as an absolute
                        // URL instead of building one from the endpoint.
                        var sValue = Encoding.UTF8.GetString(this.DownloadData(dp.Links.Value));

                        T typedValue = default(T);

                        UBIKKernel.LogWarning(MethodBase.GetCurrentMethod(), LogCodes.WRN_DP_VALUE_BA_NAME_PARSE, this, $"Point: {dp.Id}, T: {typeof(T)}, parsed: {type}");

                        switch(type)
                        {
                            // Each case pairs a point type with the Value subclass whose JSON
                            // shape matches it, and GetValue<T> converts to the caller's type;
                            // Int16 shares the Int32 shape and Float16 the Float32 one.
                            case OSIPI_DataTypes.Int16:
                            case OSIPI_DataTypes.Int32:
                                piValue = JsonConvert.DeserializeObject<ValueInt32>(sValue);
                                typedValue = piValue.GetValue<T>();
                                break;

                            case OSIPI_DataTypes.Float16:
                            case OSIPI_DataTypes.Float32:
                                piValue = JsonConvert.DeserializeObject<ValueFloat32>(sValue);
                                typedValue = piValue.GetValue<T>();
                                break;

                            case OSIPI_DataTypes.Float64:
                                piValue = JsonConvert.DeserializeObject<ValueFloat64>(sValue);
                                typedValue = piValue.GetValue<T>();
                                break;

                            case OSIPI_DataTypes.Digital:
                                piValue = JsonConvert.DeserializeObject<ValueDigital>(sValue);
                                typedValue = piValue.GetValue<T>();
                                break;

                            case OSIPI_DataTypes.String:
                                piValue = JsonConvert.DeserializeObject<ValueString>(sValue);
                                typedValue = piValue.GetValue<T>();
                                break;

                            default:
                                UBIKKernel.LogWarning(MethodBase.GetCurrentMethod(), LogCodes.WRN_DP_VALUE_BA_NAME_SWITCH, this, $"OsiPi value type \"{type}\" is currently not supported! Please ask the developers to include the desired OsiPi data type!");
                                break;
                        }

                        // A null result, such as a string point with no value, or an unsupported
                        // type, which reads no value, leaves flag false and the call reports failure.
                        if(piValue != null && !ReferenceEquals(typedValue, null))
                        {
                            value = typedValue;
                            flag = true;
                        }
                    }
                }
                catch(Exception ex)
                {
                    flag = false;
                    UBIKKernel.LogException(LogCodes.EXC_PUBLIC_TRY_GET_DP_BY_NAME, this, ex);
                }
            }

            // Unit and digits come from the cached point and are filled only on success; on
            // failure they stay null and 0.
            if(flag)
            {
                unit = dp.EngineeringUnits;

                displayDigits = dp.DisplayDigits;
            }

            return flag;
        }

        public bool TryGetPlotDataByName<T>(string name, string timeString, out T plotData)
        {
            // Requests plot rather than recorded data; T must be the Values type that matches the
            // point's type, because the result is cast to it.
            return this.TryGetTrendDataByName(name, timeString, true, out plotData);
        }

        public bool TryGetTrendDataByName<T>(string name, string timeString, bool usePlotData, out T plotData)
        {
            plotData = default(T);

            Datapoint dp;
            if(this.TryGetDataPoint(name, out dp))
            {
                try
                {
                    if(Enum.TryParse(dp.PointType, out OSIPI_DataTypes type))
                    {
                        // Returns null on failure, and deserializing a null string then throws,
                        // which this method's catch logs.
                        var json = this.GetPlotDataFromService(dp, timeString, usePlotData);

                        object result = null;

                        switch(type)
                        {
                            case OSIPI_DataTypes.Int16:
                            case OSIPI_DataTypes.Int32:
                                // Every list read passes an OSIPiJsonConverter; String points have
                                // no case here, unlike single-value reads, so they reach the
                                // warning below.
                                result = JsonConvert.DeserializeObject<ValuesInt32>(json, new OSIPiJsonConverter());
                                break;

                            case OSIPI_DataTypes.Float16:
                            case OSIPI_DataTypes.Float32:
                                result = JsonConvert.DeserializeObject<ValuesFloat32>(json, new OSIPiJsonConverter());
                                break;

                            case OSIPI_DataTypes.Float64:
                                result = JsonConvert.DeserializeObject<ValuesFloat64>(json, new OSIPiJsonConverter());
                                break;

                            case OSIPI_DataTypes.Digital:
                                result = JsonConvert.DeserializeObject<ValuesDigital>(json, new OSIPiJsonConverter());
                                break;

                            default:
                                UBIKKernel.LogWarning(MethodBase.GetCurrentMethod(), LogCodes.WRN_TRY_GET_TD_BY_NAME, this,
                                    $"OsiPi value type \"{type}\" is currently not supported in plots! Please ask the developers to include the desired OsiPi data type!");
                                break;
                        }

                        if(result != null)
                        {
                            // Asking for, say, ValuesFloat64 on an Int32 point throws
                            // InvalidCastException here; the catch logs it and false is returned.
                            plotData = (T)result;
                            return true;
                        }
                    }
                }
                catch(Exception ex)
                {
                    UBIKKernel.LogException(LogCodes.EXC_TRY_GET_TD_BY_NAME, this, ex);
                }
            }

            return false;
        }

        private string GetPlotDataFromService(Datapoint dataPoint, string timeString, bool usePlotData)
        {
            try
            {
                if(dataPoint != null)
                {
                    var infoString =
                        Encoding.UTF8.GetString(
                            this.DownloadData(
                                this.URLPiWebApiEndpoint
                                + string.Format(usePlotData ? URL_APPENDIX_STREAM_PLOT : URL_APPENDIX_STREAM_RECORD,
                                    dataPoint.WebId, timeString)));

                    return infoString;
                }
            }
            catch(Exception ex)
            {
                UBIKKernel.LogException(LogCodes.EXC_GET_PD_FROM_SERVICE, this, ex);
            }

            // Also reached without logging when dataPoint is null.
            return null;
        }

        /// <summary>
        /// Every request goes through here: the one WebClient does not allow concurrent requests,
        /// so callers on several threads take turns under the cache lock.
        /// </summary>
        private byte[] DownloadData(string address)
        {
            // The lock is held for the whole download, so a slow request delays every other
            // request and every cache lookup on this client.
            lock(this.m_cacheLock)
            {
                return this.m_webClient.DownloadData(address);
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// One instance for all requests; its credentials and headers are set once, in the
        /// constructor.
        /// </summary>
        private WebClient m_webClient;

        /// <summary>
        /// Guards both m_datapointCache and m_webClient; being protected, it can also be taken by
        /// derived types.
        /// </summary>
        protected object m_cacheLock = new object();

        /// <summary>
        /// internal cache for datapoints
        /// </summary>
        private Dictionary<string, Datapoint> m_datapointCache;

        /// <summary>
        /// Set by the constructor's lookup; supplies the WebId for wildcard searches.
        /// </summary>
        private Dataserver m_dataServer;

        #endregion
    }
}
