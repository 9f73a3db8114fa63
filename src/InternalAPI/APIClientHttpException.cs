namespace SharedFrontend.InternalAPI;

/// <summary>
/// A failed response from the API, with the body it sent.
/// </summary>
public class APIClientHttpException : HttpRequestException
{
    public APIClientHttpException(HttpResponseMessage httpResponseMessage, string responseBody)
        : base($"The API answered {(int)httpResponseMessage.StatusCode} {httpResponseMessage.ReasonPhrase}", null, httpResponseMessage.StatusCode)
    {
        HttpResponseMessage = httpResponseMessage;
        ResponseBody = responseBody;
    }

    public HttpResponseMessage HttpResponseMessage { get; }
    public string ResponseBody { get; }
}
