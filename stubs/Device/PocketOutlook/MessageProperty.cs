// Stands in for the message properties of Pocket Outlook's message interception.
namespace InTheHand.WindowsMobile.PocketOutlook.MessageInterception
{
    /// <summary>
    /// Message properties, by MAPI property tag.
    /// </summary>
    public enum MessageProperty
    {
        MessageFlags = 0x0E070003
    }
}
