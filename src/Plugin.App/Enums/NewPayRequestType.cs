namespace Plugin.App.Enums
{
    /// <summary>
    /// Тип отложенного запроса к NewPay
    /// </summary>
    public enum NewPayRequestType
    {
        Return,
        Cancel,
    }
}
