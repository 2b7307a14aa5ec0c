namespace UBIK.Interface.Module.OSIPI.OCS
{
    /// <summary>
    /// Stream types, named as the part of a stream's TypeId after its three-character prefix.
    /// </summary>
    public enum PiTypes
    {
        Boolean,
        Byte,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Single,
        Float16,
        Float32,
        Float64,
        Double,
        String
    }

    /// <summary>
    /// Parameter of a cloud service call.
    /// </summary>
    public interface IMethodParameter
    {
    }

    /// <summary>
    /// Result of a cloud service call.
    /// </summary>
    public interface IMethodReturn
    {
    }
}
