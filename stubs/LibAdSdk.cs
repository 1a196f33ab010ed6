// Replacement for the outside libraries AdSdk (adapter types) and SdkKeys (key store): plain stand-ins; the store holds no key.
namespace AdSdk
{
    public enum SDKStatus
    {
        NONE = 0,
        WAITING = 1,
        FAILED = 2
    }

    /// <summary>What an adapter reports about its SDK. A struct: a fresh adapter reads status NONE.</summary>
    public struct SdkInfo
    {
        public string name;
        public SDKStatus status;
        public string message;

        public SdkInfo(string name, SDKStatus status, string message)
        {
            this.name = name;
            this.status = status;
            this.message = message;
        }
    }

    public interface ISdkAdapter
    {
        SdkInfo info { get; }
        void Init(string name);
    }
}

namespace SdkKeys
{
    /// <summary>No keys are kept here: every key asked for is empty.</summary>
    public static class KeyStore
    {
        public static string GetKey(string id)
        {
            return string.Empty;
        }
    }
}
