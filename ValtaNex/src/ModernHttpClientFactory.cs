using System.Net.Http;

using Flurl.Http.Configuration;

using ModernHttpClient;

namespace ValtaNex {

    public class ModernHttpClientFactory : DefaultHttpClientFactory {

        public override HttpMessageHandler CreateMessageHandler() {
            // Returns a new NativeMessageHandler on each call, while the inherited factory code
            // still creates the HttpClient.
            return new NativeMessageHandler();
        }
    }
}
