/*
 * Gives typed runtime access to the two OSI PI formatting settings of a server on top of
 * LiveValueServer. OSIPIServer casts content to this type and reads these together with inherited
 * members such as ACTIVE, URL, UPDATE_INTERVAL and ServiceLogin.
 */
using System;
using System.Linq;
using UBIK.Interface.LiveValues;
using UBIK.Kernel;

namespace UBIK.Runtime
{
    /// <summary>
    /// Inherits from SERVER_LIVEVALUE
    /// </summary>

    public class OSIPI_SERVER : LiveValueServer
    {

        public virtual String FORMATTING_CULTURE 
        {
            get
            {
                // Null when the value cannot be read; OSIPIServer passes that null through as
                // FormattingCulture.
                if (TryGetPropertyValue("FORMATTING_CULTURE", out string propertyValue))
                {
                    return propertyValue;
                }
                return null;
            }
            set
            {
                TrySetPropertyValue("FORMATTING_CULTURE" , value);
            }
        }
        public virtual Boolean TRIM_LEADING_ZEROES 
        {
            get
            {
                // Returns false when the value cannot be read, so trimming stays off unless it is
                // set explicitly.
                if (TryGetPropertyValue("TRIM_LEADING_ZEROES", out bool propertyValue))
                {
                    return propertyValue;
                }
                return false;
            }
            set
            {
                TrySetPropertyValue("TRIM_LEADING_ZEROES" , value);
            }
        }
    }
}
