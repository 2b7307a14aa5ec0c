/*
 * Reads live values for configured PI data points, either from OCS streams or through the PI Web
 * API clients; the UseOcs setting picks the mode once, in the constructor. ReadValue creates a
 * LiveValue264 stamped with local time. Under a shared lock, it dispatches on the data point's
 * source and type to a reader that fills the value and adds unit, display-digit and
 * formatted-value attributes. Failed Web API reads raise InternalOnServiceError, while a failed
 * OCS read leaves the value unset without reporting. Opening and closing the connection do nothing
 * and report success.
 */
using System;
using System.Collections.Generic;
using UBIK.Interface.Module.OSIPI.Client;
using UBIK.Interface.Module.OSIPI.OCS;
using UBIK.Kernel;
using UBIK.LiveValues;
using UBIK.Service.DTO.V264;

namespace UBIK.Interface.Module.OSIPI
{
	public class OSIPIDataService : DataService
	{
		#region Constructor

		/// <summary>
		/// server_conf is cast to OSIPIServer, so any other configuration type throws
		/// InvalidCastException. Only the objects for the chosen mode are created; the other mode's
		/// fields stay null, and every read relies on useOcs to avoid touching them.
		/// </summary>
		public OSIPIDataService( ILiveValueServerConfiguration server_conf, List<IDataPointConfiguration> dataPoints ) : base( server_conf, dataPoints )
		{
			OSIPIServer server = (OSIPIServer)server_conf;
			trimLeadingZeroes = server.TrimLeadingZeroes;

			useOcs = server.UseOcs;

			if( useOcs )
			{
				ocsService = new OcsService( server.ResourceUri, server.TenantId, server.ClientId, server.ClientSecret, server.ApiVersion );
				ocsNamespace = server.OcsNamespace;
				ocsUnitCache = new Dictionary<string, string>();
			}
			else
			{
				webApiClient = new PiWebApiClient( server.Name, server.WebApiUrl, server.LoginName, server.PasswordPlainText );
				attributeClient = new PiWebApiAttributeClient( server.Name, server.WebApiUrl, server.LoginName, server.PasswordPlainText );
			}

			// Both an empty name and a name that CultureInfo rejects fall back to the current
			// culture; a rejected name is also logged.
			if( !String.IsNullOrWhiteSpace( server.FormattingCulture ) )
			{
				try
				{
					formattingCulture = new System.Globalization.CultureInfo( server.FormattingCulture );
				}
				catch( Exception exc )
				{
					UBIKKernel.LogException( LogCodes.EXC_CULTURE_INFO, this, exc );
					setDefaultCulture();
				}					
			}
			else
			{
				setDefaultCulture();
			}

			void setDefaultCulture()
			{
				formattingCulture = System.Globalization.CultureInfo.CurrentCulture;
			}
		}

		#endregion


		#region Private

		private PiWebApiClient webApiClient;
		private PiWebApiAttributeClient attributeClient;
		/// <summary>
		/// Serializes all reads, so ocsUnitCache, a plain Dictionary that is not safe for
		/// concurrent writes, and the shared clients are used by one thread at a time.
		/// </summary>
		private object _lock = new object();

		// attribute or datapoint options

		private const string UNIT_KEY = "UNIT";
		/// <summary>
		/// These three keys name the attributes attached to each live value. The display-digits
		/// attribute is added only on the Web API paths.
		/// </summary>
		private const string UNIT_DESCR = "Engineering Unit";
		private const string DISPLAY_DIGITS_KEY = "DIGITS";
		private const string DISPLAY_DIGITS_DESCR = "Display Digits";
		private const string FORMATTED_VALUE_KEY = "FORMATTED";
		private const string FORMATTED_VALUE_DESCR = "Formatted Value";

		// formating
		private System.Globalization.CultureInfo formattingCulture;
		/// <summary>
		/// Passed to OSIPIFormatter, so it affects only the Web API paths; the OCS path formats
		/// with ToString alone.
		/// </summary>
		private bool trimLeadingZeroes;

		// OCS
		private bool useOcs;
		private OcsService ocsService;
		private string ocsNamespace;
		/// <summary>
		/// Maps an OCS stream id to its engineering unit. An entry is added after the first
		/// successful metadata lookup and is never removed; failed lookups add nothing, so they are
		/// retried on the next read.
		/// </summary>
		private Dictionary<string, string> ocsUnitCache;

		#endregion

		#region Read

		/// <summary>
		/// Always returns a live value. For null input, or a data point that is not an
		/// OSIPIDatapoint, the value holds only the read timestamp.
		/// </summary>
		protected override UBIK.Interface.LiveValues.ILiveValueInformation ReadValue( VariableInfo value )
		{
			var liveValue = new LiveValue264();
			liveValue.ReadTimeStamp = DateTime.Now;

			if( value != null && value.DataPoint != null && value.DataPoint is OSIPIDatapoint )
			{
				lock( _lock )
				{
					OSIPIDatapoint dp = (OSIPIDatapoint)value.DataPoint;

					switch( dp.OSIPISource )
					{
						
						case OSIPISources.Datapoints:
							if(useOcs )
							{
								getOcsDatapoint( dp, liveValue );
							}
							else
							{
								getPiWebApiDatapoint( dp, liveValue );
							}

							break;
						case OSIPISources.Attributes:
							if( useOcs )
							{
								// Attribute sources are refused in OCS mode: only an error is
								// logged, and the live value stays empty.
								UBIKKernel.LogError( LogCodes.ERR_ATTRIBUTES_NOT_SUPORTED, this, System.Reflection.MethodBase.GetCurrentMethod(), "OSIPI attributes are not supported yet with OCS!" );
							}
							else
							{
								getPiWebApiAttribute( dp, liveValue );
							}
							break;

						default:
							UBIKKernel.LogError( LogCodes.ERR_SOURCE_NOT_SUPORTED, this, System.Reflection.MethodBase.GetCurrentMethod(), "OSIPI source not supported!" );
							break;
					}
				}
			}
			return liveValue;
		}

		private void getOcsDatapoint( OSIPIDatapoint dp, LiveValue264 liveValue )
		{
			// An empty OcsId skips every step, giving a value with only the local timestamp.
			if( !String.IsNullOrEmpty( dp.OcsId ) )
			{
				// unit of measurement cache
				if( !ocsUnitCache.ContainsKey( dp.OcsId ) )
				{
					if( ocsService.GetStreamMetaData( new OcsService.GetStreamMetaDataParameter()
					{
						Namespace = ocsNamespace,
						StreamId = dp.OcsId
					}, out OcsService.GetStreamMetaDataReturn metaData ) )
					{
						ocsUnitCache.Add( dp.OcsId, metaData.EngineeringUnits );
					}
				}

				// If GetLatestValue fails, no value or error is set, but a cached unit is still
				// attached below.
				if( ocsService.GetLatestValue( new OcsService.GetLatestValueParameter()
				{
					Namespace = ocsNamespace,
					StreamId = dp.OcsId
				}, out OcsService.GetLatestValueReturn rt ) )
				{
					if( rt?.Reading != null )
					{
						var reading = rt.Reading;

						if( reading.Value != null )
						{
							liveValue.Value = reading.Value;
						}

						// A default DateTime counts as "no timestamp", so the local read time set
						// in ReadValue is kept.
						if( reading.TimeStamp != default( DateTime ) )
						{
							liveValue.ReadTimeStamp = reading.TimeStamp;
						}
					}
				}

				// OUTPUT data processing options
				ocsUnitCache.TryGetValue( dp.OcsId, out string unit );

				if( !String.IsNullOrEmpty( unit ) )
				{
					liveValue.TryAddAttribute( new LiveValueAttribute<string>()
					{
						Key = UNIT_KEY,
						Description = UNIT_DESCR,
						Value = unit
					} );
				}

				// Only boxed doubles get a formatted attribute, because `as double?` gives null
				// for boxed float or int. For example, 12.5 with cached unit "bar" under en-US
				// becomes "12.5 bar", with no digit rounding.
				double? valueToFormat = liveValue.Value as double?;
				if( valueToFormat.HasValue )
				{
					liveValue.TryAddAttribute( new LiveValueAttribute<string>()
					{
						Key = FORMATTED_VALUE_KEY,
						Description = FORMATTED_VALUE_DESCR,
						Value = valueToFormat.Value.ToString( formattingCulture ) + ( !String.IsNullOrEmpty( unit ) ? $" {unit}" : String.Empty )
					} );
				}
			}
		}

		/// <summary>
		/// dp.Type picks the typed client overload: 2 for string, 3 for int, 4 for float. Any other
		/// type, or a failed call, goes to InternalOnServiceError instead of adding attributes.
		/// </summary>
		private void getPiWebApiDatapoint( OSIPIDatapoint dp, LiveValue264 liveValue )
		{
			string unitOfMeasurement = null;
			bool success = true;
			int digits = 0;
			double? valueToFormat = null;

			switch( dp.Type )
			{
				case 2:
					if( webApiClient.TryGetDatapointValueByName( dp.Name, out string valueString, out unitOfMeasurement, out digits ) )
					{
						liveValue.Value = valueString;
						// Double.TryParse here uses the current culture, not formattingCulture. A
						// string such as "abc" stays as the value but gets no formatted attribute.
						if( Double.TryParse( valueString, out double readValueDouble ) )
						{
							valueToFormat = readValueDouble;
						}
					}
					else
					{
						success = false;
					}
					break;

				case 3:
					if( webApiClient.TryGetDatapointValueByName( dp.Name, out int valueInteger, out unitOfMeasurement, out digits ) )
					{
						liveValue.Value = valueInteger;
						valueToFormat = valueInteger;
					}
					else
					{
						success = false;
					}
					break;

				case 4:
					if( webApiClient.TryGetDatapointValueByName( dp.Name, out float valueFloat, out unitOfMeasurement, out digits ) )
					{
						liveValue.Value = valueFloat;
						valueToFormat = valueFloat;
					}
					else
					{
						success = false;
					}
					break;

				default:
					success = false;
					break;
			}

			if( success )
			{
				// OUTPUT data processing options
				if( !String.IsNullOrEmpty( unitOfMeasurement ) )
				{
					liveValue.TryAddAttribute( new LiveValueAttribute<string>()
					{
						Key = UNIT_KEY,
						Description = UNIT_DESCR,
						Value = unitOfMeasurement
					} );
				}

				// Added on every successful read, even when digits is 0.
				liveValue.TryAddAttribute( new LiveValueAttribute<int>()
				{
					Key = DISPLAY_DIGITS_KEY,
					Description = DISPLAY_DIGITS_DESCR,
					Value = digits
				} );

				if( valueToFormat != null )
				{
					liveValue.TryAddAttribute( new LiveValueAttribute<string>()
					{
						Key = FORMATTED_VALUE_KEY,
						Description = FORMATTED_VALUE_DESCR,
						Value = OSIPIFormatter.FormatValue( valueToFormat.Value, digits, unitOfMeasurement, false, formattingCulture, trimLeadingZeroes )
					} );
				}
			}
			else
			{
				// show error in live value
				InternalOnServiceError( $"Error Read variable '{dp.Name}' of type '{dp.Type}'", null );
			}
		}

		/// <summary>
		/// Mirrors getPiWebApiDatapoint, but type 1 (bool) is also accepted, and unit and digits
		/// come from the returned AttributeModel. Booleans are never formatted, and an unknown type
		/// leaves success false.
		/// </summary>
		private void getPiWebApiAttribute( OSIPIDatapoint dp, LiveValue264 liveValue )
		{
			bool success = false;
			AttributeModel attribute = null;
			double? valueToFormat = null;

			switch( dp.Type )
			{
				case 1:
					if( attributeClient.TryGetAttributeValueByName( dp.Name, out attribute, out AttributeValue<bool> attributeValueBool, out bool valueBool ) )
					{
						liveValue.Value = valueBool;
						success = true;
					}
					break;

				case 2:
					if( attributeClient.TryGetAttributeValueByName( dp.Name, out attribute, out AttributeValue<string> attributeValueString, out string valueString ) )
					{
						liveValue.Value = valueString;

						if( Double.TryParse( valueString, out double readValueDouble ) )
						{
							valueToFormat = readValueDouble;
						}
						success = true;
					}
					break;

				case 3:
					if( attributeClient.TryGetAttributeValueByName( dp.Name, out attribute, out AttributeValue<int> attributeValueInt, out int valueInteger ) )
					{
						liveValue.Value = valueInteger;
						valueToFormat = valueInteger;

						success = true;
					}
					break;

				case 4:
					if( attributeClient.TryGetAttributeValueByName( dp.Name, out attribute, out AttributeValue<float> attributeValueFloat, out float valueFloat ) )
					{
						liveValue.Value = valueFloat;
						valueToFormat = valueFloat;

						success = true;
					}
					break;
			}

			if( success )
			{
				// Reading attribute here depends on success, since only a successful client call
				// assigns it.
				string unit = attribute.EngineeringUnits;
				int displayDigits = attribute.DisplayDigits;

				// OUTPUT data processing options
				if( !String.IsNullOrEmpty( unit ) )
				{
					liveValue.TryAddAttribute( new LiveValueAttribute<string>()
					{
						Key = UNIT_KEY,
						Description = UNIT_DESCR,
						Value = unit
					} );
				}

				liveValue.TryAddAttribute( new LiveValueAttribute<int>()
				{
					Key = DISPLAY_DIGITS_KEY,
					Description = DISPLAY_DIGITS_DESCR,
					Value = displayDigits
				} );

				if( valueToFormat != null )
				{
					liveValue.TryAddAttribute( new LiveValueAttribute<string>()
					{
						Key = FORMATTED_VALUE_KEY,
						Description = FORMATTED_VALUE_DESCR,
						Value = OSIPIFormatter.FormatValue( valueToFormat.Value, displayDigits, unit, false, formattingCulture, trimLeadingZeroes )
					} );
				}
			}
			else
			{
				// show error in live value
				InternalOnServiceError( $"Error Read variable '{dp.Name}' of type '{dp.Type}'", null );
			}
		}

		#endregion


		#region IDataService Members

		/// <summary>
		/// The clients are created in the constructor and are not released by these methods.
		/// </summary>
		public override bool CloseConnection()
		{
			return true;
		}

		public override bool OpenConnection()
		{
			return true;
		}

		public override void Shutdown()
		{
		}

		#endregion
	}
}
