/*
 * Exception that carries an HTTP ResponseCode. With no argument the code is InternalServerError,
 * and neither constructor sets a message.
 */
namespace cydarel.proto.http
{
    [System.Serializable]
    public class HttpResponseException: System.Exception
    {
        /// <summary>
        /// Public and mutable, so a catcher can read or change the code.
        /// </summary>
        public ResponseCode Code;

        public HttpResponseException()
        {
            Code = ResponseCode.InternalServerError;
        }

        public HttpResponseException( ResponseCode code )
            :base()
        {
            Code = code;
        }
    }
}
