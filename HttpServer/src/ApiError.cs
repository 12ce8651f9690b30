/*
 * An error reply's code and message, both empty strings unless set.
 */
namespace HttpServer
{
    public sealed class ApiError
    {
        public string Code { get; set; } = "";
        public string Message { get; set; } = "";
    }
}
