/*
 * Value items together with a single unit abbreviation for the whole list.
 */
namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	public class Values
	{
		public Value[] Items { get; set; }
		public string UnitsAbbreviation { get; set; }
	}
}
