/*
 * Response wrapper holding an Items array of data points.
 */
namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	public class Datapoints
	{
		public Datapoint[] Items { get; set; }
	}
}
