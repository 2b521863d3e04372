/*
 * Loads the native library named by LMDFUConst.Configuration.DLLName at run time, binds its
 * exports to stdcall delegates and exposes them as static methods that return the library's
 * LMDFUErr codes. The static constructor runs Init, which builds one shared LMDFUWrapper. If that
 * fails, the exception is stored in ConstructorException rather than thrown, and every public
 * method then throws LMDFUNullException. Each wrapper method turns a managed exception raised by a
 * native call into LMDFUErrorFceException tagged with its LMDFUFunctions value, while non-OK codes
 * are returned unchanged. Device opening is serialized through a named mutex.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    public static class LMDFU
    {
        /// <summary>
        /// Windows kernel32 entry points for loading at run time, so the DLL name can come from
        /// LMDFUConst.Configuration instead of being fixed in a DllImport attribute.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Returns IntPtr.Zero when the library cannot be loaded, which the wrapper constructor
            /// turns into LMDFULoadLibraryException.
            /// </summary>
            [DllImport("kernel32.dll")]
            public static extern IntPtr LoadLibrary(string dllToLoad);

            /// <summary>
            /// Returns IntPtr.Zero when no export has exactly this name; the constructor checks
            /// each result before building a delegate from it.
            /// </summary>
            [DllImport("kernel32.dll")]
            public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

            /// <summary>
            /// Called only from Dispose(bool), which ignores the result.
            /// </summary>
            [DllImport("kernel32.dll")]
            public static extern bool FreeLibrary(IntPtr hModule);
        }

        /// <summary>
        /// Holds the loaded DLL and the delegates bound to its exports. Construction fails as a
        /// whole if any export is missing or LMDFUInit does not return DFU_OK.
        /// </summary>
        private class LMDFUWrapper : IDisposable
        {
            /// <summary>
            /// A named mutex is visible to every process that opens the same name, so at most one
            /// LMDFUDeviceOpen call holds it at a time system-wide; being static, it is also shared
            /// by every wrapper instance.
            /// </summary>
            private static Mutex FLockOpen = new Mutex(false, "FenteVo.Programming.DFU.DeviceOpen");

            /// <summary>
            /// CharSet.Ansi makes the StringBuilder travel as an ANSI buffer that the native side
            /// fills; the caller sets pusStringLen to the buffer capacity before the call (see
            /// LMDFUDevice.GetStringFromDevice).
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Ansi)]
            private delegate LMDFUErr LMDFUDeviceASCIIStringGetDelegate(IntPtr hHandle, byte ucStringIndex,
                                                                        StringBuilder pcString, ref ushort pusStringLen);

            /// <summary>
            /// A managed bool is marshalled by default as a 4-byte Win32 BOOL, so bReset crosses as
            /// 0 or 1.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            private delegate LMDFUErr LMDFUDeviceCloseDelegate(IntPtr hHandle, bool bReset);

            /// <summary>
            /// psDevInfo is passed by ref so the native side can fill the caller's struct, and
            /// phHandle receives the handle that every other call takes as its first argument.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            private delegate LMDFUErr LMDFUDeviceOpenDelegate(int iDeviceIndex, ref LMDFUDeviceBasicInfo psDevInfo, out IntPtr phHandle);

            /// <summary>
            /// [In] copies the image array to native code only; ulImageLen is passed separately,
            /// and the caller chooses how many bytes it names.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            private delegate LMDFUErr LMDFUDownloadBinDelegate(IntPtr hHandle, [In] byte[] pcBinaryImage, uint ulImageLen, uint ulStartAddr, bool bVerify, int hwndNotify);

            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            private delegate LMDFUErr LMDFUInitDelegate();

            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            private delegate LMDFUErr LMDFUModeSwitchDelegate(IntPtr hHandle);

            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            private delegate LMDFUErr LMDFUParamsGetDelegate(IntPtr hHandle, ref LMDFUParams psParams);

            /// <summary>
            /// Delegates bound once in the constructor and set to null in Dispose; each public
            /// wrapper method calls through exactly one of them.
            /// </summary>
            private LMDFUInitDelegate FLMDFUInit;
            private LMDFUDeviceOpenDelegate FLMDFUDeviceOpen;
            private LMDFUDeviceCloseDelegate FLMDFUDeviceClose;
            private LMDFUDeviceASCIIStringGetDelegate FLMDFUDeviceASCIIStringGet;
            private LMDFUModeSwitchDelegate FLMDFUModeSwitch;
            private LMDFUDownloadBinDelegate FLMDFUDownloadBin;
            private LMDFUParamsGetDelegate FLMDFUParamsGet;
            /// <summary>
            /// Module handle from LoadLibrary, reset to IntPtr.Zero when the library is freed.
            /// </summary>
            private IntPtr FDLLHandle;
            /// <summary>
            /// Guards Dispose so FreeLibrary runs at most once, whether from Dispose or the
            /// finalizer.
            /// </summary>
            private bool FDisposed;

            /// <summary>
            /// Steps run in a fixed order: load the library, resolve the seven exports, then call
            /// LMDFUInit. The first missing export stops construction with LMDFULoadFceException
            /// naming that function, so later exports are not looked up.
            /// </summary>
            public LMDFUWrapper()
            {
                FDLLHandle = NativeMethods.LoadLibrary(LMDFUConst.Configuration.DLLName);
                if (FDLLHandle == IntPtr.Zero)
                {
                    throw new LMDFULoadLibraryException();
                }

                // From here on FDisposed is false, so if a later lookup or the Init call throws,
                // the finalizer of the partly built object still frees the loaded library.
                FDisposed = false;

                // Every export follows the same pattern: look it up by exact name, throw on zero,
                // and wrap the address in a delegate whose attributes fix the calling convention
                // and marshalling.
                IntPtr wAddress = NativeMethods.GetProcAddress(FDLLHandle, "LMDFUInit");
                if (wAddress == IntPtr.Zero)
                {
                    throw new LMDFULoadFceException(LMDFUFunctions.Init);
                }
                FLMDFUInit = (LMDFUInitDelegate)Marshal.GetDelegateForFunctionPointer(wAddress, typeof(LMDFUInitDelegate));

                wAddress = NativeMethods.GetProcAddress(FDLLHandle, "LMDFUDeviceOpen");
                if (wAddress == IntPtr.Zero)
                {
                    throw new LMDFULoadFceException(LMDFUFunctions.DeviceOpen);
                }
                FLMDFUDeviceOpen = (LMDFUDeviceOpenDelegate)Marshal.GetDelegateForFunctionPointer(wAddress, typeof(LMDFUDeviceOpenDelegate));

                wAddress = NativeMethods.GetProcAddress(FDLLHandle, "LMDFUDeviceClose");
                if (wAddress == IntPtr.Zero)
                {
                    throw new LMDFULoadFceException(LMDFUFunctions.DeviceClose);
                }
                FLMDFUDeviceClose = (LMDFUDeviceCloseDelegate)Marshal.GetDelegateForFunctionPointer(wAddress, typeof(LMDFUDeviceCloseDelegate));

                wAddress = NativeMethods.GetProcAddress(FDLLHandle, "LMDFUDeviceASCIIStringGet");
                if (wAddress == IntPtr.Zero)
                {
                    throw new LMDFULoadFceException(LMDFUFunctions.DeviceASCIIStringGet);
                }
                FLMDFUDeviceASCIIStringGet = (LMDFUDeviceASCIIStringGetDelegate)Marshal.GetDelegateForFunctionPointer(wAddress, typeof(LMDFUDeviceASCIIStringGetDelegate));

                wAddress = NativeMethods.GetProcAddress(FDLLHandle, "LMDFUModeSwitch");
                if (wAddress == IntPtr.Zero)
                {
                    throw new LMDFULoadFceException(LMDFUFunctions.ModeSwitch);
                }
                FLMDFUModeSwitch = (LMDFUModeSwitchDelegate)Marshal.GetDelegateForFunctionPointer(wAddress, typeof(LMDFUModeSwitchDelegate));

                wAddress = NativeMethods.GetProcAddress(FDLLHandle, "LMDFUDownloadBin");
                if (wAddress == IntPtr.Zero)
                {
                    throw new LMDFULoadFceException(LMDFUFunctions.DownloadBin);
                }
                FLMDFUDownloadBin = (LMDFUDownloadBinDelegate)Marshal.GetDelegateForFunctionPointer(wAddress, typeof(LMDFUDownloadBinDelegate));

                wAddress = NativeMethods.GetProcAddress(FDLLHandle, "LMDFUParamsGet");
                if (wAddress == IntPtr.Zero)
                {
                    throw new LMDFULoadFceException(LMDFUFunctions.ParamsGet);
                }
                FLMDFUParamsGet = (LMDFUParamsGetDelegate)Marshal.GetDelegateForFunctionPointer(wAddress, typeof(LMDFUParamsGetDelegate));

                // Init runs only after all exports are bound. Unlike the public methods, which
                // return codes to the caller, a non-OK code here aborts construction with
                // LMDFUResultFceException.
                LMDFUErr wResult = LMDFUInit();
                if (wResult != LMDFUErr.DFU_OK)
                {
                    throw new LMDFUResultFceException(LMDFUFunctions.Init, wResult);
                }
            }

            /// <summary>
            /// Frees the library when the object is collected without Dispose having been called.
            /// </summary>
            ~LMDFUWrapper()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// After this runs, the delegate fields are null, so a later call through any wrapper
            /// method raises an exception that is rethrown as LMDFUErrorFceException.
            /// </summary>
            private void Dispose(bool aDisposing)
            {
                if (!FDisposed)
                {
                    NativeMethods.FreeLibrary(FDLLHandle);
                    FDLLHandle = IntPtr.Zero;
                    FLMDFUInit = null;
                    FLMDFUDeviceOpen = null;
                    FLMDFUDeviceClose = null;
                    FLMDFUDeviceASCIIStringGet = null;
                    FLMDFUModeSwitch = null;
                    FLMDFUDownloadBin = null;
                    FLMDFUParamsGet = null;
                    FDisposed = true;
                }
            }

            /// <summary>
            /// Called only from the constructor, before the wrapper is stored anywhere.
            /// </summary>
            private LMDFUErr LMDFUInit()
            {
                try
                {
                    return FLMDFUInit();
                }
                catch (Exception ex)
                {
                    throw new LMDFUErrorFceException(LMDFUFunctions.Init, ex);
                }
            }

            public LMDFUErr LMDFUDeviceOpen(int aDeviceIndex, ref LMDFUDeviceBasicInfo aDeviceBasicInfo, out IntPtr aHandle)
            {
                try
                {
                    // Blocks until no other caller, in this or another process, holds the mutex.
                    FLockOpen.WaitOne();
                }
                catch (AbandonedMutexException ex)
                {
                    if (ex.Mutex != null)
                    {
                        ex.Mutex.ReleaseMutex();
                    }
                }

                try
                {
                    // The out handle is written by the native call; the returned code tells the
                    // caller whether it is usable.
                    return FLMDFUDeviceOpen(aDeviceIndex, ref aDeviceBasicInfo, out aHandle);
                }
                catch (Exception ex)
                {
                    throw new LMDFUErrorFceException(LMDFUFunctions.DeviceOpen, ex);
                }
                finally
                {
                    // Released in finally so the mutex is given back whether the native call
                    // returns a code or throws.
                    FLockOpen.ReleaseMutex();
                }
            }

            public LMDFUErr LMDFUDeviceClose(IntPtr aHandle, bool aReset)
            {
                try
                {
                    return FLMDFUDeviceClose(aHandle, aReset);
                }
                catch (Exception ex)
                {
                    throw new LMDFUErrorFceException(LMDFUFunctions.DeviceClose, ex);
                }
            }

            public LMDFUErr LMDFUDeviceASCIIStringGet(IntPtr aHandle, byte aStringIndex, StringBuilder aString,
                                                      ref ushort aStringLen)
            {
                try
                {
                    return FLMDFUDeviceASCIIStringGet(aHandle, aStringIndex, aString, ref aStringLen);
                }
                catch (Exception ex)
                {
                    throw new LMDFUErrorFceException(LMDFUFunctions.DeviceASCIIStringGet, ex);
                }
            }

            public LMDFUErr LMDFUModeSwitch(IntPtr aHandle)
            {
                try
                {
                    return FLMDFUModeSwitch(aHandle);
                }
                catch (Exception ex)
                {
                    throw new LMDFUErrorFceException(LMDFUFunctions.ModeSwitch, ex);
                }
            }

            public LMDFUErr LMDFUDownloadBin(IntPtr aHandle, byte[] aBinaryBuffer, uint aBufferLen, uint aStartAddress, bool aVerify, int aHandleNotifyWindow)
            {
                try
                {
                    return FLMDFUDownloadBin(aHandle, aBinaryBuffer, aBufferLen, aStartAddress, aVerify, aHandleNotifyWindow);
                }
                catch (Exception ex)
                {
                    throw new LMDFUErrorFceException(LMDFUFunctions.DownloadBin, ex);
                }
            }

            public LMDFUErr LMDFUParamsGet(IntPtr aHandle, ref LMDFUParams aParams)
            {
                try
                {
                    return FLMDFUParamsGet(aHandle, ref aParams);
                }
                catch (Exception ex)
                {
                    throw new LMDFUErrorFceException(LMDFUFunctions.ParamsGet, ex);
                }
            }
        }

        /// <summary>
        /// Runs Init before the first use of any LMDFU member, so a load failure shows up only as
        /// ConstructorException and as LMDFUNullException from later calls.
        /// </summary>
        static LMDFU()
        {
            Init();
        }

        /// <summary>
        /// The single wrapper shared by all callers; it stays null when loading failed.
        /// </summary>
        private static LMDFUWrapper FLMDFUWrapper;
        /// <summary>
        /// Exception from the most recent failed Init attempt; cleared at the start of each
        /// attempt, so it is null after a success.
        /// </summary>
        public static Exception ConstructorException { get; private set; }

        /// <summary>
        /// Returns at once if a wrapper already exists; otherwise it tries again, so calling it
        /// after a failure makes a fresh attempt to load the library.
        /// </summary>
        public static void Init()
        {
            if (FLMDFUWrapper != null)
            {
                return;
            }
            ConstructorException = null;
            try
            {
                FLMDFUWrapper = new LMDFUWrapper();
            }
            catch (Exception ex)
            {
                ConstructorException = ex;
            }
        }

        /// <summary>
        /// Like each public method below, it forwards to the wrapper when one was built and
        /// otherwise throws LMDFUNullException naming the function; native failure codes come back
        /// as the return value, not as exceptions.
        /// </summary>
        public static LMDFUErr DeviceOpen(int aDeviceIndex, ref LMDFUDeviceBasicInfo aDeviceBasicInfo, out IntPtr aHandle)
        {
            if (FLMDFUWrapper != null)
            {
                return FLMDFUWrapper.LMDFUDeviceOpen(aDeviceIndex, ref aDeviceBasicInfo, out aHandle);
            }
            throw new LMDFUNullException(LMDFUFunctions.DeviceOpen);
        }

        public static LMDFUErr DeviceClose(IntPtr aHandle, bool aReset)
        {
            if (FLMDFUWrapper != null)
            {
                return FLMDFUWrapper.LMDFUDeviceClose(aHandle, aReset);
            }
            throw new LMDFUNullException(LMDFUFunctions.DeviceClose);
        }

        public static LMDFUErr DeviceASCIIStringGet(IntPtr aHandle, byte aStringIndex, StringBuilder aString, ref ushort aStringLen)
        {
            if (FLMDFUWrapper != null)
            {
                return FLMDFUWrapper.LMDFUDeviceASCIIStringGet(aHandle, aStringIndex, aString, ref aStringLen);
            }
            throw new LMDFUNullException(LMDFUFunctions.DeviceASCIIStringGet);
        }

        public static LMDFUErr ModeSwitch(IntPtr aHandle)
        {
            if (FLMDFUWrapper != null)
            {
                return FLMDFUWrapper.LMDFUModeSwitch(aHandle);
            }
            throw new LMDFUNullException(LMDFUFunctions.ModeSwitch);
        }

        public static LMDFUErr DownloadBin(IntPtr aHandle, byte[] aBinaryBuffer, uint aBufferLen, uint aStartAddress, bool aVerify, int aHandleNotifyWindow)
        {
            if (FLMDFUWrapper != null)
            {
                return FLMDFUWrapper.LMDFUDownloadBin(aHandle, aBinaryBuffer, aBufferLen, aStartAddress, aVerify, aHandleNotifyWindow);
            }
            throw new LMDFUNullException(LMDFUFunctions.DownloadBin);
        }

        public static LMDFUErr ParamsGet(IntPtr aHandle, ref LMDFUParams aParams)
        {
            if (FLMDFUWrapper != null)
            {
                return FLMDFUWrapper.LMDFUParamsGet(aHandle, ref aParams);
            }
            throw new LMDFUNullException(LMDFUFunctions.ParamsGet);
        }
    }
}
