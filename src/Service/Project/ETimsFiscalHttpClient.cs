/*
 * Sends plugin requests to the eTIMS fiscal HTTP service and turns each reply into a typed
 * Response. The constructor configures the injected HttpClient once, with the base URL from the
 * cash register settings, a 60-second timeout and a Basic authorization header built from the
 * decrypted stored credentials. SendData maps a SendType to its URL and HTTP method. Send then
 * waits briefly, serializes the request as JSON, sends it and parses the body into TResponse.
 * Failures in config lookup, sending or parsing come back as error responses rather than
 * exceptions, so callers inspect the returned object.
 */
using Newtonsoft.Json;
using Resto.Front.Api.ETimsFiscalPlugin.Attributes;
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Interfaces;
using Resto.Front.Api.ETimsFiscalPlugin.Models;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project
{
    internal class ETimsFiscalHttpClient : IETimsFiscalHttpClient
    {
        private readonly IPluginCashRegisterSettings _cashRegisterSettings;

        /// <summary>
        /// Seconds; used as the HttpClient timeout, after which SendAsync throws and Send returns
        /// an error response.
        /// </summary>
        private const int _defaultWaitingTime = 60;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Milliseconds that Send waits before each request is built.
        /// </summary>
        private const int _requestDelay = 100;
        private readonly ILog _log;

        public ETimsFiscalHttpClient(
            IPluginCashRegisterSettings cashRegisterSettings,
            IPluginContextWrapper pluginContext,
            ISettingsService settingsService,
            IEncryptor encryptor,
            HttpClient httpClient)
        {
            _cashRegisterSettings = cashRegisterSettings;
            _httpClient = httpClient;
            _log = pluginContext.Log;

            string decryptedUserName = encryptor.Decrypt(settingsService.UserName);
            string decryptedPassword = encryptor.Decrypt(settingsService.Password);

            // Basic authentication takes the base64 of "user:password" encoded as ASCII; for
            // example "a:b" becomes "YTpi".
            string credentialString = $"{decryptedUserName}:{decryptedPassword}";
            string encodedCredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(credentialString));

            // These settings change the HttpClient instance passed in, so they apply to every
            // request it sends; the Uri constructor throws here if the configured URL is not
            // absolute.
            _httpClient.BaseAddress = new Uri(_cashRegisterSettings.UrlSetting.Value);
            _httpClient.Timeout = TimeSpan.FromSeconds(_defaultWaitingTime);
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encodedCredentials);
        }

        public async Task<TResponse> SendData<TRequest, TResponse>(TRequest request, Enums.SendType sendType)
            where TResponse : Response
        {
            var config = sendType.GetConfig();

            // A SendType with no config yields an error response of the requested type, and no
            // request is sent.
            if (config == null)
                return Response.CreateError<TResponse>($"SendData. Unknown type {sendType}.");

            return await Send<TRequest, TResponse>(request, config.Url, config.Method);
        }

        private async Task<TResponse> Send<TRequest, TResponse>(TRequest request, string url, HttpMethod httpMethod) where TResponse : Response
        {
            _log.StartMethod($"url is {url}, httpMethod.Method {httpMethod.Method}, request is", request);

            await Task.Delay(_requestDelay);

            using var requests = new HttpRequestMessage(httpMethod, url);

            try
            {
                AddContent(request, requests);

                using var httpResponse = await _httpClient.SendAsync(requests);
                string responseString = await httpResponse.Content.ReadAsStringAsync();

                // The HTTP status code is not checked: any body that parses as TResponse is
                // returned, so a server-side error shows only through what the parsed body
                // contains.
                if (responseString.TryParseJson(out TResponse response, out string error))
                {
                    _log.FinishMethod(nameof(response), response);
                    return response;
                }

                _log.DebugError(error);

                return Response.CreateError<TResponse>(error);
            }
            catch (Exception e)
            {
                // Timeouts, connection failures and serialization errors all end here and become
                // an error response carrying the exception message.
                _log.DebugError(e);

                return Response.CreateError<TResponse>(e.Message);
            }
        }

        private void AddContent<TRequest>(TRequest request, HttpRequestMessage requests)
        {
            // A null request, as GetItems sends, leaves the message without a body.
            if (request != null)
            {
                var stringContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8);
                stringContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                requests.Content = stringContent;
            }
        }
    }
}
