/*
 * Stand-in for WPF's PresentationFramework, which Mono lacks: only Application.Current, which is
 * null, as no WPF application runs in a console or WinForms host. Laid beside the program for runs
 * under Mono only; the build compiles against the real reference assembly.
 */
using System.Windows.Threading;

namespace System.Windows
{
    public class Application : DispatcherObject
    {
        public static Application Current
        {
            get { return null; }
        }
    }
}
