namespace BetterSMS.Options
{
    /// <summary>
    /// An options page: Init fills its controls from the settings, Done saves them.
    /// </summary>
    public interface IOptions
    {
        void Init();
        void Done();
    }
}
