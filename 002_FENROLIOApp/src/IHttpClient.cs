/*
 * Declares HttpClientRequest overloads that all return a task of HttpResponseMessage; they differ
 * in what goes with the call: a typed body, an authorization value with an isBase64Conversion flag
 * and a HttpClientWrapper.AuthorizationScheme, a header dictionary, or a ServiceHeader.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace ALNERA.Services
{
    public interface IHttpClient
    {

        Task<HttpResponseMessage> HttpClientRequest<T>(T requestParam, string serviceUrl, HttpMethod httpMethod);

        Task<HttpResponseMessage> HttpClientRequest(string serviceUrl, HttpMethod httpMethod);

        Task<HttpResponseMessage> HttpClientRequest(string authorizationData, string serviceUrl, HttpMethod httpMethod, bool isBase64Conversion, HttpClientWrapper.AuthorizationScheme scheme);

        Task<HttpResponseMessage> HttpClientRequest<T>(T requestParam, string authorizationData, string serviceUrl, HttpMethod httpMethod, bool isBase64Conversion, HttpClientWrapper.AuthorizationScheme authorizationScheme);

        Task<HttpResponseMessage> HttpClientRequest<T>(T requestParam, Dictionary<string, string> headerParams, string serviceUrl, HttpMethod httpMethod);

        /// <summary>
        /// ServiceHeader exposes ToDictionary with UniqueKey and Token entries, the same shape that
        /// the headerParams dictionary overload takes.
        /// </summary>
        Task<HttpResponseMessage> HttpClientRequest(ServiceHeader serviceHeader, string serviceUrl, HttpMethod httpMethod);
        Task<HttpResponseMessage> HttpClientRequest(ServiceHeader ServiceHeader, object apiHeader, string serviceUrl, HttpMethod httpMethod);
    }
}
