namespace UBIK.Interface.Module.OSIPI.Client
{
    /// <summary>
    /// An attribute as the attributes lookup returns it; Type names an AttributeDataTypes value and
    /// Links.Value is the address of its current value.
    /// </summary>
    public class AttributeModel
    {
        public string Type { get; set; }

        public string EngineeringUnits { get; set; }

        public int DisplayDigits { get; set; }

        public AttributeLinks Links { get; set; }
    }

    public class AttributeLinks
    {
        public string Value { get; set; }
    }
}
