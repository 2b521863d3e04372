using System.IO.Ports;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
namespace FenteVo.Cooperation.IO
{
    /// <summary>
    /// Contains extension methods for <see cref="SerialPort"/> class.
    /// </summary>
    public static class SerialPortExtensions
    {
        /// <summary>
        /// Safely closes a given serial connector - wait for ending EventLoop thread.
        /// </summary>
        /// <param name="port">Serial port connector.</param>
        public static void SafeClose(this SerialPort port) {
            // Read first, because BaseStream throws InvalidOperationException when the port is not
            // open.
            Stream serialPortStream = port.BaseStream;

            // Vypnutí finalizátorů - pokus o nalezení a vypnutí nestandardních vlákkon
            GC.SuppressFinalize(port);
            GC.SuppressFinalize(serialPortStream);

            // Vypnutí nadřazené služby guarantee thread
            ShutdownEventLoopHandler(serialPortStream);

            // Zavření streamového objektu
            try {
                // Each close is wrapped on its own, so a failure in one still lets the next run
                // and nothing reaches the caller.
                serialPortStream.Close();
            } catch {
            }

            // Zavření připojení na port
            try {
                port.Close();
            } catch {

            }
        }

      

        /// <summary>
        /// Shutdowns particular event loop thread in a given <see cref="Stream"/>
        /// class using the Reflection. Finalizer for <see cref="Stream"/> class does
        /// not perform this operation.
        /// </summary>
        /// <param name="internalSerialStream">
        /// Internal <see cref="Stream"/> class (<see cref="SerialPort.BaseStream"/> property).
        /// </param>
        private static void ShutdownEventLoopHandler(Stream internalSerialStream) {

            // Every failure here is swallowed, so SafeClose always goes on to close the stream and
            // the port.
            try {
                // Looks up a private field by name, so this depends on the runtime's internal
                // layout of the stream type; if the field is absent, nothing is done.
                FieldInfo threadRunnerFld = internalSerialStream.GetType()
                    .GetField("eventRunner", BindingFlags.Instance | BindingFlags.NonPublic);

                if (threadRunnerFld != null) {
                    object backgroudThreadInstance = threadRunnerFld.GetValue(internalSerialStream);

                    Type runnerCls = backgroudThreadInstance.GetType();

                    FieldInfo endEventLoopFld = runnerCls
                        .GetField("endEventLoop", BindingFlags.Instance | BindingFlags.NonPublic);

                    FieldInfo endEventSignalFld = runnerCls
                        .GetField("eventLoopEndedSignal", BindingFlags.Instance | BindingFlags.NonPublic);

                    FieldInfo waitCommEventWaitHandleFld = runnerCls
                        .GetField("waitCommEventWaitHandle", BindingFlags.Instance | BindingFlags.NonPublic);

                    // All three private fields must exist; if any is missing, the loop is left as
                    // it is.
                    if (endEventLoopFld != null && endEventSignalFld != null && waitCommEventWaitHandleFld != null) {

                        WaitHandle endEventLoopHandler = (WaitHandle)endEventSignalFld.GetValue(backgroudThreadInstance);
                        ManualResetEvent waitCommEventWaitHandle = (ManualResetEvent)waitCommEventWaitHandleFld.GetValue(backgroudThreadInstance);
                        // The end flag is set before the loop is woken, so the loop sees it when
                        // it checks again after waking.
                        endEventLoopFld.SetValue(backgroudThreadInstance, true);

                        // Wakes the loop and waits up to 2 s (2 * 1000 ms) per try, repeating
                        // until the loop signals that it has ended.
                        do {
                            waitCommEventWaitHandle.Set();
                        } while (!endEventLoopHandler.WaitOne(2 * 1000));
                    }
                }

            } catch {
            }
        }
    }
}
