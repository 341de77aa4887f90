/*
 * Sets up startup behaviour for the whole process. An unhandled exception on the UI thread is
 * written to a log file in the TEMP folder and ends the application, unless a debugger is
 * attached. Assemblies the runtime cannot find are loaded from resources embedded in the
 * executable.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace ZenraTix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            base.OnStartup(e);
            // For a request such as "Foo, Version=..., Culture=..." only the simple name is kept,
            // so the resource looked up is "<entry-point namespace>.Dll.Foo.dll". Returning null
            // when no such resource exists lets the normal load failure go ahead. Any exception is
            // rethrown as a FileLoadException that names the resource.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                var resourceName = string.Format("{0}.Dll.{1}.dll", entryAssembly.EntryPoint.DeclaringType.Namespace, new AssemblyName(args.Name).Name);
                Assembly executing = Assembly.GetExecutingAssembly();
                string[] names = executing.GetManifestResourceNames();
                try
                {
                    using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    {
                        if (stream == null)
                            return null;
                        byte[] block = new byte[stream.Length];
                        stream.Read(block, 0, block.Length);
                        return Assembly.Load(block);
                    }
                }
            catch (Exception ex1)
            {
                throw new FileLoadException("Cannot find embedded resource - " + resourceName, ex1);
            }

            };
        }
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // With a debugger attached, the exception is left unhandled so the debugger breaks on
            // it.
            if (System.Diagnostics.Debugger.IsAttached == false)
            {
                e.Handled = true;
                string input = e.Exception.Message
                    + "\r\nStackTrace:\r\n" + e.Exception.StackTrace
                    + "\r\nInnerException:\r\n" + e.Exception.InnerException;
                string TEMP = Environment.GetEnvironmentVariable("TEMP");
                if (!TEMP.EndsWith("\\"))
                    TEMP += "\\";
                // CreateText replaces any earlier log, so only the latest failure is kept.
                // Shutdown sits in finally, so it runs even if the write throws.
                System.IO.StreamWriter file = System.IO.File.CreateText(TEMP + "peak_shift_error_log.txt");

                try
                {
                    string sLogFormat = string.Format("{0:G}:\r\n {1}.", DateTime.Now, input);
                    //通过StreamWriter将信息写入文本  
                    file.WriteLine(sLogFormat);
                }
                finally
                {
                    file.Close();
                    this.Shutdown();
                }
            }
        }
    }
}
