using System;

namespace control_inventario_ce
{
    // Message holds the server's JSON body: callers parse MessageResponse out of it
    public class ServerApiException : Exception
    {
        /// <summary>
        /// Request throws this with the HTTP error response body passed unchanged as Message.
        /// </summary>
        public ServerApiException(String json) : base(json)
        {
        }
    }
}
