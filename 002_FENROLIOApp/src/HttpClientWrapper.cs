using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace ALNERA.Services
{
    /// <summary>
    /// Http client wrapper class.
    /// </summary>
    public class HttpClientWrapper : IHttpClient
    {
        /// <summary>
        /// Authorization types.
        /// </summary>
        public enum AuthorizationScheme
        {
            /// <summary>
            /// The member names are written verbatim as the scheme in the Authorization header, so
            /// renaming one changes what the server receives.
            /// </summary>
            Bearer,
            Basic
        }

        /// <summary>
        /// The HTTP client.
        /// </summary>
        private readonly HttpClient httpClient;

        /// <summary>
        /// The request message.
        /// </summary>
        private HttpRequestMessage requestMessage;

        /// <summary>
        /// Initializes a new instance of the HttpClientWrapper class.
        /// </summary>
        public HttpClientWrapper()
        {
            // Passing false leaves the handler undisposed when the client is disposed; this one
            // client sends every request from this wrapper.
            this.httpClient = new HttpClient(new HttpClientHandler(), false);
        }

        /// <summary>
        /// Communicates the service through POST/PUT endpoint service. The method have asynchrounos
        /// implementation.
        /// </summary>
        /// <typeparam name="T">Request data type.</typeparam>
        /// <param name="requestParam">Request data.</param>
        /// <param name="serviceUrl">The service URL.</param>
        /// <param name="httpMethod">HTTP method.</param>
        /// <returns>The response content.</returns>
        public async Task<HttpResponseMessage> HttpClientRequest<T>(T requestParam, string serviceUrl, HttpMethod httpMethod)
        {
            // No Authorization header is added; a body is attached only when requestParam differs
            // from default(T).
            this.requestMessage = new HttpRequestMessage(httpMethod, serviceUrl);
            this.SetRequestData<T>(requestParam);
            return this.httpClient.SendAsync(this.requestMessage).Result;
        }

        /// <summary>
        /// Creates the request.
        /// </summary>
        /// <returns>The request.</returns>
        /// <param name="method">Method.</param>
        /// <param name="requestUrl">Request URL.</param>
        private HttpRequestMessage CreateRequest(HttpMethod method, string requestUrl)
        {
            this.requestMessage = new HttpRequestMessage(method, requestUrl);
            return this.requestMessage;
        }


        /// <summary>
        /// Communicates the service through GET/DELETE endpoint service. The method have asynchrounos
        /// implementation.
        /// </summary>
        /// <param name="serviceUrl">Service url.</param>
        /// <param name="httpMethod">HTTP method.</param>
        /// <returns>The response content.</returns>
        public async Task<HttpResponseMessage> HttpClientRequest(string serviceUrl, HttpMethod httpMethod)
        {
            // Sends neither a body nor extra headers.
            this.requestMessage = new HttpRequestMessage(
                httpMethod,
                serviceUrl);
            return this.httpClient.SendAsync(this.requestMessage).Result;
        }

        /// <summary>
        ///  Communicates the service through GET endpoint service. The method have asynchrounos
        /// implementation.
        /// </summary>
        /// <param name="authorizationData">Authorization data.</param>
        /// <param name="serviceUrl">Service url.</param>
        /// <param name="httpMethod">HTTP method.</param>
        /// <param name="isBase64Conversion">If set to <c>true</c> is base64Conversion.</param>
        /// <param name="authorizationScheme">HTTP Authorization Scheme.</param>
        /// <returns>The response content.</returns>
        public async Task<HttpResponseMessage> HttpClientRequest(string authorizationData, string serviceUrl, HttpMethod httpMethod, bool isBase64Conversion, AuthorizationScheme authorizationScheme)
        {
            this.requestMessage = new HttpRequestMessage(httpMethod, serviceUrl);

            // Base64 of the UTF-8 bytes: every 3 bytes become 4 characters, so a 9-byte value
            // becomes 12 characters and a 10-byte value becomes 16 with padding.
            if (isBase64Conversion)
            {
                authorizationData = Convert.ToBase64String(Encoding.UTF8.GetBytes(authorizationData));
            }

            // The enum formats by name, giving "Bearer <data>" or "Basic <data>"; Headers.Add
            // validates the value and throws FormatException when it does not parse.
            this.requestMessage.Headers.Add("Authorization", string.Format("{0} {1}", authorizationScheme, authorizationData));

            return this.httpClient.SendAsync(this.requestMessage).Result;
        }

        /// <summary>
        /// Communicates the service through POST/PUT endpoint service. The method have asynchrounos
        /// implementation.
        /// </summary>
        /// <typeparam name="T">Request data type.</typeparam>
        /// <param name="requestParam">Request param.</param>
        /// <param name="serviceUrl">Service url.</param>
        /// <param name="httpMethod">HTTP method.</param>
        /// <returns>The response content.</returns>
        public async Task<HttpResponseMessage> HttpClientRequest<T>(T requestParam, string authorizationData, string serviceUrl, HttpMethod httpMethod, bool isBase64Conversion, AuthorizationScheme authorizationScheme)
        {
            this.requestMessage = new HttpRequestMessage(httpMethod, serviceUrl);
            if (isBase64Conversion)
            {
                authorizationData = Convert.ToBase64String(Encoding.UTF8.GetBytes(authorizationData));
            }
            // The body goes on Content and Authorization on the request headers, so the order of
            // these two steps does not matter.
            this.SetRequestData<T>(requestParam);
            this.requestMessage.Headers.Add("Authorization", string.Format("{0} {1}", authorizationScheme, authorizationData));
            return this.httpClient.SendAsync(this.requestMessage).Result;
        }

        /// <summary>
        /// Communicates the service through POST/PUT/GET endpoint service. The method have
        /// asynchrounos implementation.
        /// </summary>
        /// <typeparam name="T">Request data type.</typeparam>
        /// <param name="requestParam">Request param.</param>
        /// <param name="headerParams">Header parameters.</param>
        /// <param name="serviceUrl">Service url.</param>
        /// <param name="httpMethod">HTTP method.</param>
        /// <returns>The response content.</returns>
        public async Task<HttpResponseMessage> HttpClientRequest<T>(T requestParam, Dictionary<string, string> headerParams, string serviceUrl, HttpMethod httpMethod)
        {
            this.requestMessage = new HttpRequestMessage(httpMethod, serviceUrl);
            this.SetRequestData<T>(requestParam);
            // A null dictionary throws here. Request headers reject content header names such as
            // Content-Type with InvalidOperationException.
            foreach (var param in headerParams)
            {
                this.requestMessage.Headers.Add(param.Key, param.Value);
            }

            return this.httpClient.SendAsync(this.requestMessage).Result;
        }

        /// <summary>
        /// Sets the request data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="requestData">Request data.</param>
        private void SetRequestData<T>(T requestData)
        {
            // default(T) is null for reference types but 0 or false for value types, so a request
            // value of 0 sends no body at all.
            if (EqualityComparer<T>.Default.Equals(requestData, default(T)))
            {
                return;
            }
            else
            {
                // Serialized with Json.NET default settings and sent as application/json;
                // charset=utf-8.
                this.requestMessage.Content = new StringContent(JsonConvert.SerializeObject(requestData), Encoding.UTF8, "application/json");
            }
        }

        public async Task<HttpResponseMessage> HttpClientRequest( ServiceHeader ServiceHeader,object apiHeader, string serviceUrl, HttpMethod httpMethod)
        {
            this.requestMessage = new HttpRequestMessage(httpMethod, serviceUrl);
            // A null ServiceHeader throws here; each entry is added as a request header, subject
            // to the same Add validation.
            foreach (var param in ServiceHeader.ToDictionary)
            {
                this.requestMessage.Headers.Add(param.Key, param.Value);
            }
            // T is object here, so only null skips the body; a boxed 0 or false is still
            // serialized.
            this.SetRequestData<object>(apiHeader);
            return this.httpClient.SendAsync(this.requestMessage).Result;
        }

        /// <summary>
        /// Adds the same headers as the overload above but never a body.
        /// </summary>
        public async Task<HttpResponseMessage> HttpClientRequest(ServiceHeader ServiceHeader, string serviceUrl, HttpMethod httpMethod)
        {
            this.requestMessage = new HttpRequestMessage(httpMethod, serviceUrl);
            foreach (var param in ServiceHeader.ToDictionary)
            {
                this.requestMessage.Headers.Add(param.Key, param.Value);
            }
            return this.httpClient.SendAsync(this.requestMessage).Result;
        }
    }
}
