// Plain stand-in for the host that loads this plug-in: records and the wrappers over them.
using UBIK.Kernel.DataModel.ConfigurationSchema;

namespace UBIK.Content
{
    public class ContentClass : RelationalObject
    {
        public bool TryGetPropertyValue<T>(string name, out T value)
        {
            return TryGetValue(name, out value);
        }

        public bool TrySetPropertyValue<T>(string name, T value)
        {
            return TrySetValue(name, value);
        }
    }

    /// <summary>
    /// Wraps a record that IsValidInstance accepts; otherwise WrappedContent stays null.
    /// </summary>
    public abstract class ContentWrapper
    {
        protected ContentWrapper(ContentClass content)
        {
            if (IsValidInstance(content))
            {
                WrappedContent = content;
            }
        }

        public ContentClass WrappedContent { get; }

        protected abstract bool IsValidInstance(ContentClass content);
    }
}
