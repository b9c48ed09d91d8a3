/*
 * Property bag that carries a status, target, HTML fragment, data and message.
 */
namespace ZalmeTra.App.Helpers
{
    public class JsonResponse
    {
        public string Status { get; set; }
        public string To { get; set; }
        public string Html { get; set; }
        public object Data { get; set; }
        public string Message { get; set; }
    }
}
