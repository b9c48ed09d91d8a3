/*
 * Writes an MVC action's result as a JSON envelope: ExecuteResult copies Status, Message, Html and
 * Data into a JsonResponse and serializes it straight to the response output, with camel-cased
 * names and ISO dates.
 */
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace ZalmeTra.App.Helpers
{
	public class JsonResponseResult : ActionResult
    {
        public string Status { get; set; }

        public string Message { get; set; }

        public string Html { get; set; }

        public object Data { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            context.HttpContext.Response.ContentType = "application/json";

            // Set some serializer settings to allow circular references
            JsonSerializer serializer = new JsonSerializer();
            serializer.ContractResolver = new CamelCasePropertyNamesContractResolver();
            // Ignore skips any property that points back to an object already being written, so
            // cyclic object graphs in Data serialize instead of failing.
            serializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            serializer.Converters.Add(new IsoDateTimeConverter());

            // Wrap data in the generic JsonResponse class
            JsonResponse response = new JsonResponse { Status = this.Status, Message = this.Message, Html = this.Html, Data = this.Data };
            
            // Serialize
            serializer.Serialize(context.HttpContext.Response.Output, response);
        }
    }
}
