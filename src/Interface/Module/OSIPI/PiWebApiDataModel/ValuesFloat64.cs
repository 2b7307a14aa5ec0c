using System.Collections.Generic;
using System.Linq;

namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	/// <summary>
	/// Holds the full 64-bit value; GetValue succeeds when T is double, or float, which narrows it.
	/// </summary>
	public class ValueFloat64 : Value
	{
		public double Value { get; set; }

		public override T GetValue<T>()
		{
			return Value is T result ? result : (T)(object)(float)Value;
		}
	}

	public class ValuesFloat64
	{
		private ValueFloat64[] m_values;

		/// <summary>
		/// Nulls are filtered the same way as for the 32-bit list; an unset list returns null, not
		/// an empty array.
		/// </summary>
		public ValueFloat64[] Items
		{
			get
			{
				if (m_values != null)
				{
					List<ValueFloat64> result = new List<ValueFloat64>();
					foreach (var v in m_values)
					{
						if (v != null)
						{
							result.Add(v);
						}
					}
					return result.ToArray();
				}
				return null;
			}
			set
			{
				m_values = value;
			}
		}
	}
}
