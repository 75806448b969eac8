/*
 * The HTTP status codes the debug server answers with, and the WebSocket close codes
 * (RFC 6455) its socket errors carry.
 */
namespace cydarel.proto.http
{
    public enum ResponseCode
    {
        OK = 200,
        BadRequest = 400,
        NotFound = 404,
        MethodNotAllowed = 405,
        InternalServerError = 500
    }

    public enum WebSocketStatus
    {
        NormalClosure = 1000,
        GoingAway = 1001,
        ProtocolError = 1002,
        PolicyViolation = 1008,
        PayloadTooLarge = 1009,
        InternalError = 1011
    }
}
