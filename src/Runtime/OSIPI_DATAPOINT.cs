/*
 * Gives typed runtime access to the two OSI PI datapoint properties on top of LiveValueDataPoint.
 * The source is an int, and the server link is an OSIPI_SERVER. Reads fall back to 0 or null when
 * the value cannot be read.
 */
using System.Linq;
using UBIK.Interface.LiveValues;
using UBIK.Kernel;
using UBIK.LiveValues;

namespace UBIK.Runtime
{
    /// <summary>
    /// Inherits from DATA_POINT_LIVEVALUE
    /// </summary>

    public class OSIPI_DATAPOINT : LiveValueDataPoint
    {

        public virtual int OSIPI_SOURCE 
        {
            get
            {
                // Returns 0 when the value cannot be read, which OSIPIDatapoint would map to the
                // first OSIPISources member.
                if (TryGetPropertyValue("OSIPI_SOURCE", out int propertyValue))
                {
                    return propertyValue;
                }
                return 0;
            }
            set
            {
                TrySetPropertyValue("OSIPI_SOURCE" , value);
            }
        }
        public virtual OSIPI_SERVER LK_OSIPI_SERVER 
        {
            get
            {
                // Returns null when no linked object of type OSIPI_SERVER can be read.
                if (TryGetLinkedObject("LK_OSIPI_SERVER", out OSIPI_SERVER propertyValue))
                {
                    return propertyValue;
                }
                return null;
            }
            set
            {
                TrySetLinkedObject("LK_OSIPI_SERVER" , value);
            }
        }
        
        /// <summary>
        /// An alias for LK_OSIPI_SERVER, sharing its null fallback.
        /// </summary>
        public virtual OSIPI_SERVER Server => LK_OSIPI_SERVER;
    }
}
