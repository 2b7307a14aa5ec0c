/*
 * Digital value items whose nested Value carries a name, an integer code and a system flag.
 * GetValue unboxes the integer, so any non-int T throws, and a null nested object throws
 * NullReferenceException.
 */
namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	public class ValueDigital : Value
	{
		public InnerDigitalValue Value { get; set; }

		public override T GetValue<T>()
		{
			return (T)(object)Value.Value;
		}

	}

	public class ValuesDigital
	{
		public ValueDigital[] Items  { get; set; }
	}

	public class InnerDigitalValue
	{
		public string Name { get; set; }
		public int Value { get; set; }
		public bool IsSystem { get; set; }
	}
}
