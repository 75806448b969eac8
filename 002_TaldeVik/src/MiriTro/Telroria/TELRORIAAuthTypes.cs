/*
 * Data classes that JsonUtility fills from JSON in the login web view's messages, plus string
 * constants for the message type field. Field names must match the JSON keys exactly, since
 * JsonUtility maps by name and leaves unmatched fields at their defaults. Message is the root, and
 * its type is compared with MessageTypes to choose the outcome.
 */
namespace MiriTro.Telroria
{
    public class MessageTypes
    {
        /// <summary>
        /// The value, not the member name, is what Message.type is compared with.
        /// </summary>
        public const string fullfilled_authenticated = "fullfiled_authenticated";
        public const string fullfiled_authZNo = "fullfiled_authZNo";
        public const string userClose = "userClose";
        public const string error = "error";
    }
    
    /// <summary>
    /// JsonUtility leaves a flag false when its key is absent.
    /// </summary>
    [System.Serializable]
    public class AuthZResources
    {
        public bool TELRORIA;
        public bool TELRORIA2;
        public bool CTV;
    }
    
    [System.Serializable]
    public class JsigBlock
    {
        public string nonce;
        public string timestamp;
        public string version;
        public string signature;
    }
    
    [System.Serializable]
    public class Attributes
    {
        public string province;
        public string ais_comment;
        public string postal_code;
        public string email;
        public string aisuid;
    }

    [System.Serializable]
    public class Identity
    {
        public Attributes attributes;
        public string[] parental_control_limits;
        public string name_id;
        public string authn_info;
        public string aisuid;
    }

    [System.Serializable]
    public class IdentityToken
    {
        public string platform_id;
        public JsigBlock jsig_block;
        public string _type;
        public Identity identity;
    }

    [System.Serializable]
    public class SignInBdu
    {
        public string name;
        public string displayName;
        public string urn;
        public string logo;
    }

    [System.Serializable]
    public class AuthzToken
    {
        public string _type;
        public string resource;
        public string security_token;
        public string expires;
        public int servertime;
        public string platform_id;
        public JsigBlock jsig_block;
        public string message;
        public bool authorization;
    }
    
    /// <summary>
    /// TelroriaAuthenticationService reads only type and error; the raw JSON, stored as
    /// credentials, keeps everything.
    /// </summary>
    [System.Serializable]
    public class Message
    {
        public bool authenticated;
        public bool passedAuthNStep;
        public bool passedAuthZStep;
        public AuthZResources authZ_resources;


        public IdentityToken identity_token;
        public string type;

        public SignInBdu signInBdu;
        public AuthzToken[] authzTokens;
        public string cmd;
        public string error;
    }
}
