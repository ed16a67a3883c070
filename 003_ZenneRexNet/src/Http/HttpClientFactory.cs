namespace ZenneRex.Net.Http
{
    /// <summary>
    /// low level HTTP client factory, create HTTP request & client
    /// </summary>
    public static class HttpClientFactory
    { 
	    /// <summary>
	    /// Defaults to HTTP/1.1, the only version the parser can write.
	    /// </summary>
	    public static IHttpClient CreateClient (HttpVersion version = HttpVersion.V1_1)
	    {
	        return new HttpClient(version);
	    }
    }
}
