/*
 * Int32 value items; GetValue unboxes an int, so asking for long or double throws
 * InvalidCastException.
 */
namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	public class ValueInt32 : Value
	{
		public int Value { get; set; }

		public override T GetValue<T>()
		{
			return (T)(object)Value;
		}
	}

	public class ValuesInt32
	{
		public ValueInt32[] Items { get; set; }
	}
}
