/*
 * Inspector settings for the login page address: scheme, host, and the environment name placed in
 * its query.
 */
namespace MiriTro.Telroria
{
    [System.Serializable]
    public class TelroriaSSOConfig
    {
        public string scheme;
        public string host;

        [UnityEngine.Tooltip("Value for the env property in the login page query parameters")]
        public Environment env;
        
        public enum Environment
        {
            test,
            prod,
        }
    }
    
}
