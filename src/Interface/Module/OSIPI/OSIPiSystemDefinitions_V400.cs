using System;
using UBIK.Data;
using UBIK.Data.SystemDefinitions;
using UBIK.Kernel;
using UBIK.Runtime;

namespace UBIK.Interface.Module.OSIPI
{
	internal class OSIPiSystemDefinitions_V400 : SystemDefinitionsBase
	{
		public static readonly Version VERSION = new Version( 4, 0, 0, 2 );
		public override Version Version => VERSION;

		/// <summary>
		/// Fixed UIDs let GetOrCreateInstance and SetUID find the same objects on every run, so
		/// repeated updates change existing items instead of duplicating them.
		/// </summary>
		public static System.Guid SERVER_REF_UID = new Guid( "b955ec63-0927-5d24-3694-24139fb7e3cd" );
		public static readonly Guid OSIPI_SOURCE_SELECTIVELIST_UID = new Guid( "a007593c-d8ca-4273-8baf-04d9aa0fd1d7" );

		public override UBIKClassList<MetaClass> DefineSystemClassifications( UBIKEnvironment environment )
		{
			return new UBIKClassList<MetaClass>();
		}

		protected OSIPiServerMetaClass OSIPiServerMetaClass { get; set; }
		protected OSIPiDataPointMetaClass OSIPiDataPointMetaClass { get; set; }

		/// <summary>
		/// A later version can override this factory to supply a derived server meta class, while
		/// DefineSystemMetaClasses stays shared.
		/// </summary>
		protected virtual OSIPiServerMetaClass CreateOSIPiServerMetaClass( UBIKEnvironment environment ) => new OSIPiServerMetaClass( environment );

		public override UBIKClassList<MetaClass> DefineSystemMetaClasses( UBIKEnvironment environment )
		{
			this.OSIPiServerMetaClass = CreateOSIPiServerMetaClass( environment );
			this.OSIPiDataPointMetaClass = new OSIPiDataPointMetaClass( environment );

			UBIKClassList<MetaClass> classes = new UBIKClassList<MetaClass>();
			classes.Add( this.OSIPiServerMetaClass );
			classes.Add( this.OSIPiDataPointMetaClass );
			return classes;
		}

		public override UBIKClassList<MetaProperty> DefineSystemMetaProperties( UBIKEnvironment environment )
		{
			UBIKClassList<MetaProperty> list = new UBIKClassList<MetaProperty>();
			// AddRangeUnique keeps the list free of duplicate properties.
			list.AddRangeUnique( OSIPiMetaProperties.DefineSystemMetaProperties( environment ) );
			return list;
		}

		public override UBIKClassList<SelectiveList> DefineSystemSelectiveLists( UBIKEnvironment environment )
		{
			var lists = new UBIKClassList<SelectiveList>();

			var sys = new SystemSelectiveList( environment, typeof( OSIPISources ) );
			sys.SetUID( OSIPI_SOURCE_SELECTIVELIST_UID );
			lists.Add( sys );

			return lists;
		}

		public override void UpdateSystemContent( UBIKEnvironment environment )
		{
			// If RefControlData is missing or is not a ReferenceMetaClass, the reference step is
			// skipped but the module record is still updated.
			ReferenceMetaClass mc = environment.GetSystemMetaClass( SystemObjects.RefControlData ) as ReferenceMetaClass;
			if( mc != null )
			{
				DefineSystemReferences( environment, mc );
			}
			UpdateModuleDefinition( environment );
		}

		protected void UpdateModuleDefinition( UBIKEnvironment environment )
		{
			var item = environment.GetSystemMetaClass( SystemObjects.Module ).GetOrCreateInstance( OSIPILiveValueModule.ID );
			item.Name = "OSIPILiveValueServer";
			item.Namespace = "OSIPI";
			// The same description is stored for German and English, each only if that language is
			// registered.
			if( environment.LanguageManager.TryGetLanguageIndex( "de-DE", out int id ) )
			{
				item.SetInternationalDescription( id, "UBIK OSIPI Live Value Server. (C) 2019, Fentalin GmbH" );
			}
			if( environment.LanguageManager.TryGetLanguageIndex( "en-US", out id ) )
			{
				item.SetInternationalDescription( id, "UBIK OSIPI Live Value Server. (C) 2019, Fentalin GmbH" );
			}

			item.Save();
		}

		protected void DefineSystemReferences( UBIKEnvironment environment, ReferenceMetaClass mc )
		{
			Reference sr = mc.GetOrCreateInstance( OSIPiSystemDefinitions_V400.SERVER_REF_UID ) as Reference;
			sr.Name = "REF_OSIPI_SERVER";
			sr.Namespace = "System.Interface.OSIPI";
			sr.TrySetValue( SystemStrings.RunTypeID, (Guid?)OSIPiServerMetaClass.UID );
			sr.Save();
		}
	}
}
