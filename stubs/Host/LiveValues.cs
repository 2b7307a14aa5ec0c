// Plain stand-in for the host that loads this plug-in: the live-value server and data-service
// bases, the runtime server and data-point records, and the live value handed to clients.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UBIK.Content;
using UBIK.Interface.LiveValues;
using UBIK.Kernel;

namespace UBIK.LiveValues
{
    public interface ILiveValueServerConfiguration
    {
        Guid UID { get; }

        string Name { get; }

        bool Active { get; }
    }

    public interface IDataPointConfiguration
    {
        string Name { get; }

        Guid Server { get; }
    }

    public class VariableInfo
    {
        public IDataPointConfiguration DataPoint { get; set; }
    }

    /// <summary>
    /// Reads the data points of one server; LastError holds the last error the service reported.
    /// </summary>
    public abstract class DataService
    {
        protected DataService(ILiveValueServerConfiguration server, List<IDataPointConfiguration> dataPoints)
        {
            Server = server;
            DataPoints = dataPoints;
        }

        public ILiveValueServerConfiguration Server { get; }

        public List<IDataPointConfiguration> DataPoints { get; }

        public string LastError { get; private set; }

        public ILiveValueInformation Read(IDataPointConfiguration dataPoint)
        {
            LastError = null;
            return ReadValue(new VariableInfo { DataPoint = dataPoint });
        }

        protected abstract ILiveValueInformation ReadValue(VariableInfo value);

        protected void InternalOnServiceError(string message, Exception exception)
        {
            LastError = message;
            UBIKKernel.LogError(0, this, MethodBase.GetCurrentMethod(), message + (exception == null ? string.Empty : " " + exception.Message));
        }

        public abstract bool OpenConnection();

        public abstract bool CloseConnection();

        public abstract void Shutdown();
    }

    /// <summary>
    /// Base of a live-value module: Start creates one opened data service per active server record,
    /// with the data-point records linked to that server.
    /// </summary>
    public abstract class LiveValueServer
    {
        public UBIKEnvironment Environment { get; protected set; }

        public List<DataService> Services { get; } = new List<DataService>();

        public void Start()
        {
            foreach (var record in GetServerMetaClass().Instances())
            {
                var server = CreateServerConfiguration(record);
                if (server.Active)
                {
                    var dataPoints = GetDataPointMetaClass().Instances().Select(CreateDataPointConfigurationInstance)
                        .Where(dataPoint => dataPoint.Server == server.UID).ToList();
                    var service = CreateDataService(server, dataPoints);
                    if (service.OpenConnection())
                    {
                        Services.Add(service);
                    }
                }
            }
        }

        protected abstract IDataPointConfiguration CreateDataPointConfigurationInstance(ContentClass item);

        protected abstract DataService CreateDataService(ILiveValueServerConfiguration server, List<IDataPointConfiguration> dataPoints);

        protected abstract ILiveValueServerConfiguration CreateServerConfiguration(ContentClass server);

        protected abstract MetaClass GetDataPointMetaClass();

        protected abstract MetaClass GetServerMetaClass();
    }
}

namespace UBIK.Interface.LiveValues
{
    public interface ILiveValueAttribute
    {
        string Key { get; }

        string Description { get; }

        object Value { get; }
    }

    public interface ILiveValueInformation
    {
        object Value { get; }

        DateTime ReadTimeStamp { get; }

        List<ILiveValueAttribute> Attributes { get; }
    }

    /// <summary>
    /// Runtime record of a live-value server; the login is its LOGINNAME and PASSWORD values.
    /// </summary>
    public class LiveValueServer : ContentClass
    {
        public virtual bool ACTIVE => TryGetPropertyValue("ACTIVE", out bool value) && value;

        public virtual int UPDATE_INTERVAL => TryGetPropertyValue("UPDATE_INTERVAL", out int value) ? value : 0;

        public virtual string URL => TryGetPropertyValue("URL", out string value) ? value : null;

        /// <summary>
        /// Null when neither login name nor password is set.
        /// </summary>
        public virtual BasicAuthServiceLogin ServiceLogin
        {
            get
            {
                TryGetPropertyValue("LOGINNAME", out string loginName);
                TryGetPropertyValue("PASSWORD", out string password);
                return loginName == null && password == null ? null : new BasicAuthServiceLogin { UserName = loginName, Password = password };
            }
        }
    }

    /// <summary>
    /// Runtime record of a live-value data point.
    /// </summary>
    public class LiveValueDataPoint : ContentClass
    {
    }
}

namespace UBIK.Service.DTO.V264
{
    public class LiveValueAttribute<T> : ILiveValueAttribute
    {
        public string Key { get; set; }

        public string Description { get; set; }

        public T Value { get; set; }

        object ILiveValueAttribute.Value => Value;
    }

    public class LiveValue264 : ILiveValueInformation
    {
        public object Value { get; set; }

        public DateTime ReadTimeStamp { get; set; }

        public List<ILiveValueAttribute> Attributes { get; } = new List<ILiveValueAttribute>();

        /// <summary>
        /// False when an attribute of that key is already there.
        /// </summary>
        public bool TryAddAttribute(ILiveValueAttribute attribute)
        {
            if (Attributes.Any(a => a.Key == attribute.Key))
            {
                return false;
            }
            Attributes.Add(attribute);
            return true;
        }
    }
}
