/*
 * Exception that carries a WebSocketStatus. With no argument the code is GoingAway, and neither
 * constructor sets a message.
 */
namespace cydarel.proto.http
{
    [System.Serializable]
    public class WebSocketException: System.Exception
    {
        /// <summary>
        /// Public and mutable, so a catcher can read or change the status.
        /// </summary>
        public WebSocketStatus Code;

        public WebSocketException()
        {
            Code = WebSocketStatus.GoingAway;
        }

        public WebSocketException( WebSocketStatus code )
            :base()
        {
            Code = code;
        }
    }
}
