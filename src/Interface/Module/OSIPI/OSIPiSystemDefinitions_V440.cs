using System;
using UBIK.Data.SystemDefinitions;
using UBIK.Kernel;
using UBIK.Runtime;

namespace UBIK.Interface.Module.OSIPI
{
	internal class OSIPiSystemDefinitions_V440 : OSIPiSystemDefinitions_V400
	{
		public static readonly Version VERSION_440 = new Version( 4, 4, 0, 2 );
		public override Version Version => VERSION_440;

		protected override OSIPiServerMetaClass CreateOSIPiServerMetaClass( UBIKEnvironment environment ) => new OSIPiServerMetaClass440( environment );

		public override string SystemRuntypeName( MetaClass metaClass )
		{
			if( metaClass != null )
			{
				// This relies on DefineSystemMetaClasses having set both meta class properties
				// first.
				if( metaClass.UID.Equals( OSIPiServerMetaClass.UID ) )
				{
					return typeof( OSIPI_SERVER ).FullName;
				}
				if( metaClass.UID.Equals( OSIPiDataPointMetaClass.UID ) )
				{
					return typeof( OSIPI_DATAPOINT ).FullName;
				}
			}
			return base.SystemRuntypeName( metaClass );
		}
	}
}
