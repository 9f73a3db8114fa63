/*
 * Declares the contract for calling the internal HTTP API with typed results, covering JSON calls,
 * a streamed response, multipart form uploads and registering global request headers.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Shared.API.Participant.Session.ResponseBlocks;

namespace SharedFrontend.InternalAPI
{
    public interface IAPIClient
    {
        Task<APIResponse<T>> PerformCall<T>(APIRequest apiRequest);
        Task<T> CallApi<T>(string url, object obj, HttpMethod httpMethod);
        Task<T> CallApi<T>(string url, object obj, HttpMethod httpMethod, bool needsAuth);
        Task<T> CallApi<T>(string url, object obj, HttpMethod httpMethod, bool needsAuth, JsonSerializerOptions jsonSerializerSettings);
        /// <summary>
        /// The task yields an async sequence, so callers enumerate response blocks with await
        /// foreach as they arrive.
        /// </summary>
        Task<IAsyncEnumerable<IResponseBlock>> CallApiStream(string url, object obj, HttpMethod httpMethod);
        /// <summary>
        /// Unlike the JSON overloads, authentication defaults to true here.
        /// </summary>
        Task<T> CallApiWithMultipartForm<T>(string url, MultipartFormDataContent form, bool needsAuth = true);
        
        void AddGlobalRequestHeader(string key, string value);
    }
}
