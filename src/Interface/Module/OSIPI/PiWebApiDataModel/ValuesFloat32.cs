/*
 * Float32 value items; GetValue unboxes a float, so asking for double throws InvalidCastException.
 */
using System.Collections.Generic;
using System.Linq;

namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	public class ValueFloat32 : Value
	{
		public float Value { get; set; }

		public override T GetValue<T>()
		{
			return (T)(object)Value;
		}
	}

	public class ValuesFloat32
	{
		private ValueFloat32[] m_values;

		public ValueFloat32[] Items
		{
			get
			{
				// Each read builds a new array without null entries: three stored items with one
				// null yield two. A null array stays null.
				if (m_values != null)
				{
					List<ValueFloat32> result = new List<ValueFloat32>();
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
