// Plain stand-in for the host that loads this plug-in: its plug-in contracts.
using UBIK.Data;
using UBIK.Kernel;

namespace UBIK.Injection
{
    /// <summary>
    /// The contract a plug-in is exported under; the host finds exports by it through MEF.
    /// </summary>
    public interface IUbikPlugin
    {
    }

    /// <summary>
    /// A plug-in that the host initializes with its environment and whose schema it installs.
    /// </summary>
    public interface IUbikModule
    {
        void Initialize(UBIKEnvironment environment);

        bool Initialized();

        void Terminate();

        ISystemDefinitionProvider SystemDefinitionsProvider { get; }
    }

    public enum TargetApplication
    {
        All,
        Server
    }
}
