/*
 * Wraps HttpClient calls to the app's API with a bearer token taken from a user model, and returns
 * result objects rather than throwing for most failures. GetRequest, PostJsonRequest and WebSignIn
 * share one retry path: on a 401 they call RefreshToken, which posts the stored refresh token,
 * stores the new token through UserBLL and replaces currentAccessToken, so the single retry
 * carries the new header. Login gets the first token with a password grant. Each request creates
 * and disposes its own HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Provider.BLL.Model;
using Xamarin.Forms;

namespace Provider {
	public class HttpRequestClient {
		/// <summary>
		/// Bearer header set on every request. Only a successful RefreshToken replaces it, and
		/// later requests from this instance then reuse the new token.
		/// </summary>
		private AuthenticationHeaderValue currentAccessToken;
		private string refreshToken;
		/// <summary>
		/// True only when the parameterless constructor found a signed-in App.CurrentUser;
		/// RefreshToken does nothing unless it is set.
		/// </summary>
		private bool isUser;
		public HttpRequestClient() {
			// With no current user, a new UserModel supplies the token values and isUser is false,
			// so a 401 will not trigger a refresh.
			var user = App.CurrentUser ?? new UserModel();
			isUser = App.CurrentUser != null;
			currentAccessToken = new AuthenticationHeaderValue("Bearer", user.AccessToken);
			refreshToken = user.RefreshToken;
		}

		/// <summary>
		/// isUser stays false here, so RefreshToken returns false and any 401 from a client built
		/// this way ends as an authentication failure.
		/// </summary>
		public HttpRequestClient(UserModel user) {
			currentAccessToken = new AuthenticationHeaderValue("Bearer", user.AccessToken);
			refreshToken = user.RefreshToken;
		}

		/// <summary>
		/// Sends an authorized GET and deserializes a 2xx body into T. On a 401 it refreshes once
		/// and retries with the new header. A failed refresh or any other status returns IsSuccess
		/// false with a fixed message. Exceptions from the URI, the network or the retry's
		/// deserialization reach the outer catch and are reported as "Connection Failed".
		/// </summary>
		public async Task<CommonResult<T>> GetRequest<T>(string url) {
			var result = new CommonResult<T>();
			try {
				var uri = new Uri(url);
				using (var client = new HttpClient()) {
					client.MaxResponseContentBufferSize = int.MaxValue;
					client.DefaultRequestHeaders.Authorization = currentAccessToken;
					var response = await client.GetAsync(uri);
					if (response.IsSuccessStatusCode) {
						// A first-attempt body that is not valid JSON for T is logged and reported
						// as "Request Error" rather than "Connection Failed".
						try {
							var responseStr = await response.Content.ReadAsStringAsync();
							result.IsSuccess = true;
							result.Data = JsonConvert.DeserializeObject<T>(responseStr);
							return result;
						}
						catch (Exception e) {
							AppLogger.Instance.AddLog(AppLogLevel.Error, "HttpRequestClient", "GetRequest", e.Message, e.StackTrace);
							result.IsSuccess = false;
							result.ErrorMessage = "Request Error";
							return result;
						}
					}
					else if (response.StatusCode == HttpStatusCode.Unauthorized) {
						// The same HttpClient is reused for the retry, so only its default
						// Authorization header needs swapping.
						if (await RefreshToken()) {
							client.DefaultRequestHeaders.Authorization = currentAccessToken;
							response = await client.GetAsync(uri);
							if (response.IsSuccessStatusCode) {
								var responseStr = await response.Content.ReadAsStringAsync();
								result.IsSuccess = true;
								result.Data = JsonConvert.DeserializeObject<T>(responseStr);
								return result;
							}
							else {
								result.IsSuccess = false;
								result.ErrorMessage = "Request Failed";
								return result;
							}
						}
						else {
							result.IsSuccess = false;
							result.ErrorMessage = "Authentication Failed";
							return result;
						}
					}
					// Statuses other than 2xx and 401, such as 404 or 500, end here.
					result.IsSuccess = false;
					result.ErrorMessage = "Authentication Failed";
					return result;
				}
			}
			catch (Exception e) {
				AppLogger.Instance.AddLog(AppLogLevel.Error, "HttpRequestClient", "GetRequest", e.Message, e.StackTrace);
				result.Data = default(T);
				result.IsSuccess = false;
				result.ErrorMessage = "Connection Failed";
				return result;
			}
		}

		/// <summary>
		/// Posts an empty body to the sign-in path for App.CurrentSite. On success it copies the
		/// cookies the handler received into App.CurrentUser.CookieContainer. A 401 gets one
		/// refresh and retry, and every other outcome returns false. Exceptions are not caught here
		/// and propagate to the caller.
		/// </summary>
		public async Task<bool> WebSignIn() {
			var uri = new Uri(string.Format(Constants.PathWebSignIn, App.CurrentSite.Id));
			// A dedicated CookieContainer captures the sign-in cookies so they can be read back
			// after the response.
			var handler = new HttpClientHandler {
				CookieContainer = new CookieContainer()
			};
			using (var client = new HttpClient(handler)) {
				client.DefaultRequestHeaders.Authorization = currentAccessToken;
				var response = await client.PostAsync(uri, new StringContent(String.Empty));
				if (response.IsSuccessStatusCode) {
					var url = new Uri(Constants.Root); 
					// Only cookies that match the Constants.Root URI are copied.
					foreach(Cookie c in handler.CookieContainer.GetCookies(url).Cast<Cookie>()) {
						App.CurrentUser.CookieContainer.Add(url, c);
					}
					return true;
				} else if (response.StatusCode == HttpStatusCode.Unauthorized) {
					if (await RefreshToken()) {
						client.DefaultRequestHeaders.Authorization = currentAccessToken;
						response = await client.PostAsync(uri, new StringContent(String.Empty));
						if (response.IsSuccessStatusCode) {
							var url = new Uri(Constants.Root);
							foreach (Cookie c in handler.CookieContainer.GetCookies(url).Cast<Cookie>()) {
								App.CurrentUser.CookieContainer.Add(url, c);
							}
							return true;
						}
					}
				}
				return false;
			}
		}
		
		/// <summary>
		/// Downloads raw bytes with the current token and does not refresh on a 401. On failure the
		/// result carries the HTTP status and reason phrase. An exception becomes BadRequest with
		/// the exception's message, so a server 400 and a connection error share the same status.
		/// </summary>
		public async Task<Response<byte[]>> GetByteArrayRequest(string url) {
			var responseData = new Response<byte[]> {
				Data = null,
				StatusCode = HttpStatusCode.BadRequest,
				Message = ""
			};
			var uri = new Uri(url);
			try {
				using (var client = new HttpClient()) {
					client.MaxResponseContentBufferSize = int.MaxValue;
					client.DefaultRequestHeaders.Authorization = currentAccessToken;
					var response = await client.GetAsync(uri);
					if (response.IsSuccessStatusCode) {
						responseData.Data = await response.Content.ReadAsByteArrayAsync();
						responseData.StatusCode = response.StatusCode;
						responseData.Message = "";
					}
					else {
						responseData.Data = null;
						responseData.StatusCode = response.StatusCode;
						responseData.Message = response.ReasonPhrase;
					}
					return responseData;
				}
			}
			catch (Exception e) {
				AppLogger.Instance.AddLog(AppLogLevel.Error, "HttpRequestClient", "GetByteArrayRequest", e.Message, e.StackTrace);
				responseData.Data = null;
				responseData.Message = e.Message;
				responseData.StatusCode = HttpStatusCode.BadRequest;
				return responseData;
			}
		}

		/// <summary>
		/// Posts jsonObj as UTF-8 JSON, and a null jsonObj becomes an empty body. A 2xx body is
		/// deserialized into T. A 400 returns the server's message, a 401 refreshes once and
		/// retries, and any other status returns "Bad Request".
		/// </summary>
		public async Task<CommonResult<T>> PostJsonRequest<T>(string url, string jsonObj) {
			var result = new CommonResult<T>();
			var uri = new Uri(url);
			var param = new StringContent(jsonObj ?? string.Empty, Encoding.UTF8, "application/json");
			try {
				using (var client = new HttpClient()) {
					client.MaxResponseContentBufferSize = int.MaxValue;
					client.DefaultRequestHeaders.Authorization = currentAccessToken;
					var response = await client.PostAsync(uri, param);
					if (response.IsSuccessStatusCode) {
						var responseStr = await response.Content.ReadAsStringAsync();
						result.IsSuccess = true;
						result.Data = JsonConvert.DeserializeObject<T>(responseStr);
						return result;
					}
					switch (response.StatusCode) {
						case HttpStatusCode.BadRequest:
							// The error text is the Message of a BadRequestResponseModel when the
							// body parses as one. If parsing throws, or yields null so reading
							// Message throws, the exception is swallowed and the raw body is used.
							var str = await response.Content.ReadAsStringAsync();
							var message = str;
							try {
								var badRequestResponseModel = JsonConvert.DeserializeObject<BadRequestResponseModel>(str);
								message = badRequestResponseModel.Message;
							} catch (Exception ) {}
							result.ErrorMessage = message;
							return result;
						case HttpStatusCode.Unauthorized:
							if (await RefreshToken()) {
								client.DefaultRequestHeaders.Authorization = currentAccessToken;
								// The first send may have disposed its content, so the retry sends a new one.
								response = await client.PostAsync(uri, new StringContent(jsonObj ?? string.Empty, Encoding.UTF8, "application/json"));
								if (response.IsSuccessStatusCode) {
									var responseStr = await response.Content.ReadAsStringAsync();
									result.IsSuccess = true;
									result.Data = JsonConvert.DeserializeObject<T>(responseStr);
									return result;
								}
								result.IsSuccess = false;
								result.ErrorMessage = "Request Failed";
								return result;
							}
							result.IsSuccess = false;
							result.ErrorMessage = "Authentication Failed";
							return result;
					}

					result.IsSuccess = false;
					result.ErrorMessage = "Bad Request";
					return result;
				}
			}
			catch (Exception e) {
				AppLogger.Instance.AddLog(AppLogLevel.Error, "HttpRequestClient", "PostJsonRequest", e.Message, e.StackTrace);
				result.Data = default(T);
				result.IsSuccess = false;
				result.ErrorMessage = "Connection Failed";
				return result;
			}
		}

		/// <summary>
		/// Exchanges username and password for a token with a password grant that also sends device
		/// details and a fresh random notification id. The token is then stored through
		/// UserBLL.RefreshUser with true, and that call's result is returned. A non-2xx reply
		/// returns false, and network exceptions are logged and rethrown.
		/// </summary>
		public async Task<bool> Login(string username, string password) {
			var uri = new Uri(Constants.PathToken);
			var info = CrossDeviceInfo.Current;
			// Platform code 2 with apns is sent for iOS; every other platform sends 1 with gcm.
			var devicePlatForm = info.Platform == Platform.iOS ? 2 : 1;
			var notificationPlatform = info.Platform == Platform.iOS ? "apns" : "gcm";
			var notificationId = Guid.NewGuid().ToString();
			// The body is a form-style string in which only the credentials are URL-escaped, so a
			// password containing "&" stays inside its own field.
			var content = new StringContent($"grant_type=password" +
				$"&deviceid={info.Id}" +
				$"&deviceplatform={devicePlatForm}" +
				$"&deviceosversion={info.Version}" +
				$"&devicemodel={info.Model}" +
				$"&devicebrand={info.Model}" +
				$"&devicemanufacturer={info.Model}" +
				$"&notificationplatform={notificationPlatform}" +
				$"&notificationid={notificationId}" +
				$"&Username={Uri.EscapeDataString(username ?? string.Empty)}" +
				$"&Password={Uri.EscapeDataString(password ?? string.Empty)}" +
				$"&AppVersion={Constants.AppVersion}"
				, Encoding.UTF8, "plain/text");

			using (var client = new HttpClient()) {
				HttpResponseMessage response = null;
				try {
					response = await client.PostAsync(uri, content);
				}
				catch (Exception e) {
					AppLogger.Instance.AddLog(AppLogLevel.Error, "HttpRequestClient", "PostRequest", e.Message, e.StackTrace);
					throw;
				}
				if (response.IsSuccessStatusCode) {
					var token = JsonConvert.DeserializeObject<TokenDTO>(await response.Content.ReadAsStringAsync());
					var user = new UserBLL();
					return await user.RefreshUser(token.GetTokenModel(), true);
				}
				else {
					return false;
				}
			}
		}

		/// <summary>
		/// Returns false at once for a client without a signed-in user. A missing refresh token, a
		/// non-2xx reply, a rejected user update or an empty access token each call
		/// App.Instance.OnAuthFailure and return false. Apart from the missing-token case, these
		/// also show an error toast unless the login page is showing. On success the new bearer
		/// header replaces currentAccessToken.
		/// </summary>
		public async Task<bool> RefreshToken() {
			if (!isUser) {
				return false;
			}
			if (string.IsNullOrEmpty(refreshToken)) {
				App.Instance.OnAuthFailure();
				return false;
			}
			var uri = new Uri(Constants.PathToken);
			var content = new FormUrlEncodedContent(new[] {
				new KeyValuePair<string, string>("grant_type", "refresh_token"),
				new KeyValuePair<string, string>("refresh_token", refreshToken)
			});
			using(var client = new HttpClient()) {
				var response = await client.PostAsync(uri, content);
				if (response.IsSuccessStatusCode) {
					var token = JsonConvert.DeserializeObject<TokenDTO>(await response.Content.ReadAsStringAsync());
					var userBLL = new UserBLL();
					// The refresh token just sent overwrites the one in the response before
					// storing, so the stored refresh token and the refreshToken field stay
					// unchanged.
					token.RefreshToken = refreshToken;
					if (await userBLL.RefreshUser(token.GetTokenModel(), false)) {
						if (!string.IsNullOrEmpty(token.AccessToken)) {
							currentAccessToken = new AuthenticationHeaderValue("Bearer", token.AccessToken);
							return true;
						}
						if (!(Xamarin.Forms.Application.Current.MainPage is LoginPage)) {
							ToastUtil.ShowError("Sever Response: Invalid Access Token");
						}
						App.Instance.OnAuthFailure();
						return false;
					}
					else {
						if (!(Xamarin.Forms.Application.Current.MainPage is LoginPage)) {
							ToastUtil.ShowError("Sever Response: Invalid Model");
						}
						App.Instance.OnAuthFailure();
						return false;
					}
				}
				else {
					if (!(Xamarin.Forms.Application.Current.MainPage is LoginPage)) {
						ToastUtil.ShowError(response.ReasonPhrase);
					}
					App.Instance.OnAuthFailure();
					return false;
				}
			}
		}

		/// <summary>
		/// Result holder for GetByteArrayRequest; Data is null whenever the request did not
		/// succeed.
		/// </summary>
		public class Response<T> {
			public T Data;
			public HttpStatusCode StatusCode;
			public string Message;
		}
	}
}
