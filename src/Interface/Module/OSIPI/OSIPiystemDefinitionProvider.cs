/*
 * Lazily created singleton that passes both definition versions, 4.0 then 4.4, to the base
 * provider under the OSIPI module id.
 */
using System;
using UBIK.Data;

namespace UBIK.Interface.Module.OSIPI
{
	public class OSIPiystemDefinitionProvider : SystemDefinitionProviderBase
	{
		private static OSIPiystemDefinitionProvider instance;

		public override Guid ModuleID => OSIPILiveValueModule.ID;

		public static OSIPiystemDefinitionProvider Instance => instance ?? ( instance = new OSIPiystemDefinitionProvider() );

		private OSIPiystemDefinitionProvider() : base( new ISystemDefinitions[] { new OSIPiSystemDefinitions_V400(), new OSIPiSystemDefinitions_V440() } )
		{
		}
	}
}
