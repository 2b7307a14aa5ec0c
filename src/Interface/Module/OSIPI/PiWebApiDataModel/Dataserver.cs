namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	/// <summary>
	/// A data server entry; its WebId addresses the server's point list.
	/// </summary>
	public class Dataserver
	{
		public string WebId { get; set; }
		public LinksDS Links { get; set; }
	}
}
