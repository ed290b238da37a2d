/*
 * Wraps a typed payload with a response code and message, plus document number and currency
 * strings.
 */
namespace control_inventario_ce.Data
{
    public class ResponseMessage<T>
    {
        public string CodResponse { get; set; }
        public string MessageResponse { get; set; }
        public T DataResponse { get; set; }
        public string DocNumResponse { get; set; }
        public string DocumentCurrency { get; set; }
    }
}
