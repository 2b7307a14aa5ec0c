/*
 * String value items with a nested Value object; GetValue returns its string, and a null nested
 * object throws NullReferenceException.
 */
namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	public class ValueString : Value
	{
		public InnerStringValue Value  { get; set; }

		public override T GetValue<T>()
		{
			return (T)(object)Value.Value;
		}
	}

	public class ValuesString
	{
		public ValueString[] Items { get; set; }
	}

	public class InnerStringValue
	{
		public string Name { get; set; }
		public string Value { get; set; }
		public bool IsSystem { get; set; }
	}
}
