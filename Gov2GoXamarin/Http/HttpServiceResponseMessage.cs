/*
 * Pairs a raw response with its deserialized body; either may be null when sending or parsing
 * failed.
 */
using System.Net.Http;

namespace Gov2GoXamarin.Http
{
    public class HttpServiceResponseMessage<T>
    {
        public HttpResponseMessage Response { get; set; }

        public T ContentData { get; set; }
    }
}
