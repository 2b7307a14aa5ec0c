// Plain stand-in for the host that loads this plug-in: system definitions and their installation
// into an environment.
using System;
using System.Collections.Generic;
using System.Linq;
using UBIK.Kernel;

namespace UBIK.Data
{
    public interface ISystemDefinitions
    {
        UBIKClassList<MetaProperty> DefineSystemMetaProperties(UBIKEnvironment environment);

        UBIKClassList<SelectiveList> DefineSystemSelectiveLists(UBIKEnvironment environment);

        UBIKClassList<MetaClass> DefineSystemMetaClasses(UBIKEnvironment environment);

        UBIKClassList<MetaClass> DefineSystemClassifications(UBIKEnvironment environment);

        void UpdateSystemContent(UBIKEnvironment environment);

        string SystemRuntypeName(MetaClass metaClass);
    }

    public abstract class SystemDefinitionsBase : ISystemDefinitions
    {
        public abstract Version Version { get; }

        public abstract UBIKClassList<MetaProperty> DefineSystemMetaProperties(UBIKEnvironment environment);

        public abstract UBIKClassList<SelectiveList> DefineSystemSelectiveLists(UBIKEnvironment environment);

        public abstract UBIKClassList<MetaClass> DefineSystemMetaClasses(UBIKEnvironment environment);

        public abstract UBIKClassList<MetaClass> DefineSystemClassifications(UBIKEnvironment environment);

        public abstract void UpdateSystemContent(UBIKEnvironment environment);

        /// <summary>
        /// Null keeps the meta class's own runtime type.
        /// </summary>
        public virtual string SystemRuntypeName(MetaClass metaClass)
        {
            return null;
        }
    }

    public interface ISystemDefinitionProvider
    {
        void Install(UBIKEnvironment environment);
    }

    public abstract class SystemDefinitionProviderBase : ISystemDefinitionProvider
    {
        private readonly ISystemDefinitions[] definitions;

        protected SystemDefinitionProviderBase(ISystemDefinitions[] definitions)
        {
            this.definitions = definitions;
        }

        public abstract Guid ModuleID { get; }

        /// <summary>
        /// Runs each definitions version in the order given; a later item with the same UID
        /// replaces the earlier one.
        /// </summary>
        public void Install(UBIKEnvironment environment)
        {
            foreach (var version in definitions)
            {
                foreach (var property in version.DefineSystemMetaProperties(environment))
                {
                    environment.MetaProperties[property.UID] = property;
                }
                foreach (var list in version.DefineSystemSelectiveLists(environment))
                {
                    environment.SelectiveLists[list.UID] = list;
                }
                foreach (var metaClass in version.DefineSystemMetaClasses(environment).Concat(version.DefineSystemClassifications(environment)))
                {
                    var typeName = version.SystemRuntypeName(metaClass);
                    if (typeName != null)
                    {
                        metaClass.RuntimeType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null);
                    }
                    environment.MetaClasses[metaClass.UID] = metaClass;
                }
                version.UpdateSystemContent(environment);
            }
        }
    }
}

namespace UBIK.Data.SystemDefinitions
{
    public class SystemDesignMetaClass : MetaClass
    {
        protected void InitUidAndEnvironment(Guid uid, UBIKEnvironment environment)
        {
            UID = uid;
            Environment = environment;
        }

        protected void InitStrings(string name, string nameSpace, string description)
        {
            Name = name;
            Namespace = nameSpace;
            Description = description;
        }

        protected void SetModuleId(Guid moduleId)
        {
            ModuleId = moduleId;
        }

        protected void DefineMetaProperties(List<Guid> metaProperties)
        {
            MetaProperties = metaProperties;
        }
    }

    public class SystemDesignMetaProperty : MetaProperty
    {
        public static SystemDesignMetaProperty CreateSystemDesignMetaProperty(UBIKEnvironment environment, PropertyTypes type, string name, string nameSpace, Guid uid)
        {
            return new SystemDesignMetaProperty { Type = type, Name = name, Namespace = nameSpace, UID = uid };
        }

        public void SetMetaReferenceID(Guid referenceUid)
        {
            MetaReferenceID = referenceUid;
        }

        public void SetSelectiveList(Guid selectiveListUid)
        {
            SelectiveListID = selectiveListUid;
        }
    }

    /// <summary>
    /// A selective list with one item per value of an enum, keyed by its integer.
    /// </summary>
    public class SystemSelectiveList : SelectiveList
    {
        public SystemSelectiveList(UBIKEnvironment environment, Type enumType)
        {
            Name = enumType.Name;
            foreach (var value in Enum.GetValues(enumType))
            {
                Items[(int)value] = value.ToString();
            }
        }

        public void SetUID(Guid uid)
        {
            UID = uid;
        }
    }

    /// <summary>
    /// UIDs of the host's live-value server properties.
    /// </summary>
    public static class LiveValueMetaProperties
    {
        public static readonly Guid PROPERTY_UID_ACTIVE = new Guid("3b7e1d52-5c1a-4f0e-9a51-2f6f0b1c7a01");
        public static readonly Guid PROPERTY_UID_URL = new Guid("3b7e1d52-5c1a-4f0e-9a51-2f6f0b1c7a02");
        public static readonly Guid PROPERTY_UID_UPDATE_INTERVAL = new Guid("3b7e1d52-5c1a-4f0e-9a51-2f6f0b1c7a03");
        public static readonly Guid PROPERTY_UID_FORMATTING_CULTURE = new Guid("3b7e1d52-5c1a-4f0e-9a51-2f6f0b1c7a04");
        public static readonly Guid PROPERTY_UID_TRIM_LEADING_ZEROES = new Guid("3b7e1d52-5c1a-4f0e-9a51-2f6f0b1c7a05");
    }

    /// <summary>
    /// UIDs of the host's session properties.
    /// </summary>
    public static class SessionMetaProperties
    {
        public static readonly Guid PROPERTY_UID_LOGINNAME = new Guid("3b7e1d52-5c1a-4f0e-9a51-2f6f0b1c7a06");
        public static readonly Guid PROPERTY_UID_PASSWORD = new Guid("3b7e1d52-5c1a-4f0e-9a51-2f6f0b1c7a07");
    }
}
