using System;
using System.Reflection;
using UBIK.Kernel;
using UBIK;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace UBIK.Interface.Module.OSIPI.Client 
{
    /// <summary>
    /// OSI PI data types.
    /// </summary>
    public enum OSIPI_DataTypes
    {
        /// <summary>
        /// Null
        /// </summary>
        Null = 0,
        /// <summary>
        /// Int16
        /// </summary>
        Int16 = 6,
        /// <summary>
        /// Int32
        /// </summary>
        Int32 = 8,
        /// <summary>
        /// Float16
        /// </summary>
        Float16 = 11,
        /// <summary>
        /// Float32
        /// </summary>
        Float32 = 12,
        /// <summary>
        /// Float64
        /// </summary>
        Float64 = 13,
        /// <summary>
        /// Digital
        /// </summary>
        Digital = 101,
        /// <summary>
        /// Timestamp
        /// </summary>
        Timestamp = 104,
        /// <summary>
        /// String
        /// </summary>
        String = 105,
        /// <summary>
        /// Blob
        /// </summary>
        Blob = 102
    }

    /// <summary>
    /// Attribute Data Types
    /// </summary>
    public enum AttributeDataTypes
    {
        /// <summary>
        /// Anything
        /// </summary>
        Anything,
        /// <summary>
        /// Boolean
        /// </summary>
        Boolean,
        /// <summary>
        /// BooleanArray
        /// </summary>
        BooleanArray,
        /// <summary>
        /// Byte
        /// </summary>
        Byte,
        /// <summary>
        /// ByteArray
        /// </summary>
        ByteArray,
        /// <summary>
        /// DateTime
        /// </summary>
        DateTime,
        /// <summary>
        /// DateTimeArray
        /// </summary>
        DateTimeArray,
        /// <summary>
        /// Double
        /// </summary>
        Double,
        /// <summary>
        /// DoubleArray
        /// </summary>
        DoubleArray,
        /// <summary>
        /// EnumerationValue
        /// </summary>
        EnumerationValue,
        /// <summary>
        /// Guid
        /// </summary>
        Guid,
        /// <summary>
        /// GuidArray
        /// </summary>
        GuidArray,
        /// <summary>
        /// Int16
        /// </summary>
        Int16,
        /// <summary>
        /// Int16Array
        /// </summary>
        Int16Array,
        /// <summary>
        /// Int32
        /// </summary>
        Int32,
        /// <summary>
        /// Int32Array
        /// </summary>
        Int32Array,
        /// <summary>
        /// Int64
        /// </summary>
        Int64,
        /// <summary>
        /// Int64Array
        /// </summary>
        Int64Array,
        /// <summary>
        /// Single
        /// </summary>
        Single,
        /// <summary>
        /// SingleArray
        /// </summary>
        SingleArray,
        /// <summary>
        /// String
        /// </summary>
        String,
        /// <summary>
        /// StringArray
        /// </summary>
        StringArray,
    }
}

namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
    /// <summary>
    /// One reading with its time, unit and quality flags. The value itself is read through
    /// GetValue&lt;T&gt;, so the interface does not fix its type.
    /// </summary>
    public interface IValue
    {
        /// <summary>
        /// The caller picks T. How a stored value maps to T is left to the implementation.
        /// </summary>
        T GetValue<T>();

        /// <summary>
        /// DateTime carries no offset, and the interface does not fix its Kind.
        /// </summary>
        DateTime Timestamp { get; set; }

        string UnitsAbbreviation { get; set; }

        /// <summary>
        /// Good, Questionable, Substituted and Annotated are separate settable flags. The interface
        /// enforces no combination among them.
        /// </summary>
        bool Good { get; set; }

        bool Questionable { get; set; }

        bool Substituted { get; set; }

        bool Annotated { get; set; }
    }
}
