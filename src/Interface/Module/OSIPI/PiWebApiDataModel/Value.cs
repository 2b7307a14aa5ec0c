using System;

namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	/// <summary>
	/// Common part of a single value reading; each typed subclass holds the value and converts it
	/// in GetValue.
	/// </summary>
	public abstract class Value : IValue
	{
		public abstract T GetValue<T>();

		public DateTime Timestamp { get; set; }

		public string UnitsAbbreviation { get; set; }

		public bool Good { get; set; }

		public bool Questionable { get; set; }

		public bool Substituted { get; set; }

		public bool Annotated { get; set; }
	}
}
