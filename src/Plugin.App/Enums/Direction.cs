namespace Plugin.App.Enums
{
    /// <summary>
    /// Ось экрана
    /// </summary>
    public enum Direction
    {
        X,
        Y,
    }
}
