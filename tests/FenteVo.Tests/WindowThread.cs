using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace FenteVo.Tests
{
    /// <summary>
    /// Mono's Windows Forms posts every completion to the thread of the process's first control, so
    /// that control is made here, on a window thread that lives as long as the tests, before any
    /// test makes a form of its own.
    /// </summary>
    internal static class WindowThread
    {
        public static readonly Control Window = Start();

        [ModuleInitializer]
        internal static void Initialize()
        {
            GC.KeepAlive(Window);
        }

        private static Control Start()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            new Thread(() => { control = new Control(); control.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true }.Start();
            ready.Wait();
            return control;
        }
    }
}
