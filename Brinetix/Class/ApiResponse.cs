/*
 * Generic envelope pairing a success flag with a typed payload and optional error details.
 */
namespace Brinetix.Class
{
    public class ApiResponse<TModel>
    {
        public bool Success { get; set; }
        public TModel Data { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

    }
}
