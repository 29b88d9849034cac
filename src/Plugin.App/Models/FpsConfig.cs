using Newtonsoft.Json;

namespace Plugin.App.Models
{
    /// <summary>
    /// Read from the same config.json as PluginConfig, using the snake_case keys in the attributes.
    /// PayLifetimeInSecond defaults to 600 seconds (10 minutes) when its key is absent.
    /// </summary>
    public class FpsConfig : IFpsConfig
    {
        /// <summary>
        /// Сервер эквайтинга самообслуживания
        /// </summary>
        [JsonProperty("fps_server")]
        public string Server { get; set; }

        /// <summary>
        /// Api ключ эквайринга самообслуживания
        /// </summary>
        [JsonProperty("fps_api_key")]
        public string ApiKey { get; set; }

        /// <summary>
        /// Токен эквайринга самообслуживания
        /// </summary>
        [JsonProperty("fps_user_token")]
        public string UserToken { get; set; }

        /// <summary>
        /// Токен платёжного аппарата
        /// </summary>
        [JsonProperty("machine_token")]
        public string MachineToken { get; set; }

        /// <summary>
        /// Включен ли режим оплаты через ручной ввод
        /// </summary>
        [JsonProperty("manual_payment")]
        public bool ManualPayment { get; set; }

        /// <summary>
        /// Nullable, so an absent key stays null rather than false.
        /// </summary>
        [JsonProperty("enabled_logo")]
        public bool? EnabledLogo { get; set; }

        /// <summary>
        /// Время жизни запроса на оплату в секундах.
        /// </summary>
        [JsonProperty("pay_lifetime_in_second")]
        public int PayLifetimeInSecond { get; set; } = 10 * 60;
    }
}
