using CBase.Common;
using System.Diagnostics;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using MemoryIO;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using MSIWMIACPI2;
using System.ServiceProcess;
using Forms = System.Windows.Forms;

namespace RenvoVex
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private Member
        private MemoryAccess m_MemIO;
        private WmiAcpiLib2 _wmiAcpiLib = null;
        private bool bSupportWMI20 = false;
        /// <summary>
        /// Command-line arguments, with the program path at index 0.
        /// </summary>
        private string[] m_saArgus;
        #endregion

        #region Constructors

        private readonly LogWriter LogToFile = LogWriter.GlobalInstance;

        /// <summary>
        /// The entire install or uninstall runs inside the constructor, and the window closes when
        /// it finishes. Each step logs its own failure and the next step still runs, except where
        /// noted.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            string strSourcePath = "";
            string strDestinationPath = "";
            string strDiagLogPath = "";
            string strPMULogPath = "";

            m_saArgus = Environment.GetCommandLineArgs();

            if (m_saArgus.Length <= 1)
            {
                // GetCommandLineArgs always puts the program path first, so with no arguments this
                // logs that path and the index cannot go out of range.
                LogToFile.WriteLine("No argument then return: " + m_saArgus[m_saArgus.Length - 1]);
                // 關閉所有視窗
                this.Close();
                // 關閉應用程式的程序
                Application.Current.Shutdown();
                return;
            }

            LogToFile.WriteLine("install...");

            m_MemIO = new MemoryAccess();

            try
            {
                // If the library cannot be created, the failure is logged, bSupportWMI20 stays
                // false, and the EC write falls back to MemoryAccess.
                _wmiAcpiLib = new WmiAcpiLib2();
                if (_wmiAcpiLib.WmiMajorVersion >= 2)
                {
                    LogToFile.WriteLine("Support WMI2.0");
                    bSupportWMI20 = true;
                }
            }
            catch (Exception ex)
            {
                LogToFile.WriteLine(ex.Message);
            }

            if (IntPtr.Size == 4)
            {
                strSourcePath = "C:\\Program Files\\MIVOLIX\\Battery Diagnostic\\Battery Diagnostic.exe";
            }
            else if (IntPtr.Size == 8)
            {
                strSourcePath = "C:\\Program Files(x86)\\MIVOLIX\\Battery Diagnostic\\Battery Diagnostic.exe";
            }

            _ = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Battery Diagnostic", "Version", "empty");
            // Any argument that contains "uninstall", such as "/uninstall" or "-uninstall",
            // selects uninstall; every other argument list installs.
            if (m_saArgus.Any(x => x.Contains("uninstall")))
            {
                LogToFile.WriteLine("Start Uninstall procedure...");

                var BDProcess = Process.GetProcessesByName("Battery Diagnostic");
                if (BDProcess.Length != 0)
                {
                    LogToFile.WriteLine("Kill Battery Diagnostic process");
                    // Only the first process with this name is killed.
                    BDProcess[0].Kill();
                }

                var SCMProcess = Process.GetProcessesByName("SCM");
                if (SCMProcess.Length != 0)
                {
                    LogToFile.WriteLine("Kill SCM process");
                    SCMProcess[0].Kill();
                }

                try
                {
                    // This is the LocalApplicationData folder of the account running this program.
                    string strPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\MIVOLIX";

                    if (Directory.Exists(strPath))
                    {
                        LogToFile.WriteLine("Delete MIVOLIX of LocalApplicationData folder.");
                        Directory.Delete(strPath, true);
                    }
                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine(ex.Message);
                }

                try
                {
                    string strPath = "";

                    if (IntPtr.Size == 4)
                    {
                        strPath = "C:\\Program Files\\MIVOLIX DIRECT\\Battery Diagnostic\\MSIECO";
                    }
                    else if (IntPtr.Size == 8)
                    {
                        strPath = "C:\\Program Files (x86)\\MIVOLIX DIRECT\\Battery Diagnostic\\MSIECO";
                    }



                    if (Directory.Exists(strPath))
                    {
                        LogToFile.WriteLine("Delete MSIECO folder.");
                        Directory.Delete(strPath, true);
                    }

                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine(ex.Message);
                }

                int temp = 0;

                // temp is 0 at this point, so the byte written below is 0.
                temp &= 0x00;

                System.Threading.Thread.Sleep(50);

                if (bSupportWMI20)
                {
                    byte instanceID = 0xF9;
                    byte[] Arguments = new byte[1];
                    Arguments[0] = Convert.ToByte(temp);

                    try
                    {
                        byte[] buffer;

                        int iMaxCount = 10;
                        // Makes up to 9 attempts (i = 1..9) and stops at the first success. If all
                        // of them fail, nothing is logged; an exception ends the attempts at once.
                        for (int i = 1; i < iMaxCount; i++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, instanceID, Arguments, out buffer))
                            {
                                LogToFile.WriteLine("Write ECRam F9: " + Convert.ToString(temp));
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }
                }
                else
                {
                    // Without WMI 2.0, the value goes through MemoryAccess as the string pair "F9"
                    // and "0".
                    LogToFile.WriteLine("Write ECRam F9: " + Convert.ToString(temp));
                    m_MemIO.Write("F9", Convert.ToString(temp));
                }



                System.Threading.Thread.Sleep(50);

                try
                {
                    using (TaskService ts = new TaskService())
                    {
                        // Checking first avoids an exception when the task is absent. The name
                        // must match the one registered at install.
                        if (ts.FindTask("Mivolix_Peak Shift", true) != null)
                        {
                            ts.RootFolder.DeleteTask("Mivolix_Peak Shift");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine(ex.Message);
                }


                #region Stop and delete MSI Foundation Service.

                try
                {
                    // Create process object which invokes MSI AP service process to stop the service.

                    var iPhost = new Process()
                    {
                        StartInfo = new ProcessStartInfo(@System.Windows.Forms.Application.StartupPath + @"\MSIAPService.exe", "stop")
                        {
                            WindowStyle = ProcessWindowStyle.Hidden
                        }
                    };

                    // Let MSI AP service process run in background.

                    iPhost.Start();
                    // Waits at most 5 s and then moves on whether or not the process has exited.
                    // Close releases the handle and does not kill the process.
                    iPhost.WaitForExit(5000);
                    iPhost.Close();

                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine("Fail to stop service: Use parameter stop to stop MSI Foundation Service: " + ex.Message);
                }

                try
                {
                    // The service is stopped before it is deleted, because deleting a running
                    // service only marks it for deletion until it stops.
                    Process ScProcess = Process.Start(new ProcessStartInfo("sc", " stop \"MSI Foundation Service\"") { WindowStyle = ProcessWindowStyle.Hidden });
                    ScProcess.WaitForExit(5000);
                    ScProcess.Close();

                    LogToFile.WriteLine("Stop service: Use sc to stop MSI Foundation Service");
                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine("Fail to stop service: Use sc to stop MSI Foundation Service: " + ex.Message);
                }
                //Delete MsiService
                try
                {
                    Process ScProcess = Process.Start(new ProcessStartInfo("sc", " delete \"MSI Foundation Service\"") { WindowStyle = ProcessWindowStyle.Hidden });
                    ScProcess.WaitForExit(5000);
                    ScProcess.Close();

                    LogToFile.WriteLine("Stop service: Use sc to delete MSI Foundation Service");
                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine("Fail to stop service: Use sc to delete MSI Foundation Service: " + ex.Message);
                }
                #endregion

                try
                {

                    // The first MSIService.exe found wins. The last branch uses the program folder
                    // without checking it, so if the file is missing there, Start throws and the
                    // catch logs it.
                    Process pProcess = new Process();

                    // Use for AP final  Version
                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\MSIService.exe"))
                    {
                        pProcess.StartInfo.FileName = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\MSIService.exe";
                    }
                    else if (File.Exists(System.Environment.SystemDirectory + "\\MSIService.exe"))
                    {
                        pProcess.StartInfo.FileName = Environment.SystemDirectory + "\\MSIService.exe";
                    }
                    else if (File.Exists(Environment.GetEnvironmentVariable("windir") + "\\SysWOW64\\MSIService.exe"))
                    {
                        pProcess.StartInfo.FileName = Environment.GetEnvironmentVariable("windir") + "\\SysWOW64\\MSIService.exe";
                    }
                    else
                    {
                        pProcess.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + "\\MSIService.exe";
                    }

                    pProcess.StartInfo.Arguments = " -remove";

                    // runas only applies when UseShellExecute is true, which is the default on
                    // .NET Framework.
                    pProcess.StartInfo.Verb = "runas";
                    pProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    pProcess.Start();

                    pProcess.WaitForExit(5000);
                    pProcess.Close();

                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine(ex.Message);
                }

                System.Threading.Thread.Sleep(50);

                LogToFile.WriteLine("Finish the uninstall procedure...");
                // Close does not end the constructor, so this return keeps the install steps below
                // from running after an uninstall.
                this.Close();
                return;
            }
            LogToFile.WriteLine("Checking...");

            strSourcePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\MIVOLIX DIRECT\\Battery Diagnostic\\Battery Diagnostic.exe";
            // The old utility's logs are moved into Battery Diagnostic's Log folder below.
            strPMULogPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\MIVOLIX\\電源管理ユーティリティー\\Log";
            strDiagLogPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\MIVOLIX DIRECT\\Battery Diagnostic\\Log";

            try
            {
                if (Directory.Exists(strPMULogPath))
                {
                    string SourceFile = "";
                    string DestFile = "";
                    string[] CopyFileList = Directory.GetFiles(strPMULogPath);

                    if (!Directory.Exists(strDiagLogPath))
                    {
                        Directory.CreateDirectory(strDiagLogPath);
                        LogToFile.WriteLine("CreateDirectory: " + strDiagLogPath);
                    }
                    foreach (string eachfile in CopyFileList)
                    {
                        SourceFile = Path.GetFileName(eachfile);
                        DestFile = Path.Combine(strDiagLogPath, SourceFile);
                        // Overwrite is enabled so running the install again does not fail on files
                        // already copied.
                        File.Copy(eachfile, DestFile, true);
                    }

                    // Removes the whole folder that contains Log. It runs only after every copy
                    // has succeeded, because a failed copy jumps to the catch first.
                    string strPMUDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\MIVOLIX\\電源管理ユーティリティー";
                    Directory.Delete(strPMUDirectory, true);
                    LogToFile.WriteLine("Delete Directory: " + strPMUDirectory);
                }
                else
                {
                    LogToFile.WriteLine("Directory not exist: " + strPMULogPath);
                }
            }
            catch (Exception ex)
            {
                LogToFile.WriteLine(ex.Message);
            }

            //Schedule section.
            //Add path in action
            var BDPath = Forms.Application.StartupPath;
            BDPath += "\\Battery Diagnostic.exe";

            using (TaskService ts = new TaskService())
            {
                TaskDefinition td = ts.NewTask();
                XmlDocument xmldoc = new XmlDocument();
                string xmls = Properties.Resources.SchedulerXML;
                xmldoc.InnerXml = xmls;

                // Assigning XmlText replaces the whole definition, triggers and settings included,
                // with the one from the resource, so the action edit has to come after this line.
                td.XmlText = xmldoc.InnerXml.ToString();//UTF-8

                // RemoveAt(0) requires the SchedulerXML resource to define at least one action; it
                // is replaced with Battery Diagnostic.exe from this program's folder. This block
                // has no catch, so a failure here ends the constructor before any service work
                // below.
                td.Actions.RemoveAt(0);
                td.Actions.Add(new ExecAction(BDPath, null, null));
                // Registering under the same name creates the task or updates an existing one, so
                // repeated installs keep a single task.
                ts.RootFolder.RegisterTaskDefinition(@"Mivolix_Peak Shift", td);
                LogToFile.WriteLine("Add task shedule path: " + BDPath);
            }




            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the MSIECO.dll chosen
            // matches the process bitness.
            if (IntPtr.Size == 4)
            {
                strSourcePath = AppDomain.CurrentDomain.BaseDirectory + "MSIECO\\x86\\MSIECO.dll";
            }
            else if (IntPtr.Size == 8)
            {
                strSourcePath = AppDomain.CurrentDomain.BaseDirectory + "MSIECO\\x64\\MSIECO.dll";
            }

            strDestinationPath = AppDomain.CurrentDomain.BaseDirectory + "MSIECO.dll";
            // Only replaces an MSIECO.dll already in the program folder; if none is there, nothing
            // is copied.
            if (File.Exists(strDestinationPath))
            {
                LogToFile.WriteLine("Copy MSIECO.dll: " + strSourcePath + " to " + strDestinationPath);
                File.Copy(strSourcePath, strDestinationPath, true);
            }
            try
            {

                //檢查MSI SCM 服務是否在執行
                ServiceController SerCont = new ServiceController("Micro Star SCM");
                // ServiceStatus stays empty if reading Status throws, which happens when the
                // service does not exist. Running does nothing, Stopped runs -start, and anything
                // else (empty or a pending state) runs -install.
                string ServiceStatus = "";
                try
                {
                    if (SerCont != null)
                    {
                        ServiceStatus = SerCont.Status.ToString(); // 狀態: Paused(暫停中), Running(執行中), Stopped(停止), StartPending(開始執行), PausePending(準備暫停),ContinuePending(準備前進), StopPending(準備停止)
                        LogToFile.WriteLine("MSIService: " + ServiceStatus);
                    }
                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine(ex.Message);
                }


                if (ServiceStatus == "Running")
                {
                    LogToFile.WriteLine("MSIService: Running");
                }
                else if (ServiceStatus == "Stopped")
                {
                    LogToFile.WriteLine("MSIService: Stopped");

                    Process pProcess = new Process();
                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\MSIService.exe"))
                    {
                        pProcess.StartInfo.FileName = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\MSIService.exe";
                    }
                    else if (File.Exists(System.Environment.SystemDirectory + "\\MSIService.exe"))
                    {
                        pProcess.StartInfo.FileName = Environment.SystemDirectory + "\\MSIService.exe";
                    }
                    else if (File.Exists(Environment.GetEnvironmentVariable("windir") + "\\SysWOW64\\MSIService.exe"))
                    {
                        pProcess.StartInfo.FileName = Environment.GetEnvironmentVariable("windir") + "\\SysWOW64\\MSIService.exe";
                    }
                    else
                    {
                        pProcess.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + "\\MSIService.exe";
                    }
                    LogToFile.WriteLine("MSIService: Installing.");
                    pProcess.StartInfo.Arguments = " -start";

                    pProcess.StartInfo.Verb = "runas";
                    pProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    pProcess.Start();
                    // Unlike uninstall, this waits with no time limit for MSIService.exe to
                    // finish.
                    pProcess.WaitForExit();
                    pProcess.Close();
                    LogToFile.WriteLine("MSIService: Finish installing.");
                }
                else
                {
                    Process pProcess = new Process();
                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\MSIService.exe"))
                    {
                        pProcess.StartInfo.FileName = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\MSIService.exe";
                    }
                    else if (File.Exists(System.Environment.SystemDirectory + "\\MSIService.exe"))
                    {
                        pProcess.StartInfo.FileName = Environment.SystemDirectory + "\\MSIService.exe";
                    }
                    else if (File.Exists(Environment.GetEnvironmentVariable("windir") + "\\SysWOW64\\MSIService.exe"))
                    {
                        pProcess.StartInfo.FileName = Environment.GetEnvironmentVariable("windir") + "\\SysWOW64\\MSIService.exe";
                    }
                    else
                    {
                        pProcess.StartInfo.FileName = System.Windows.Forms.Application.StartupPath + "\\MSIService.exe";
                    }
                    LogToFile.WriteLine("MSIService: Installing.");
                    pProcess.StartInfo.Arguments = " -install";

                    pProcess.StartInfo.Verb = "runas";
                    pProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    pProcess.Start();
                    pProcess.WaitForExit();
                    pProcess.Close();
                    LogToFile.WriteLine("MSIService: Finish installing.");
                }
            }
            catch (Exception ex)
            {
                LogToFile.WriteLine(ex.Message);
            }


            if (Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\Micro Star SCM", "ImagePath", null) != null)
            {
                string msiServicePath = Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\Micro Star SCM", "ImagePath", null).ToString();
                // Wraps ImagePath in quotes so the service manager does not split a path
                // containing spaces. For example, C:\Program Files\A\s.exe becomes "C:\Program
                // Files\A\s.exe", and an already quoted value is left unchanged.
                if (msiServicePath.Substring(0, 1) != "\"")
                {
                    msiServicePath = "\"" + msiServicePath;
                }
                if (msiServicePath.Substring(msiServicePath.Length - 1, 1) != "\"")
                {
                    msiServicePath = msiServicePath + "\"";
                }
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Micro Star SCM", "ImagePath", msiServicePath, RegistryValueKind.String);
            }


            #region Install MSI Foundation Service with ServiceInstall.exe when it is present.

            // This whole step is skipped when ServiceInstall.exe is not next to this program.
            if (File.Exists(@Forms.Application.StartupPath + "\\ServiceInstall.exe"))
            {
                try
                {
                    ServiceController SerCont = new ServiceController("MSI Foundation Service");
                    string ServiceStatus = "";
                    try
                    {
                        if (SerCont != null)
                        {
                            ServiceStatus = SerCont.Status.ToString(); // 狀態: Paused(暫停中), Running(執行中), Stopped(停止), StartPending(開始執行), PausePending(準備暫停),ContinuePending(準備前進), StopPending(準備停止)
                            LogToFile.WriteLine("MSI Foundation Service status: " + ServiceStatus);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }

                    // A running MSI Foundation Service is left alone; any other state, including a
                    // missing service, runs ServiceInstall.exe.
                    if (ServiceStatus == "Running")
                    {
                        LogToFile.WriteLine("MSI Foundation Service status: Running.");
                    }
                    else
                    {
                        LogToFile.WriteLine("Run ServiceInstall.exe to install MSI Foundation Service.");
                        //Create process object
                        Process pProcess = new Process();

                        // Invoke Power service process
                        pProcess.StartInfo.FileName = @Forms.Application.StartupPath + @"\ServiceInstall.exe";
                        LogToFile.WriteLine("ServiceInstall path: " + pProcess.StartInfo.FileName);
                        pProcess.Start();
                        pProcess.WaitForExit(5000);
                        pProcess.Close();

                        LogToFile.WriteLine("Finish to run ServiceInstall.exe to install MSI Foundation Service.");
                    }
                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine(ex.Message);

                    LogToFile.WriteLine("Try install MSI NBFoundation Service again.");
                    // Runs ServiceInstall.exe once more without a status check. This call is
                    // outside any try, so a failure here leaves the constructor.
                    Process aProcess = new Process()
                    {
                        StartInfo = { FileName = @Forms.Application.StartupPath + @"\ServiceInstall.exe" }
                    };
                    aProcess.Start();

                    aProcess.WaitForExit(5000);
                    aProcess.Close();
                }
            }

            #endregion
            LogToFile.WriteLine("End the Installing of Peak Shift.");
            this.Close();
        }
        #endregion
    }
}
