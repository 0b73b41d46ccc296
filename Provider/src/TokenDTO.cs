/*
 * Reads a token response from JSON, mapping its snake_case and dot-prefixed names onto properties,
 * and GetTokenModel copies all seven values into a TokenModel.
 */
using Newtonsoft.Json;

namespace Provider
{
    public class TokenDTO
    {
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// expires_in is kept as a string, so no numeric check or conversion happens here.
        /// </summary>
        [JsonProperty(PropertyName = "expires_in")]
        public string ExpiresIn { get; set; }

        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty(PropertyName = ".expires")]
        public string TokenExpire { get; set; }

        [JsonProperty(PropertyName = ".issued")]
        public string TokenIssued { get; set; }

        /// <summary>
        /// The JSON "Id" field fills UserId.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public int UserId { get; set; }

        public TokenModel GetTokenModel() {
            return new TokenModel
            {
                AccessToken = AccessToken,
                ExpiresIn = ExpiresIn,
                RefreshToken = RefreshToken,
                TokenExpire = TokenExpire,
                TokenIssued = TokenIssued,
                TokenType = TokenType,
                UserId = UserId
            };
        }
    }
}
