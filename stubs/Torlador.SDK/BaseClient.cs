// Stands in for the base of the SAAS platform's SDK clients: the sign-in ConnectAsync(loginUrl, authorization) that 011
// (SysController.TestSDKClient, the ISDKClientService) calls, and the signed-in JSON calls of the clients.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace Torlador.Melbetro.Client
{
    public abstract class BaseClient
    {
        private static readonly HttpClient _http = new HttpClient();
        private Uri _endpoint;
        private string _token;

        /// <summary>
        /// Signs in at loginUrl with the client's authorization; the platform's token signs the later calls. Null when refused.
        /// </summary>
        public async Task<string> ConnectAsync(string loginUrl, string authorization)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, loginUrl) { Content = JsonContent.Create(new { client = GetType().FullName }) };
            request.Headers.TryAddWithoutValidation("Authorization", authorization);
            using var response = await _http.SendAsync(request);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            _token = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetString();
            _endpoint = new Uri(new Uri(loginUrl), "/");
            return _token;
        }

        /// <summary>
        /// Posts the arguments to the platform's path and reads its answer.
        /// </summary>
        protected async Task<T> CallAsync<T>(string path, object arguments)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(_endpoint, path)) { Content = JsonContent.Create(arguments) };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            using var response = await _http.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<T>();
        }
    }
}
