/*
 * States a connection reports: its lifecycle, such as opened, connected, lost or closed, and long
 * operations in progress, such as reading history, programming or detecting the baud rate.
 */
namespace FenteVo.Communication.Core
{
    public enum ConnectionState
    {
        Opened,
        Error,
        Stopped,
        ReadingHistory,
        ReadingConfiguration,
        WritingConfiguration,
        ProgrammingFirmware,
        RestartingController,
        DetectingBaudRate,
        DetectingControllerAddress,
        Terminating,
        Closed,
        Connected,
        Done,
        Initialization,
        LocalDetection,
        LostConnection,
        NoConnection,
        Online,
        Programming,
        ReceivingData
    }
}
