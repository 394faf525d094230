/*
 * Result of Twain.PassMessage; Not means the message was not for the source.
 */
namespace SelraVex.ui.twain
{
    public enum TwainCommand
    {
        Not = -1,
        None = 0,
        TransferReady = 1,
        CloseRequest = 2,
        CloseOk = 3,
        DeviceEvent = 4
    }
}
