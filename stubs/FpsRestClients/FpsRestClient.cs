// Stand-in for the maker's FpsRestClients: the NewPay acquiring server's REST client over HTTP and JSON.
using FpsRestClients.Models;
using Newtonsoft.Json;
using System.Net;
using System.Text;

namespace FpsRestClients
{
    /// <summary>
    /// Клиент сервера эквайринга NewPay; null вместо ответа, если сервер недоступен
    /// </summary>
    public class FpsRestClient
    {
        private readonly string _server;
        private readonly string _apiKey;
        private readonly string _userToken;
        private readonly string _machineToken;

        public FpsRestClient(string server, string apiKey, string userToken, string machineToken)
        {
            _server = server.TrimEnd('/');
            _apiKey = apiKey;
            _userToken = userToken;
            _machineToken = machineToken;
        }

        /// <summary>
        /// Выставляет на платёжный аппарат продажу суммы с временем жизни в секундах
        /// </summary>
        public FpsSaleResponse Sale(decimal sum, int lifetimeInSecond) => Send<FpsSaleResponse>("sale", new { sum, lifetime = lifetimeInSecond });

        public FpsSaleResponse GetSale(string saleToken) => Send<FpsSaleResponse>("sale/status", new { sale_token = saleToken });

        /// <summary>
        /// Отменяет продажу, которая ждёт оплаты на аппарате
        /// </summary>
        public FpsResponse Cancel() => Send<FpsResponse>("cancel", new { });

        public FpsReturnResponse Return(string saleToken) => Send<FpsReturnResponse>("return", new { sale_token = saleToken });

        private T Send<T>(string method, object request)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers["Content-Type"] = "application/json";
                    client.Headers["X-Api-Key"] = _apiKey;
                    client.Headers["X-User-Token"] = _userToken;
                    client.Headers["X-Machine-Token"] = _machineToken;
                    return JsonConvert.DeserializeObject<T>(client.UploadString($"{_server}/{method}", JsonConvert.SerializeObject(request)));
                }
            }
            catch (WebException)
            {
                return default;
            }
        }
    }
}

namespace FpsRestClients.Models
{
    public enum FpsResponseCode
    {
        Ok,
        Error,
    }

    public enum FpsResponseCodeError
    {
        Ok,
        SaleNotFound,
        ForbiddenReturnSale,
    }

    public enum FpsSaleStatus
    {
        Waiting,
        Paid,
        Cancelled,
        Returned,
        Expired,
    }

    public class FpsResponse
    {
        [JsonProperty("code")]
        public FpsResponseCode Code { get; set; }

        [JsonProperty("code_error")]
        public FpsResponseCodeError CodeError { get; set; }
    }

    public class FpsReturnResponse : FpsResponse
    {
    }

    public class FpsSaleResponse : FpsResponse
    {
        [JsonProperty("sale_token")]
        public string SaleToken { get; set; }

        [JsonProperty("status")]
        public FpsSaleStatus Status { get; set; }
    }
}
