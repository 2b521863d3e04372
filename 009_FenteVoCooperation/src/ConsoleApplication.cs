using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Represent base for console application. 
    /// </summary>
    public abstract class ConsoleApplication
    {
        #region Fields
        /// <summary>
        /// Flag for SetWindowPos that keeps the current window size, so the zero width and height
        /// passed with it are ignored and only the position changes.
        /// </summary>
        const int SWP_NOSIZE = 0x0001;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new console application object.
        /// </summary>
        public ConsoleApplication()
        {
            // The version banner is on by default. Set this to false before calling Run to start
            // straight with OnRun output.
            this.ShowVersionInfo = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called after the application has run, before the exit code is returned.
        /// </summary>
        protected void Wait()
        {
        }

        /// <summary>
        /// Maximize window height.
        /// </summary>
        /// <remarks>
        /// This method manipulates the height to the maximum possible value.
        /// </remarks>
        public void MaximizeWindowHeight()
        {
            // Caps the width at 160 columns, or less when the screen cannot fit that many. The
            // buffer is resized before the window because a console window can never be larger
            // than its buffer. Width stays equal to the buffer width, and 2048 rows give the
            // scrollback.
            int outputWindowWidth = Math.Min(Console.LargestWindowWidth, 160);
            Console.SetBufferSize(outputWindowWidth, 2048);
            Console.SetWindowSize(outputWindowWidth, Console.LargestWindowHeight);
            SetWindowPosition(0, 0);
        }

        [SecuritySafeCritical]
        public void SetWindowPosition(int left, int top)
        {
            // Uses the console handle cached at type initialisation. Insert-after 0 with no
            // SWP_NOZORDER flag places the window at the top of the Z order while moving it.
            SetWindowPos(MyConsole, 0, left, top, 0, 0, SWP_NOSIZE);
        }

        public void Write(string value, ConsoleColor foregroundColor)
        {
            this.Write(foregroundColor, "{0}", value);
        }

        public void Write(string format, params object[] args)
        {
            this.Write(Console.ForegroundColor, format, args);
        }

        /// <summary>
        /// The colour is reset in finally, so a formatting exception still leaves the console
        /// usable. ResetColor restores the console default, not the colour that was active before
        /// the call.
        /// </summary>
        public void Write(ConsoleColor foregroundColor, string format, params object[] args)
        {
            try
            {
                Console.ForegroundColor = foregroundColor;
                Console.Write(format, args);
            }
            finally
            {
                Console.ResetColor();
            }
        }


        public void WriteLine(string value, ConsoleColor foregroundColor)
        {
            this.WriteLine(foregroundColor, "{0}", value);
        }

        public void WriteLine(string format, params object[] args)
        {
            this.WriteLine(Console.ForegroundColor, format, args);
        }

        /// <summary>
        /// Same contract as Write, but ends the line. The colour is reset even if formatting
        /// throws.
        /// </summary>
        public void WriteLine(ConsoleColor foregroundColor, string format, params object[] args)
        {
            try
            {
                Console.ForegroundColor = foregroundColor;
                Console.WriteLine(format, args);
            }
            finally
            {
                Console.ResetColor();
            }
        }

        /// <summary>
        /// Runs in a fixed order: argument parsing, optional banner, then OnRun. Any exception,
        /// including one from argument parsing, is printed and turned into exit code 1 rather than
        /// rethrown.
        /// </summary>
        public int Run(string[] args)
        {
            int exitCode;

            try
            {
                // Load arguments.
                this.LoadArguments(args);

                // Show the version info.
                if (this.ShowVersionInfo)
                {
                    // The entry assembly is null when the process was started from unmanaged code.
                    // The version then falls back to this library's assembly.
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    if (entryAssembly == null)
                        entryAssembly = Assembly.GetExecutingAssembly();

                    this.WriteLine(Process.GetCurrentProcess().ProcessName + " [Version " + entryAssembly.GetName().Version + "]", ConsoleColor.White);

                    AssemblyInfoAttributesAccessor info = new AssemblyInfoAttributesAccessor(entryAssembly);
                    // Replace assembly copyright char © with the text (c) to support all OS.
                    this.WriteLine(info.AssemblyCopyright.Replace("\u00A9", "(c)"), ConsoleColor.DarkGray);
                    Console.WriteLine();
                }

                // Call the virtual run method.
                exitCode = this.OnRun();
            }
            catch (Exception exception)
            {
                // Display raised exception and set exit code to error.
                Console.WriteLine(exception.ToString());

                // Matches ExitCode.Error. Success is whatever OnRun returned.
                exitCode = 1;
            }

            // Wait
            Wait();

            // Return exit code.
            return exitCode;
        }

        /// <summary>
        /// Unlike Run, this shows no banner, catches nothing, does not call Wait and discards
        /// OnRun's exit code. Exceptions reach the caller.
        /// </summary>
        public void RunWithException(string[] args)
        {
            // Load arguments.
            this.LoadArguments(args);

             // Call the virtual run method.
            this.OnRun();
        }

        /// <summary>
        /// Each call replaces the previous parser, so CommandLineArguments always reflects the last
        /// argument set loaded.
        /// </summary>
        public void LoadArguments(string[] args)
        {
            // Parse arguments.
            this.CommandLineArguments = new CommandLineArgumentsParser(args, ParseTypes.Classic);
        }

        #endregion

        #region Abstract Methods
        /// <summary>
        /// Fetched once when the type is first used. If the process has no console this is
        /// IntPtr.Zero, and SetWindowPosition then targets no window.
        /// </summary>
        static IntPtr MyConsole = GetConsoleWindow();

        [DllImport("Kernel32", EntryPoint = "GetConsoleWindow")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern IntPtr SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int Y, int cx, int cy, int wFlags);

        protected abstract int OnRun();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the command lines parser.
        /// </summary>
        protected CommandLineArgumentsParser CommandLineArguments
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a flag indicating if the application should show the version info.
        /// </summary>
        public bool ShowVersionInfo
        {
            get;
            set;
        }
        #endregion

        #region Enums

        /// <summary>
        /// Values returned by OnRun and used as the process exit code. Run also uses 1 for
        /// unhandled exceptions.
        /// </summary>
        protected enum ExitCode
        {
            Success = 0,
            Error = 1,
        }

        #endregion
    }
}
