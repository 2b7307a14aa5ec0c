/*
 * Data server list; Links declares no properties, so its content is dropped.
 */
namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	public class Dataservers
	{
		public Links Links { get; set; }
		public Dataserver[] Items { get; set; }
	}
	public class Links
	{
	}
}
