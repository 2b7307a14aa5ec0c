/*
 * Link strings for a data server, its points and its enumeration sets.
 */
namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	public class LinksDS
	{
		public string Self { get; set; }
		public string Points { get; set; }
		public string EnumerationSets { get; set; }
	}
}
