/*
 * Wraps HttpClient calls to a JSON backend whose base address comes from Config and sends a bearer
 * token with each request. CheckToken reads the token from browser local storage and, when none is
 * stored, gets one by posting the LoginModel to account/token, which also saves it. GetData,
 * SpecialGetDataForRegions and PostData each build a new client per call. On a 401 they fetch a
 * new token and retry once, passing firstTime=false so that a second 401 returns the response
 * instead of retrying again. GetData also rewrites the number after Language= in the query to the
 * value set by ChangeLanguage.
 */
using Blazored.LocalStorage;
using Microsoft.JSInterop;
using Models.LoginModel;
using Models;
using Newtonsoft.Json;
using NorsaNex.Services.IService;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using Models.Regions;
using System.Text.RegularExpressions;

namespace NorsaNex.Services;

public class HttpRequestsService : IHttpRequestsService
{
    /// <summary>
    /// Starts at 1 and is written into GetData queries in place of the caller's Language number; if
    /// it is null, the number is replaced with an empty string.
    /// </summary>
    private int? language = 1;
    private readonly string url;
    private static string token;
    private readonly LoginModel _loginModel;
    private readonly ILocalStorageService localStorageService;
    public HttpRequestsService(LoginModel loginModel, Config url, ILocalStorageService localStorageService)
    {
        _loginModel = loginModel;
        this.localStorageService = localStorageService;
        if (!string.IsNullOrEmpty(url.url))
            this.url = url.url;
        else
        {
            this.url = "";
        }
    }
    /// <summary>
    /// Builds a new client with a one-minute timeout and returns it for the caller to dispose. With
    /// checkToken true it awaits CheckToken, which may log in; the success flag it returns is
    /// ignored.
    /// </summary>
    public async Task<HttpClient> getClient(bool checkToken = true)
    {
        HttpClient httpClient = new HttpClient();
        httpClient.Timeout = TimeSpan.FromMinutes(1);
        httpClient.BaseAddress = new Uri(url);
        httpClient.DefaultRequestHeaders.Accept.Clear();
        if (checkToken)
        {
            (string token, bool success) = await CheckToken();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

        }
        httpClient.DefaultRequestHeaders.Accept.Add(
            new MediaTypeWithQualityHeaderValue("application/json"));
        return httpClient;
    }
    public async Task<string> GetTokenAsync()
    {
        // This uses a client without a token, because a tokenless login must not itself go through
        // CheckToken, which calls back into this method.
        HttpClient httpClient = await getClient(false);
        StringContent stringContent = new(JsonConvert.SerializeObject(_loginModel), System.Text.Encoding.UTF8, "application/json");
        string token;
        try
        {
            HttpResponseMessage responseMessage = await httpClient.PostAsync("account/token", stringContent);
            string content = await responseMessage.Content.ReadAsStringAsync();

            if (responseMessage.StatusCode == HttpStatusCode.OK)
            {
                LoginModelResponse? loginModelResponse = JsonConvert.DeserializeObject<LoginModelResponse>(content);
                if (loginModelResponse != null)
                {
                    token = loginModelResponse.token;
                    // The new token overwrites the stored one, so later CheckToken calls reuse it
                    // without logging in again.
                    await localStorageService.SetItemAsStringAsync(localStorageKeys.token, token);
                    return token;
                }
                // A 200 response whose body deserializes to null fails here. Any other status
                // fails below, and both carry the raw response body as the message.
                throw new Exception(content);
            }

            throw new Exception(content);

        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            // Any failure is logged to the console and rethrown as a plain Exception with the same
            // message. The finally block disposes the client on both paths.
            throw new Exception(ex.Message);
        }
        finally
        {
            httpClient.Dispose();
        }
    }
    public async Task<HttpResponseMessage> GetData(string query, bool firstTime = true)
    {
        var httpClient = await getClient(true);
        try
        {
            // Replace the language parameter with current value
            if (query.Contains("Language") || query.Contains("language"))
            {
                // The regex is case-insensitive and uses a lookbehind, so only the digits after
                // Language= are replaced. Example: with language 2, "regions/List?Language=1"
                // becomes "regions/List?Language=2".
                query = Regex.Replace(query, @"(?i)(?<=Language=)\d+", language?.ToString() ?? "");
            }
            var response = await httpClient.GetAsync(query);
            httpClient.Dispose();
            // The client is disposed before the body is read. The body is used only as the
            // exception message when the status is neither success nor 401.
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
                return response;
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // The refreshed token is stored in local storage, and the retry's getClient picks
                // it up through CheckToken. If the retry also returns 401, the unauthorized
                // response itself goes back to the caller.
                await GetTokenAsync();
                if (firstTime)
                    return await GetData(query, false);
                return response;
            }
            else
                throw new Exception(content);

        }
        catch (Exception e)
        {
            // Every failure reaches callers as a plain Exception that carries only the message
            // text.
            throw new Exception(e.Message);
        }
    }
    /// <summary>
    /// This does the same as GetData, except that the query is sent unchanged, so the caller's
    /// Language value is kept.
    /// </summary>
    public async Task<HttpResponseMessage> SpecialGetDataForRegions(string query, bool firstTime = true)
    {
        var httpClient = await getClient(true);
        try
        {
            var response = await httpClient.GetAsync(query);
            httpClient.Dispose();
            string content = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
                return response;
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                await GetTokenAsync();
                if (firstTime)
                    return await SpecialGetDataForRegions(query, false);
                return response;
            }
            else
                throw new Exception(content);
        }
        catch (Exception e)
        {
            throw new Exception(e.Message);
        }
    }
    /// <summary>
    /// Serializes the model as a JSON body. 200 and 201 return the response, and 401 refreshes the
    /// token and retries once. Every other status throws with the body text. There is no try/catch,
    /// so errors from the request itself propagate unwrapped.
    /// </summary>
    public async Task<HttpResponseMessage> PostData<T>(string query, T model, bool firstTime = true)
    {
        var httpClient = await getClient(true);
        StringContent stringContent = new(JsonConvert.SerializeObject(model), System.Text.Encoding.UTF8, "application/json");
        var responseMessage = await httpClient.PostAsync(query, stringContent);
        httpClient.Dispose();
        string content = await responseMessage.Content.ReadAsStringAsync();
        switch (responseMessage.StatusCode)
        {
            case HttpStatusCode.OK:
                return responseMessage;
            case HttpStatusCode.Created:
                return responseMessage;
            case HttpStatusCode.Unauthorized:
                await GetTokenAsync();
                if (firstTime)
                    return await PostData(query, model, false);
                return responseMessage;
            case HttpStatusCode.InternalServerError:
                throw new Exception(content);
            case HttpStatusCode.NotFound:
                throw new Exception(content);
            case HttpStatusCode.BadRequest:
                throw new Exception(content);
            default:
                throw new Exception(content);
        }
    }
    /// <summary>
    /// Returns the stored token when it is non-empty, otherwise a freshly fetched one. The flag is
    /// true whenever this method returns, because GetTokenAsync throws instead of returning a
    /// failed token.
    /// </summary>
    public async Task<(string, bool)> CheckToken()
    {
        bool isSuccess = false;
        string token = "";

        // check the token if it exists in the local storages
        token = await localStorageService.GetItemAsStringAsync(localStorageKeys.token);
        isSuccess = !string.IsNullOrEmpty(token);
        if (!isSuccess)
        {
            token = await this.GetTokenAsync();
            isSuccess = true;
        }

        return await Task.FromResult((token, isSuccess));
    }

    /// <summary>
    /// Only later GetData calls see the new value; queries that are already built and sent keep the
    /// old one.
    /// </summary>
    public void ChangeLanguage(int language)
    {
        this.language = language;
    }
}
