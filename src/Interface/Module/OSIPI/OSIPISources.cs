namespace UBIK.Interface.Module.OSIPI
{
    /// <summary>
    /// The "sources" a data source.
    /// </summary>
    public enum OSIPISources
    {
        /// <summary>
        /// PI Datapoints
        /// </summary>
        Datapoints,
        /// <summary>
        /// PI Attributes
        /// </summary>
        Attributes
    }
}
