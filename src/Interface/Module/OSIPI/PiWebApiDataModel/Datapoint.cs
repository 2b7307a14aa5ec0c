namespace UBIK.Interface.Module.OSIPI.PiWebApiDataModel
{
	/// <summary>
	/// A data point as the points lookup returns it; PointType names an OSIPI_DataTypes value.
	/// </summary>
	public class Datapoint
	{
		public string WebId { get; set; }
		public int Id { get; set; }
		public string PointType { get; set; }
		public string EngineeringUnits { get; set; }
		public int DisplayDigits { get; set; }
		public LinksDP Links { get; set; }
	}

	/// <summary>
	/// Link set of a data point entry, each an address string.
	/// </summary>
	public class LinksDP
	{
		public string Self { get; set; }
		public string DataServer { get; set; }
		public string Attributes { get; set; }
		public string Value { get; set; }
		public string EndValue { get; set; }
		public string InterpolatedData { get; set; }
		public string PlotData { get; set; }
		public string RecordedData { get; set; }
		public string SummaryData { get; set; }
	}
}
