/*
 * Turns a WebSocketStatus into a short English description. Each listed status has its own fixed
 * text, and any other status falls through to a generic one.
 */
namespace cydarel.proto.http
{
    public static class WebSocketUtils
    {
        public static string CodeToString( WebSocketStatus code )
        {
            switch( code )
            {
                case WebSocketStatus.NormalClosure:
                    return "Closing connection";

                case WebSocketStatus.GoingAway:
                    return "Going away";

                // A protocol error is described as a failed extension negotiation, not with a
                // general protocol wording.
                case WebSocketStatus.ProtocolError:
                    return "No extended protocol negotiated";

                case WebSocketStatus.PolicyViolation:
                    return "Policy violation";

                case WebSocketStatus.PayloadTooLarge:
                    return "Max payload size exceeded";

                case WebSocketStatus.InternalError:
                    return "Fatal error";

                // Any status without its own case falls here, including values not named in
                // WebSocketStatus.
                default:
                    return "Unknown Error";
            }
        }
    }
}
