// Stand-in for the ModernHttpClient package: NativeMessageHandler, which ValtaNex's
// ModernHttpClientFactory hands to Flurl. Here it is the plain .NET handler.
using System.Net.Http;

namespace ModernHttpClient
{
	public class NativeMessageHandler : HttpClientHandler
	{
	}
}
