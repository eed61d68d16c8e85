using Newtonsoft.Json;

namespace Torlatix.Integration.Vantage.Shared.PublicApi.Models
{
    /// <summary>
    /// The body of a refused sign-in, for example {"error":"invalid_grant","error_description":"invalid_username_or_password"}.
    /// </summary>
    public class AuthErrorResponse
    {
        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }
}
