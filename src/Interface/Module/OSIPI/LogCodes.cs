namespace UBIK.Interface.Module.OSIPI
{
    /// <summary>
    /// Log codes for the OSISoft PI Interface
    /// </summary>
    public static class LogCodes
    {
        #region INFO(209)

        /// <summary>
        /// Trying to get datapoint for a tag
        /// </summary>
        public const int INF_TRY_GET_DP_BY_NAME = 209000;

        #endregion
        #region WARNING(202)

        /// <summary>
        /// Unsuported DP friendly format
        /// </summary>
        public const int WRN_DP_VALUE_BA_NAME_PARSE = 202000;

        /// <summary>
        /// Not supported case
        /// </summary>
        public const int WRN_DP_VALUE_BA_NAME_SWITCH = 202001;

        /// <summary>
        /// Failed to retrieve tag definitions
        /// </summary>
        public const int WRN_TRY_GET_TD_BY_NAME = 202002;

        /// <summary>
        /// Method info is null
        /// </summary>
        public const int WRN_METHOD_INFO_NULL = 202003;

        #endregion
        #region ERROR(205)

        /// <summary>
        /// Failed to authenticate token
        /// </summary>
        public const int ERR_AUTHENTICATE_TOKEN = 205000;

        /// <summary>
        /// Attributes are not suported
        /// </summary>
        public const int ERR_ATTRIBUTES_NOT_SUPORTED = 205001;

        /// <summary>
        /// Not suported source
        /// </summary>
        public const int ERR_SOURCE_NOT_SUPORTED = 205002;

        #endregion
        #region EXCEPTION(200)

        /// <summary>
        /// Error when retrieving datapoint
        /// </summary>
        public const int EXC_TRY_GET_DP_BY_NAME = 200000;

        /// <summary>
        /// Failed to search attribute
        /// </summary>
        public const int EXC_TRY_GET_ATR_BY_NAME = 200001;

        /// <summary>
        /// Failed to search for attribute value
        /// </summary>
        public const int EXC_TRY_GET_ATR_VAL_BY_NAME = 200002;

        /// <summary>
        /// Error when searching for tag
        /// </summary>
        public const int EXC_TRY_GET_TD_BY_NAME = 200003;

        /// <summary>
        /// Error when retrieving point data for tag
        /// </summary>
        public const int EXC_GET_PD_FROM_SERVICE = 200004;

        /// <summary>
        /// Error when retrieving data servers
        /// </summary>
        public const int EXC_TRY_GET_DS = 200005;

        /// <summary>
        /// Error when retrieving data servers by name
        /// </summary>
        public const int EXC_TRY_GET_DS_BY_NAME = 200006;

        /// <summary>
        /// Error when trying to get datapoint by web Id
        /// </summary>
        public const int EXC_TRY_GET_DS_BY_WEB_ID = 200007;

        /// <summary>
        /// Error when retrieving datapoints by a filter
        /// </summary>
        public const int EXC_TRY_GET_DP_BY_WILDCARD = 200008;

        /// <summary>
        /// Error when retrieving datapoint by name
        /// </summary>
        public const int EXC_PUBLIC_TRY_GET_DP_BY_NAME = 200009;

        /// <summary>
        /// Text Manager cant read JSON
        /// </summary>
        public const int EXC_READ_JSON = 200010;

        /// <summary>
        /// Culture info cant be parsed
        /// </summary>
        public const int EXC_CULTURE_INFO = 200011;

        /// <summary>
        /// Exception when calling ocs method
        /// </summary>
        public const int EXC_CALL_OCS_METHOD = 200012;

        /// <summary>
        /// Exception when calling ocs method agani after token reruest
        /// </summary>
        public const int EXC_CALL_OCS_METHOD_AGAIN = 200013;

        /// <summary>
        /// Exception when calling GetLatestValue
        /// </summary>
        public const int EXC_GET_LATEST_VALUE = 200014;

        /// <summary>
        /// Exception when calling GetStreamsMeta
        /// </summary>
        public const int EXC_GET_STREAMS_META = 200015;

        /// <summary>
        /// Exception when calling GetToken
        /// </summary>
        public const int EXC_GET_TOKEN = 200016;

        /// <summary>
        /// Exception when calling GetOpenIdConfig
        /// </summary>
        public const int EXC_GET_OPEN_ID_CONFIG = 200017;

        #endregion
    }
}
