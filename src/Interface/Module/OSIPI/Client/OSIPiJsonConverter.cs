/*
 * Deserializes PI Web API value objects of the float32, int32, float64 and digital kinds, and
 * returns null instead of an object when a "Value" property holds something other than a plain
 * JSON value, such as a nested object or array. Exceptions during reading are logged and also give
 * null; writing is not supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UBIK.Interface.Module.OSIPI.PiWebApiDataModel;
using UBIK.Kernel;

namespace UBIK.Interface.Module.OSIPI.Client
{
	public class OSIPiJsonConverter : JsonConverter
	{
		public override bool CanConvert( System.Type objectType )
		{
			return typeof( ValueFloat32 ).IsAssignableFrom( objectType ) ||
					typeof( ValueInt32 ).IsAssignableFrom( objectType ) ||
					typeof( ValueFloat64 ).IsAssignableFrom( objectType ) ||
					typeof( ValueDigital ).IsAssignableFrom( objectType );
		}

		public override object ReadJson( JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer )
		{
			try
			{
				JObject jObject = JObject.Load( reader );
				bool isGoodValue = true;

				foreach( JProperty jp in jObject.Properties() )
				{
					if( jp.Name == "Value" )
					{
						// Only the last "Value" property seen decides the outcome; a JObject or
						// JArray there makes isGoodValue false, and the object is then skipped.
						isGoodValue = jp.Value is JValue;
					}
				}

				if( isGoodValue )
				{
					return jObject.ToObject( objectType );
				}
			}
			catch( System.Exception exc )
			{
				UBIKKernel.LogException( LogCodes.EXC_READ_JSON, this, exc );
			}
			return null;

		}

		public override bool CanRead => true;

		public override bool CanWrite => false;

		public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
		{
			throw new System.NotSupportedException();
		}
	}
}
