// Plain stand-in for the host that loads this plug-in: an in-memory environment holding meta
// classes, properties, selective lists and records by UID, and logging to standard error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UBIK.Content;
using UBIK.Kernel.DataModel.ConfigurationSchema;

namespace UBIK.Kernel
{
    public enum SystemObjects
    {
        SERVER,
        SERVER_LIVEVALUE,
        DATA_POINT_LIVEVALUE,
        Module,
        RefControlData
    }

    public enum MetaClassTypes
    {
        Standard,
        Serverconfiguration
    }

    public enum PropertyTypes
    {
        UBIKObject,
        SelectivelistItem
    }

    public enum PropertyIndexTypes
    {
        none,
        indexed
    }

    /// <summary>
    /// Names of the properties every record may carry.
    /// </summary>
    public static class SystemStrings
    {
        public const string ObjectName = "NAME";
        public const string ObjectDesc = "DESCR";
        public const string RunTypeID = "RUNTYPEID";
    }

    public static class UBIKKernel
    {
        public static void LogException(int code, object sender, Exception exception)
        {
            Write("EXCEPTION", code, sender, exception.GetType().Name + ": " + exception.Message);
        }

        public static void LogError(int code, object sender, MethodBase method, string text)
        {
            Write("ERROR", code, sender, method?.Name + ": " + text);
        }

        public static void LogWarning(MethodBase method, int code, object sender, string text)
        {
            Write("WARNING", code, sender, method?.Name + ": " + text);
        }

        public static void LogInformation(MethodBase method, int code, string text, object sender)
        {
            Write("INFO", code, sender, method?.Name + ": " + text);
        }

        private static void Write(string level, int code, object sender, string text)
        {
            Console.Error.WriteLine($"{level} {code} {sender?.GetType().Name}: {text.Replace(System.Environment.NewLine, " ")}");
        }
    }

    public class UBIKClassList<T> : List<T>
    {
        public void AddRangeUnique(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                if (!Contains(item))
                {
                    Add(item);
                }
            }
        }
    }

    public class LanguageManager
    {
        private readonly List<string> languages;

        public LanguageManager(params string[] languages)
        {
            this.languages = languages.ToList();
        }

        public bool TryGetLanguageIndex(string language, out int index)
        {
            index = languages.IndexOf(language);
            return index >= 0;
        }
    }

    /// <summary>
    /// Holds the schema and the saved records; a new environment has only the system meta classes.
    /// </summary>
    public class UBIKEnvironment
    {
        private readonly Dictionary<SystemObjects, MetaClass> systemMetaClasses = new Dictionary<SystemObjects, MetaClass>();

        public UBIKEnvironment()
        {
            foreach (SystemObjects systemObject in Enum.GetValues(typeof(SystemObjects)))
            {
                var metaClass = systemObject == SystemObjects.RefControlData ? new ReferenceMetaClass() : new MetaClass();
                metaClass.Init(this, Guid.NewGuid(), systemObject.ToString());
                systemMetaClasses[systemObject] = metaClass;
                MetaClasses[metaClass.UID] = metaClass;
            }
        }

        public LanguageManager LanguageManager { get; } = new LanguageManager("en-US", "de-DE");

        public Dictionary<Guid, MetaClass> MetaClasses { get; } = new Dictionary<Guid, MetaClass>();

        public Dictionary<Guid, MetaProperty> MetaProperties { get; } = new Dictionary<Guid, MetaProperty>();

        public Dictionary<Guid, SelectiveList> SelectiveLists { get; } = new Dictionary<Guid, SelectiveList>();

        public Dictionary<Guid, RelationalObject> Records { get; } = new Dictionary<Guid, RelationalObject>();

        public MetaClass GetSystemMetaClass(SystemObjects systemObject)
        {
            return systemMetaClasses[systemObject];
        }

        public DataFactory UBIKDataFactory()
        {
            return new DataFactory(this);
        }
    }

    public class DataFactory
    {
        private readonly UBIKEnvironment environment;

        public DataFactory(UBIKEnvironment environment)
        {
            this.environment = environment;
        }

        public MetaClass MetaClass(Guid uid)
        {
            return environment.MetaClasses.TryGetValue(uid, out var metaClass) ? metaClass : null;
        }

        public RelationalObject ContentObject(Guid uid)
        {
            return environment.Records.TryGetValue(uid, out var record) ? record : null;
        }
    }

    public class MetaClass
    {
        public Guid UID { get; protected set; }

        public UBIKEnvironment Environment { get; protected set; }

        public string Name { get; protected set; }

        public string Namespace { get; protected set; }

        public string Description { get; protected set; }

        public Guid ModuleId { get; protected set; }

        public List<Guid> MetaProperties { get; protected set; } = new List<Guid>();

        public virtual MetaClass Inheritance { get; set; }

        public virtual MetaClassTypes ClassType { get; set; }

        /// <summary>
        /// The CLR type of this class's records; set from the definitions' runtime type name.
        /// </summary>
        public virtual Type RuntimeType { get; set; } = typeof(ContentClass);

        internal void Init(UBIKEnvironment environment, Guid uid, string name)
        {
            Environment = environment;
            UID = uid;
            Name = name;
        }

        public List<ContentClass> Instances()
        {
            return Environment.Records.Values.OfType<ContentClass>().Where(record => record.MetaClass.UID == UID).ToList();
        }

        /// <summary>
        /// A new record is unsaved until its Save; the saved record of that UID is returned as is.
        /// </summary>
        public ContentClass GetOrCreateInstance(Guid uid)
        {
            if (Environment.Records.TryGetValue(uid, out var saved))
            {
                return (ContentClass)saved;
            }
            var record = (ContentClass)Activator.CreateInstance(RuntimeType);
            record.UID = uid;
            record.Environment = Environment;
            record.MetaClass = this;
            return record;
        }

        public ContentClass CreateNewInstance()
        {
            return GetOrCreateInstance(Guid.NewGuid());
        }
    }

    public class ReferenceMetaClass : MetaClass
    {
        public override Type RuntimeType { get; set; } = typeof(Reference);
    }

    /// <summary>
    /// A reference record; its RunTypeID value names the meta class it points at.
    /// </summary>
    public class Reference : ContentClass
    {
    }

    public class MetaProperty
    {
        public Guid UID { get; protected set; }

        public string Name { get; protected set; }

        public string Namespace { get; protected set; }

        public PropertyTypes Type { get; protected set; }

        public PropertyIndexTypes IndexType { get; set; }

        public Guid MetaReferenceID { get; protected set; }

        public Guid SelectiveListID { get; protected set; }
    }

    public class SelectiveList
    {
        public Guid UID { get; protected set; }

        public string Name { get; protected set; }

        public Dictionary<int, string> Items { get; } = new Dictionary<int, string>();
    }

    /// <summary>
    /// Values are kept by property name; a linked object is kept as its UID.
    /// </summary>
    public class BaseClass
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Guid UID { get; internal set; }

        public UBIKEnvironment Environment { get; internal set; }

        public MetaClass MetaClass { get; internal set; }

        public string Name
        {
            get { return TryGetValue(SystemStrings.ObjectName, out string name) ? name : null; }
            set { TrySetValue(SystemStrings.ObjectName, value); }
        }

        public string Namespace { get; set; }

        public Dictionary<int, string> InternationalDescriptions { get; } = new Dictionary<int, string>();

        public void SetInternationalDescription(int languageIndex, string description)
        {
            InternationalDescriptions[languageIndex] = description;
        }

        /// <summary>
        /// True only when a value of type T is stored; a stored Guid also reads as Guid?.
        /// </summary>
        public bool TryGetValue<T>(string name, out T value)
        {
            if (values.TryGetValue(name, out var stored) && stored is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }

        public bool TrySetValue<T>(string name, T value)
        {
            values[name] = value;
            return true;
        }
    }

    /// <summary>
    /// Login of a server record; the stand-in keeps the password as it was given.
    /// </summary>
    public class BasicAuthServiceLogin
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string GetDecryptedPassword()
        {
            return Password;
        }
    }
}

namespace UBIK.Kernel.DataModel.ConfigurationSchema
{
    public class RelationalObject : BaseClass
    {
        public void Save()
        {
            Environment.Records[UID] = this;
        }

        public bool TryGetLinkedObject<T>(string name, out T linked) where T : RelationalObject
        {
            linked = null;
            if (TryGetValue(name, out Guid? uid) && Environment.Records.TryGetValue(uid.Value, out var record))
            {
                linked = record as T;
            }
            return linked != null;
        }

        public bool TrySetLinkedObject(string name, RelationalObject linked)
        {
            return TrySetValue(name, linked?.UID);
        }
    }
}
