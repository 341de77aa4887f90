/*
 * Grades the battery's health from pack data and runs a five-step battery refresh, all inside one
 * WPF user control. DetectBatteryHealthByRuleAndLog reads values through m_MemIO_t and grades them
 * with CheckBatteryThresholdMatrix into judgementResult. It also writes a per-run log file, and
 * the judgement timer then turns judgementResult into a green, yellow or red image or a cannot-run
 * view. StartBatteryRefreshProcess saves the power scheme, sets controller bytes and starts a
 * once-a-second timer that walks through discharge, charge, discharge, charge and complete steps
 * by polling the charge level, while WorkTimer_CheckConditions watches the AC state during the
 * charge steps. Each controller access goes through _wmiAcpiLib when bSupportWMI20 is set and
 * through m_MemIO_t otherwise; the finish step and StopBatteryRefreshProcess both restore the
 * saved scheme and the charge settings, and a stop can also come from the AC watcher or from the
 * power-event handler when the battery disappears.
 */
using CBase.Common;
using Microsoft.Win32;
using MSIECO;
using MSIWMIACPI2;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace ZenraTix
{
    /// <summary>
    /// Tab_BatteryDiagnostic.xaml 的互動邏輯
    /// </summary>
    public partial class Tab_BatteryDiagnostic : UserControl
    {
        /// <summary>
        /// Accessor for every pack read (RunSMBusCommandAndGetDate and the PF/operation-status
        /// reads) and for the byte reads and writes used when bSupportWMI20 is false. It is created
        /// in the constructor only after CheckBatteryStatus has run, so CheckBatteryStatus must
        /// keep to Windows power status and not touch it.
        /// </summary>
        MemoryIO.MemoryAccess m_MemIO_t;
        /// <summary>
        /// Used for controller access when bSupportWMI20 is set. Every call site retries
        /// ExecuteWmiMethod up to nine times (i runs from 1 to 9) and stops at the first true
        /// result; on reads, the value is taken from output[1], the second byte of the returned
        /// array.
        /// </summary>
        WmiAcpiLib2 _wmiAcpiLib;
        /// <summary>
        /// Created disabled. It is armed with a 10 s first delay and a 6.5 s period when a
        /// discharge step reaches its end, and disarmed when a charge step reaches 100, when the AC
        /// check fires, or when the refresh is stopped.
        /// </summary>
        private System.Threading.Timer WorkTimer_CheckConditions = null;
        /// <summary>
        /// Although it is armed with a 10 s period, its callback disables it as its first action,
        /// so each Change(0, 10000) call shows the current judgementResult exactly once.
        /// </summary>
        private System.Threading.Timer WorkTimer_Battery_Judgement = null;
        /// <summary>
        /// Stays null until the first refresh start creates it; every later start reuses the same
        /// instance and only re-arms it with a 1 s period.
        /// </summary>
        private System.Threading.Timer WorkTimer_Battery_Refresh = null;
        /// <summary>
        /// Current refresh step, 1 to 5, read by the refresh tick's switch and by
        /// StopBatteryRefreshProcess to stop the right storyboard. Both the finish step and a stop
        /// set it back to 1.
        /// </summary>
        int iBatteryRefresh = 1;
        /// <summary>
        /// True once the current step's entry work (images, animation, discharge bit) has run. Each
        /// step clears it when it ends, so the next tick does the entry work for the following
        /// step.
        /// </summary>
        bool startAnimation = false;
        /// <summary>
        /// Last charge level read with "0d" on each refresh tick. Steps 1 and 3 end at 5 or below,
        /// steps 2 and 4 need exactly 100, and step 5 waits for 80 or below when the stop point is
        /// 0.
        /// </summary>
        int RSOC = 0;
        /// <summary>
        /// Set by CheckBatteryStatus, which makes it true unless Windows reports no battery or an
        /// unknown status, and cleared by the judgement timer's default branch.
        /// CheckBatteryThresholdMatrix reads it to choose between the "使用不可 " result and "Error"
        /// when a pack value is -1.
        /// </summary>
        bool b_Battery_exit = true;
        /// <summary>
        /// The literals that refreshStatus and the status text take elsewhere match these entries:
        /// "未実施" before any run, "実施中" while running and "完了" after the finish step.
        /// </summary>
        public string[] RefreshStatus = new string[4] { "未実施", "完了", "終了", "実施中" };
        /// <summary>
        /// The first three entries are the exact cases the judgement timer switches on. "Error",
        /// and the "使用不可 " result with its trailing space, fall to that switch's default branch.
        /// </summary>
        public string[] JudgementResult = new string[4] { "良好", "劣化がはじまっています", "交換時期です", "Error" };
        string execute_path = AppDomain.CurrentDomain.BaseDirectory;
        bool overwrite_log = false;
        /// <summary>
        /// Full path of the battery log chosen by the latest DetectBatteryHealthByRuleAndLog call;
        /// each call replaces it.
        /// </summary>
        string logfile_path = string.Empty;


        string BJ_ManufactureYear = string.Empty;
        string BJ_CapacityAndCycleCount = string.Empty;
        /// <summary>
        /// Shared between DetectBatteryHealthByRuleAndLog and the CheckBatteryThresholdMatrix
        /// fallback, which write it, and the judgement timer, which reads it on the UI thread to
        /// pick the image or the cannot-run view.
        /// </summary>
        string judgementResult = string.Empty;
        /// <summary>
        /// Reloaded from the saved Tab_BD_Last_Refresh_Status during every detection, so the log
        /// file shows the last saved status rather than the live one.
        /// </summary>
        string refreshStatus = "未実施";

        /// <summary>
        /// One storyboard per refresh step. They are kept for the life of the control and reused on
        /// each run; RunAnimation picks one by step number.
        /// </summary>
        Storyboard storyboard_refresh_image_discharge_step1 = new Storyboard();
        Storyboard storyboard_refresh_image_charge_step2= new Storyboard();
        Storyboard storyboard_refresh_image_discharge_step3 = new Storyboard();
        Storyboard storyboard_refresh_image_charge_step4 = new Storyboard();
        Storyboard storyboard_refresh_image_complete_step5 = new Storyboard();

        /// <summary>
        /// Elapsed-time counters advanced by the refresh tick. StopBatteryRefreshProcess resets
        /// them, and so does a restart of an existing timer; the finish step does not.
        /// </summary>
        int hour = 0;
        int min = 0;
        int sec = 0;

        string passtime = string.Empty;

        /// <summary>
        /// Application-wide diagnostic log, separate from the per-run battery log file that
        /// DetectBatteryHealthByRuleAndLog writes.
        /// </summary>
        private readonly LogWriter LogToFile = LogWriter.GlobalInstance;

        private static System.Guid GUID_MivolixUtility = new System.Guid("eaceb015-7666-4a2f-8027-50948be4982e");
        /// <summary>
        /// The integer values are compared with the result of CECO.GetDefaultPowerScheme() and
        /// mapped back to CECO.EnumECOPS when a refresh ends. MIVOLIX_UTILITY is the scheme a
        /// refresh runs under.
        /// </summary>
        enum ECOModes
        {
            ECO_GAMMING = 0,
            ECO_MOVIE = 1,
            ECO_PRESENTATION = 2,
            ECO_OFFICE = 3,
            ECO_TURBOBATTERY = 4,
            ECO_DISABLE = 5,
            BALANCED = 6,
            HIGH_PERFORMANCE = 7,
            SAVING = 8,
            MIVOLIX_UTILITY = 9
        }

        /// <summary>
        /// Scheme found when a refresh starts, and restored when it finishes or is stopped. If
        /// GetDefaultPowerScheme throws, it keeps its earlier value, which is BALANCED before the
        /// first run.
        /// </summary>
        int m_currentPowerSceme = (int)ECOModes.BALANCED;
        /// <summary>
        /// Copied once from m_MemIO_t in the constructor. Every controller read and write below
        /// branches on it: true uses _wmiAcpiLib Get_Data/Set_Data, false uses m_MemIO_t Read/Write
        /// or SetEC/GetEC.
        /// </summary>
        bool bSupportWMI20 = false;
        /// <summary>
        /// Order matters here. CheckBatteryStatus runs before the accessors exist because it only
        /// uses Windows power status. Both timers are built disabled (-1, -1) so the judgement
        /// timer can be armed right after DetectBatteryHealthByRuleAndLog fills judgementResult.
        /// With no battery, bBatteryRemove is preset so the first insertion event runs the
        /// detection instead.
        /// </summary>
        public Tab_BatteryDiagnostic()
        {
            LogToFile.WriteLine($"BatteryDiagnostic Initialize...");
            InitializeComponent();
            ux_bd_btn_close_utility.Click += ux_bd_btn_close_utility_Click;
            ux_bd_btn_start_refresh.Click += ux_bd_btn_start_refresh_Click;
            ux_bd_refresh_btn_stop.Click += ux_bd_refresh_btn_stop_Click;
            ux_bd_refresh_btn_finish.Click +=Ux_bd_refresh_btn_finish_Click; ;
            ux_bd_btn_AC_Battery_remove.Click += ux_bd_btn_AC_Battery_remove_Click;
            ux_bd_btn_stop_refresh.Click += ux_bd_btn_stop_refresh_Click;
            ux_bd_btn_stop_refresh_cancel.Click += ux_bd_btn_stop_refresh_cancel_Click;

            // Sets b_Battery_exit, which decides below whether the pack is graded now or only
            // after a later insertion event; its return value is not used here.
            CheckBatteryStatus();
            m_MemIO_t = new MemoryIO.MemoryAccess();
            _wmiAcpiLib = new WmiAcpiLib2();
            if (m_MemIO_t.bMIOSupportWMI20)
            {
                bSupportWMI20 = true;
            }
            // System.Threading.Timer callbacks run on a thread-pool thread, so the body is
            // marshalled to the UI thread with Dispatcher.Invoke before it touches any control.
            WorkTimer_Battery_Judgement = new System.Threading.Timer(state =>
            {
                // Disables the timer before doing anything else, which makes each arming a single
                // run despite the 10 s period passed to Change.
                WorkTimer_Battery_Judgement.Change(-1, -1);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {


                        // The matrix grades arrive here as Japanese strings set by
                        // DetectBatteryHealthByRuleAndLog. Only the three grades show a battery
                        // image; everything else, including "Error" and "使用不可 ", lands in default.
                        switch (judgementResult)
                        {
                            case "良好":
                                ux_bd_image_battery_green.Visibility = Visibility.Visible;
                                ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                                break;
                            case "劣化がはじまっています":
                                ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_yellow.Visibility = Visibility.Visible;
                                ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                                break;
                            case "交換時期です":
                                ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_red.Visibility = Visibility.Visible;
                                break;
                            default:
                                // Without a grade the page switches to the cannot-run view. The
                                // status line reads "使用不可 " when a permanent-failure flag was
                                // found and "バッテリー無し" otherwise.
                                ux_bd_txt_show_battery_refresh_status.Text = "実行不可";
                                if (bPFOccurs)
                                {
                                    ux_bd_txt_battery_status.Text = "使用不可 ";
                                }
                                else
                                {
                                    ux_bd_txt_battery_status.Text = "バッテリー無し";
                                }
                                ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
                                ux_bd_cannot_excute.Visibility = Visibility.Visible;
                                ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                                ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;

                                ux_bd_btn_start_refresh.IsEnabled = false;

                                // Clearing b_Battery_exit here changes later detections: the next
                                // time a pack value is -1, CheckBatteryThresholdMatrix returns
                                // "Error" instead of setting bPFOccurs.
                                b_Battery_exit = false;

                                break;
                        }
                        LogToFile.WriteLine($"Enter WorkTimer_Battery_Judgement, judgementResult: {judgementResult}");
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }
                }));
            }
            , null, -1, -1);

            // Also marshalled to the UI thread, so the Thread.Sleep calls inside pause the UI
            // while it runs. On the non-WMI path the callback does nothing.
            WorkTimer_CheckConditions = new System.Threading.Timer(state =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        Thread.Sleep(51);

                        if (bSupportWMI20)
                        {
                            try
                            {
                                // Reads controller command 0x30 and tests bit 0 of output[1]; a
                                // clear bit is taken as the AC adapter being unplugged, as the log
                                // line says. If none of the nine attempts succeeds, iRet stays 0
                                // and the code takes the unplugged path too.
                                byte command = 0x30;
                                byte[] input = new byte[1];
                                int iRet = 0;
                                for (int i = 1; i < 10; i++)
                                {
                                    byte[] output;
                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, command, input, out output))
                                    {
                                        int tmpint = Convert.ToInt32(output[1]);
                                        iRet = tmpint;
                                        break;
                                    }
                                }

                                Thread.Sleep(51);
   
                                // Keeps only bit 0, so for example 0x03 gives 1 and the refresh
                                // goes on, while 0x02 gives 0 and the refresh stops.
                                iRet &= 0x01;
                                if (iRet == 0)
                                {
                                    LogToFile.WriteLine($"AC plug out, Stop Battery Refresh.");
                                    // The watcher is disabled before the warning is shown so no
                                    // further tick can fire; StopBatteryRefreshProcess then
                                    // restores the power scheme and the controller bytes.
                                    WorkTimer_CheckConditions.Change(-1, -1);
                                    ux_bd_remove_warning.Visibility = Visibility.Visible;
                                    StopBatteryRefreshProcess();

                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        // On an unexpected exception the watcher disables itself and does not come
                        // back until a discharge step ends again.
                        WorkTimer_CheckConditions.Change(-1, -1);
                        LogToFile.WriteLine(ex.Message);
                    }
                }));
            }
            , null, -1, -1);

            // b_Battery_exit was just set by CheckBatteryStatus. With a battery present, the pack
            // is graded now and the result is shown at once through the judgement timer.
            if (b_Battery_exit)
            {
                DetectBatteryHealthByRuleAndLog();
                // A 0 ms due time runs the judgement callback immediately; the callback then
                // disables the timer itself.
                WorkTimer_Battery_Judgement.Change(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(10000));
            }
            else
            {
                // Marks the battery as removed so that SystemEvents_PowerModeChanged_Tab runs the
                // detection when a battery later appears.
                bBatteryRemove = true;
            }
            // A static SystemEvents subscription, so the handler stays attached for as long as the
            // subscription exists.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged_Tab;
            // The stop point is read only once, here; step 5 of every later refresh uses this
            // value.
            GetBatteryStopChargingPoint();
        }
        /// <summary>
        /// Reads controller command 0xEE through _wmiAcpiLib and keeps bit 1 of output[1] as
        /// iCurrentECStopChargingPoint; the log gives 1 as the 100% point and 0 as the 80% point.
        /// This path does not check bSupportWMI20. If no attempt succeeds, the field keeps its
        /// current value, 0 at first.
        /// </summary>
        private void GetBatteryStopChargingPoint()
        {
            try
            {
                byte command = 0xEE;
                byte[] input = new byte[1];
                try
                {
                    for (int i = 1; i < 10; i++)
                    {
                        byte[] output;
                        if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, command, input, out output))
                        {
                            int tmpint = Convert.ToInt32(output[1]);


                            // For example, output[1] = 0x02 has bit 1 set and gives 1, while 0x05
                            // has bit 1 clear and gives 0.
                            if(GetBit(output[1], 1))
                            {
                                iCurrentECStopChargingPoint = 1;
                            }
                            else
                            {
                                iCurrentECStopChargingPoint = 0;
                            }
                            LogToFile.WriteLine($"GetBatteryStopChargingPoint: {iCurrentECStopChargingPoint}, 1 mean 100%, 0 mean80%.");
                            break;
                        }
                    }
                }
                catch (Exception exception2)
                {
                    LogToFile.WriteLine(exception2.Message);
                }
            }
            catch (Exception exception)
            {
                LogToFile.WriteLine(exception.Message);
            }
        }
        /// <summary>
        /// Tests one bit, counting from 0 at the least significant end. For example, b = 0x06 and
        /// bitNumber = 1 give 0x06 &amp; 0x02 = 0x02, which is not 0, so the result is true.
        /// </summary>
        bool GetBit(byte b, int bitNumber)
        {
            return (b & (1 << bitNumber)) != 0;
        }
        /// <summary>
        /// 1 or 0, as set by GetBatteryStopChargingPoint. In step 5, 1 ends the refresh at 100 and
        /// 0 makes it discharge to 80 first.
        /// </summary>
        int iCurrentECStopChargingPoint = 0;
        /// <summary>
        /// Set when step 5 begins with a stop point of 0. While it is true, step 5 holds back the
        /// finish sequence until RSOC is 80 or below; a stop clears it.
        /// </summary>
        bool bMeetOneHundred = false;
        /// <summary>
        /// Acts only on StatusChange events. The BatteryChargeStatus flags are read as an int so
        /// the no-battery and unknown values can be compared directly.
        /// </summary>
        private void SystemEvents_PowerModeChanged_Tab(object sender, PowerModeChangedEventArgs e)
        {
            System.Windows.Forms.PowerStatus powerStatus = System.Windows.Forms.SystemInformation.PowerStatus;//PowerLineStatus
            if (e.Mode == PowerModes.StatusChange)
            {
                //Battery is charging:8 , 1000
                //Battery is discharging: 2, 0010
                int b = Convert.ToInt32(powerStatus.BatteryChargeStatus);

                if ((b == 128) || (b == 255))//No battery or unknown battery status
                {
                    // Power events can repeat. bBatteryRemove makes only the first removal event
                    // do the work; later ones return until a battery is seen again.
                    if (bBatteryRemove == true)
                    {
                        return;
                    }

                    bBatteryRemove = true;

                    // The refresh panel is visible while a refresh runs or waits for its finish
                    // click. Setting iStatus to 1 makes StopBatteryRefreshProcess end on the
                    // no-battery view instead of the ready view.
                    if (ux_bd_battery_refresh.Visibility == Visibility.Visible)
                    {
                        WorkTimer_CheckConditions.Change(-1, -1);
                        iStatus = 1;
                        StopBatteryRefreshProcess();
                        ux_bd_remove_warning.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ux_bd_txt_show_battery_refresh_status.Text = "実行不可";
                        ux_bd_txt_battery_status.Text = "バッテリー無し";
                        ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
                        ux_bd_cannot_excute.Visibility = Visibility.Visible;
                        ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                        ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                        ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;

                        ux_bd_btn_start_refresh.IsEnabled = false;

                    }

                }
                else
                {
                    // Runs only on the first status change after a removal. It restores the ready
                    // view, regrades the pack, which writes a new log file, and re-arms the
                    // judgement timer to redraw the image.
                    if (bBatteryRemove == true)
                    {
                        bBatteryRemove = false;
                        ux_bd_txt_show_battery_refresh_status.Text = string.Empty;
                        ux_bd_txt_battery_status.Text = string.Empty;
                        ux_bd_ready_to_refresh.Visibility = Visibility.Visible;
                        ux_bd_cannot_excute.Visibility = Visibility.Hidden;
                        ux_bd_btn_start_refresh.IsEnabled = true;
                        DetectBatteryHealthByRuleAndLog();
                        WorkTimer_Battery_Judgement.Change(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(10000));

                    }

                }

            }
        }

        /// <summary>
        /// Returns the page from the finished refresh to its ready view, showing the new rating.
        /// The rating headline set by the finish step is kept.
        /// </summary>
        private void Ux_bd_refresh_btn_finish_Click(object sender, RoutedEventArgs e)
        {
            // ShowReadyToRefreshView is shared with StopBatteryRefreshProcess; this path leaves
            // the result headline that the finish step set.
            ShowReadyToRefreshView();
            // The next run starts with the stop button again.
            ux_bd_refresh_btn_stop.Visibility = Visibility.Visible;
            ux_bd_refresh_btn_finish.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hides the refresh panel with its steps and shows the rating and ready view with the
        /// close and start buttons. The headline is left to the caller.
        /// </summary>
        private void ShowReadyToRefreshView()
        {
            ux_bd_refresh_image_discharge_step1.Visibility = Visibility.Hidden;
            ux_bd_refresh_image_charge_step2.Visibility = Visibility.Hidden;
            ux_bd_refresh_image_discharge_step3.Visibility = Visibility.Hidden;
            ux_bd_refresh_image_charge_step4.Visibility = Visibility.Hidden;
            ux_bd_refresh_image_complete_step5.Visibility = Visibility.Hidden;
            ux_bd_refresh_line1.Visibility = Visibility.Hidden;
            ux_bd_refresh_line2.Visibility = Visibility.Hidden;
            ux_bd_refresh_line3.Visibility = Visibility.Hidden;
            ux_bd_refresh_line4.Visibility = Visibility.Hidden;
            ux_bd_txt_simple_diagnostic.Visibility = Visibility.Visible;
            ux_bd_txt_battery_status.Visibility = Visibility.Visible;
            ux_bd_ready_to_refresh.Visibility = Visibility.Visible;
            ux_bd_btn_close_utility.Visibility = Visibility.Visible;
            ux_bd_btn_start_refresh.Visibility = Visibility.Visible;
            ux_bd_txt_battery_percentage.Visibility = Visibility.Hidden;
            // 131 is the width of a full bar. Each refresh tick scales it by RSOC/100, so the
            // ready view puts it back to full.
            ux_bd_image_battery_green.Width = 131;
            ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Hidden;
            ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Hidden;

            // The power handler checks this visibility to tell whether a refresh is running, so
            // hiding it here also changes how a later battery removal is handled.
            ux_bd_battery_refresh.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only hides the confirmation dialog; the refresh timer keeps running.
        /// </summary>
        private void ux_bd_btn_stop_refresh_cancel_Click(object sender, RoutedEventArgs e)
        {
            ux_bd_stop_refresh_warning.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Confirmed stop from the dialog that ux_bd_refresh_btn_stop_Click opens. iStatus is left
        /// as it is, normally 0, so the stop ends on the ready view.
        /// </summary>
        public void ux_bd_btn_stop_refresh_Click(object sender, RoutedEventArgs e)
        {
            ux_bd_stop_refresh_warning.Visibility = Visibility.Hidden;
            StopBatteryRefreshProcess();

        }

        /// <summary>
        /// Only dismisses the removal warning. The stop itself has already happened in the code
        /// that showed it.
        /// </summary>
        private void ux_bd_btn_AC_Battery_remove_Click(object sender, RoutedEventArgs e)
        {
            ux_bd_remove_warning.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reset to false at the start of every detection. It is set when a permanent-failure or
        /// operation-status flag is found, or by the matrix fallback, and it blocks the start
        /// button and selects the "使用不可 " status text.
        /// </summary>
        public bool bPFOccurs = false;
        /// <summary>
        /// Updated only when bPFOccurs is false; otherwise it keeps the value from an earlier
        /// detection. Together with bPFOccurs it blocks a refresh start.
        /// </summary>
        public bool bErrors = false;
        /// <summary>
        /// Reads the pack values, derives the pack's age and a capacity percentage, and grades
        /// them. The permanent-failure checks override the grade. It shows the result in
        /// ux_bd_txt_battery_status, writes one log file per call and leaves the grade in
        /// judgementResult for the judgement timer. It runs on the UI thread from the constructor,
        /// the power handler and the refresh finish step.
        /// </summary>
        private string DetectBatteryHealthByRuleAndLog()
        {
            DateTime currentTime = DateTime.Now;
            // A fixed en-US culture keeps the digits and calendar of the timestamp independent of
            // the user's regional settings; the same holds for the other date strings below.
            string currentTimeString = currentTime.ToString("yyyy.MM.dd HH:mm:ss", new System.Globalization.CultureInfo("en-US"));
            int GammingDesignVoltage = m_MemIO_t.RunSMBusCommandAndGetDate("1b");
            // Convert.ToString(value, 2) gives binary digits with the most significant first and
            // no leading zeros. After PadLeft(16, '0') and Array.Reverse, index i holds bit i; for
            // example, 20687 (0x50CF) ends with SMBValueArrayAll[0] = 1.
            string valueHEX = Convert.ToString(GammingDesignVoltage, 2);
            int[] SMBValueArrayAll = valueHEX.PadLeft(16, '0').Select(c => int.Parse(c.ToString())).ToArray();
            Array.Reverse(SMBValueArrayAll);
            int[] SMBValueArry = new int[5];//(0-4)
            int[] SMBValueArry2 = new int[4];//(5-8)
            int[] SMBValueArry3 = new int[7];//(9-15)

            string SMBValue = "";
            string SMBValue2 = "";
            string SMBValue3 = "";

            // Each group string is built least significant bit first, so it is reversed below
            // before Convert.ToUInt32(..., 2), which expects the most significant digit first.
            for (int i = 0; i <= 4; i++)
            {
                SMBValueArry[i] = SMBValueArrayAll[i];
                SMBValue += SMBValueArry[i];
            }
            for (int i = 0; i <= 3; i++)
            {
                SMBValueArry2[i] = SMBValueArrayAll[i + 5];
                SMBValue2 += SMBValueArry2[i];
            }
            for (int i = 0; i <= 6; i++)
            {
                SMBValueArry3[i] = SMBValueArrayAll[i + 9];
                SMBValue3 += SMBValueArry3[i];
            }

            char[] charArray = SMBValue.ToCharArray();
            Array.Reverse(charArray);
            char[] charArray2 = SMBValue2.ToCharArray();
            Array.Reverse(charArray2);
            char[] charArray3 = SMBValue3.ToCharArray();
            Array.Reverse(charArray3);

            // to Date
            uint date0_4 = Convert.ToUInt32(new string(charArray), 2);
            // Worked example: the raw value 20687 splits into bits 0–4 = 15, bits 5–8 = 6 and bits
            // 9–15 = 40, which the code reads as day 15, month 6 and year 40 + 1980.
            uint date5_8 = Convert.ToUInt32(new string(charArray2), 2);
            uint date9_15 = Convert.ToUInt32(new string(charArray3), 2);
            // Reassembles the three fields with their weights, 1, 32 and 512, so it equals the raw
            // 16-bit value; 15 + 6 × 32 + 40 × 512 = 20687. It is written to the log as that
            // number.
            uint manu_Date = date0_4 + date5_8 * 32 + date9_15 * 512;

            // The matrix treats a -1 from any of these reads, or from the derived percentage, as
            // unreadable. battery_status_int enters the grade only through that -1 check and is
            // otherwise just logged.
            int CycleCount = m_MemIO_t.RunSMBusCommandAndGetDate("17");
            int LiveCapacity = m_MemIO_t.RunSMBusCommandAndGetDate("10");
            int DesignCapacity = m_MemIO_t.RunSMBusCommandAndGetDate("18");
            int battery_status_int = m_MemIO_t.RunSMBusCommandAndGetDate("16");
            string battery_status_str = string.Format("0x" + battery_status_int.ToString("X2"));

            // Both arrays are indexed 0 to 3 below and in the log. pf_status is checked for
            // length, but operation_status is not.
            int[] pf_status = m_MemIO_t.RunSMBusCommandAndGetPFAndOPerationStatus("53");
            int[] operation_status = m_MemIO_t.RunSMBusCommandAndGetPFAndOPerationStatus("54");

            
            string MANUFACTURE_YEAR = "";
            uint useYears = 0;
            string judgeDate = ""; 
            double judge_year = 0;

            try
            {
                MANUFACTURE_YEAR = DateTime.Now.ToString("yyyy", new System.Globalization.CultureInfo("en-US"));
                useYears = Convert.ToUInt32(MANUFACTURE_YEAR) - (date9_15 + 1980);
                judgeDate = DateTime.Now.ToString("yyyyMMdd", new System.Globalization.CultureInfo("en-US"));
                DateTime dateTime = DateTime.ParseExact(judgeDate, "yyyyMMdd", new System.Globalization.CultureInfo("en-US"));
                // Age in years is the days from the field date to today divided by 365.2425, the
                // mean Gregorian year; a pack made 2557 days ago gives about 7.0. If the fields do
                // not form a real date (month 0 or above 12, day 0 or too large), DateTime throws,
                // and the catch sets judge_year to 0, so age adds no penalty.
                judge_year = (dateTime - new DateTime((int)date9_15 + 1980, (int)date5_8, (int)date0_4)).TotalDays / 365.2425;
            }
            catch (Exception exception)
            {
                LogToFile.WriteLine(exception.Message);
                judge_year = 0;
            }

            // Cleared on every call so a flag from an earlier detection does not carry over; it is
            // set again only by what this call reads.
            bPFOccurs = false;
            int RA0_Cap = 0;
            try
            {
                // Bit 4 (0x10) of the first operation-status byte. It is read before the pf_status
                // test, so if operation_status is too short, the exception skips both checks and
                // bPFOccurs stays false.
                RA0_Cap = operation_status[0] & 0x10;
                if (pf_status.Length >= 4)
                {
                    //Have ever been out of serve: 1
                    if ((pf_status[1] != 0) || (pf_status[0] != 0) || (pf_status[3] != 0) || (pf_status[2] != 0))
                    {
                        // The trailing space in "使用不可 " is part of the value. It makes the string
                        // match none of the judgement timer's cases, so that timer shows the
                        // cannot-run view.
                        judgementResult = "使用不可 ";
                        bPFOccurs = true;
                    }

                }

                if (RA0_Cap != 0)
                {
                    judgementResult = "使用不可 ";
                    bPFOccurs = true;
                }


            }
            catch (Exception exception)
            {
                LogToFile.WriteLine(exception.Message);
            }
            double bJ_FC = 100;
            try
            {
                // The percentage keeps its fraction, e.g. 4230 × 100 / 5000 = 84.6. A failed
                // capacity read (-1) or a design capacity of 0 gives -1, which the matrix grades
                // as an unreadable battery.
                bJ_FC = (LiveCapacity == -1 || DesignCapacity <= 0) ? -1 : (LiveCapacity * 100.0) / DesignCapacity;
                // BJ_CapacityAndCycleCount is a field. If this block throws, it keeps the grade
                // from the previous detection, which the mapping below then uses.
                BJ_CapacityAndCycleCount = CheckBatteryThresholdMatrix(CycleCount, bJ_FC, battery_status_int, judge_year);
            }
            catch (Exception exception)
            {
                LogToFile.WriteLine(exception.Message);
            }

            // When bPFOccurs is set, here or inside the matrix fallback, judgementResult already
            // holds "使用不可 " and the grade mapping and the bErrors update are skipped.
            if (bPFOccurs == false)
            {

                // The matrix returns "OK", "Yellow", "Red", "Error", or the fallback "使用不可 "; any
                // string other than the three grades maps to "Error" here.
                if (BJ_CapacityAndCycleCount == "OK" )
                {
                    judgementResult = "良好";
                }
                else if (BJ_CapacityAndCycleCount == "Yellow")
                {
                    judgementResult = "劣化がはじまっています";
                }
                else if (BJ_CapacityAndCycleCount == "Red")
                {
                    judgementResult = "交換時期です";
                }
                else
                {
                    judgementResult = "Error";
                }
                if (judgementResult == "Error")
                {
                    bErrors = true;

                }
                else
                {
                    bErrors = false;
                }
            }

                // The status text is written directly. The judgement timer then decides which
                // image or cannot-run view goes with it.
                ux_bd_txt_battery_status.Text = judgementResult;
            //Write log 
            string b_path = AppDomain.CurrentDomain.BaseDirectory;
            // Logs go to a Log folder under the application base directory. If creating it throws,
            // b_path stays the base directory, so the log file is written there instead.
            string file_path = b_path + @"Log\";
            try
            {
                if (Directory.Exists(file_path))
                {}    
                else
                { /*Create directory when it does not exist */
                    Directory.CreateDirectory(file_path); /*Create a new directory */
                }
                b_path = file_path;
            }
            catch (Exception ex)
            {
                LogToFile.WriteLine(ex.Message);
            }

            // Only the file names are kept. Any .log file whose name contains today's yyyyMMdd
            // counts below, whatever its prefix.
            String[] logFile = Directory.GetFiles(b_path, "*.log").Select(System.IO.Path.GetFileName).ToArray();
            string currentDate = "";
            string fileName = "";

            currentDate = DateTime.Now.ToString("yyyyMMdd", new System.Globalization.CultureInfo("en-US"));
            int dateCount = 0;
            foreach (string i in logFile)
            {
                if (i.Contains(currentDate))
                {
                    dateCount++;
                }
            }

            // The two-digit suffix is today's file count, so every call gets a new name: with no
            // file yet it is "00", and with three existing files it is "03".
            if (dateCount == 0)
            {
                fileName = "Log" + currentDate + "00" + ".log";
            }
            else
            {
                fileName = "Log" + currentDate + dateCount.ToString("00") + ".log";
                // Once 99 files exist for today, the saved OverWriteBatteryLogNum picks which file
                // to reuse, cycling through 0 to 98. For example, 98 gives suffix "98" and saves
                // 99, and the next call resets it to 0 and uses "00".
                if (dateCount >= 99)
                {
                    if(ZenraTix.Properties.Settings.Default.OverWriteBatteryLogNum >= 99)
                    {
                        ZenraTix.Properties.Settings.Default.OverWriteBatteryLogNum = 0;
                        ZenraTix.Properties.Settings.Default.Save();
                    }
                    fileName = "Log" + currentDate + ZenraTix.Properties.Settings.Default.OverWriteBatteryLogNum.ToString("00") + ".log";
                    ZenraTix.Properties.Settings.Default.OverWriteBatteryLogNum = ZenraTix.Properties.Settings.Default.OverWriteBatteryLogNum + 1;
                    ZenraTix.Properties.Settings.Default.Save();

                }
            }

            //Write a new file if it does not exist
            logfile_path = b_path + fileName;
            try
            {
                // OpenOrCreate ensures the file exists. The StreamWriter with append false then
                // truncates it, so a reused name holds only this call's entry.
                FileStream file = new FileStream(logfile_path, FileMode.OpenOrCreate);
                file.Close();

                StreamWriter writer = new StreamWriter(logfile_path, false);
                DateTime _Tab_BD_Last_Refresh_Date = ZenraTix.Properties.Settings.Default.Tab_BD_Last_Refresh_Date;
                int _Tab_CS_MC_StopLevel = ZenraTix.Properties.Settings.Default.Tab_CS_MC_StopLevel;

                refreshStatus = ZenraTix.Properties.Settings.Default.Tab_BD_Last_Refresh_Status;

                writer.WriteLine($"{currentTimeString}");
                writer.WriteLine($"    Refresh Status = " + refreshStatus);
                // The saved marker date means no refresh has been recorded, so the date field is
                // left blank.
                if(_Tab_BD_Last_Refresh_Date.ToString("yyyyMMdd", new System.Globalization.CultureInfo("en-US")) == "19771212")
                {
                    writer.WriteLine($"    Last Refresh date = ");
                }
                else
                {
                    writer.WriteLine($"    Last Refresh date = " + _Tab_BD_Last_Refresh_Date.ToString("yyyyMMdd", new System.Globalization.CultureInfo("en-US")));
                }
                writer.WriteLine($"    Manufacturer Date = " + manu_Date.ToString());
                writer.WriteLine($"    Cycle Count = " + CycleCount.ToString());
                writer.WriteLine($"    Full Charge Capacity = " + LiveCapacity.ToString());
                writer.WriteLine($"    Battery Status = " + battery_status_int.ToString());
                // If pf_status or operation_status has fewer than four entries, the exception
                // jumps to the catch below and the remaining lines are not written.
                writer.WriteLine($"    PF Status (A+B MSB)= " + pf_status[0].ToString());
                writer.WriteLine($"    PF Status (A+B LSB)= " + pf_status[1].ToString());
                writer.WriteLine($"    PF Status (C+D MSB)= " + pf_status[2].ToString());
                writer.WriteLine($"    PF Status (C+D LSB)= " + pf_status[3].ToString());
                writer.WriteLine($"    Operation Status (A MSB)= " + operation_status[0].ToString());
                writer.WriteLine($"    Operation Status (A LSB)= " + operation_status[1].ToString());
                writer.WriteLine($"    Operation Status (B MSB)= " + operation_status[2].ToString());
                writer.WriteLine($"    Operation Status (B LSB)= " + operation_status[3].ToString());
                writer.WriteLine($"    Stop Charging Threshold = " + _Tab_CS_MC_StopLevel.ToString());
                writer.WriteLine($"    Judgement Result = " + judgementResult);
                writer.Close();
            }
            catch(Exception ex)
            {
                LogToFile.WriteLine(ex.Message);
            }
            
            // The shown callers ignore the return value; they read judgementResult and bPFOccurs
            // instead.
            string ret = judgementResult;
            return ret;
        }


        /// <summary>
        /// Grades a pack from its cycle count and capacity percentage (cycleCount_int) and from its
        /// age (bat_year_int), each as 0, 1 or 2, and combines the two into "OK", "Yellow" or
        /// "Red". A -1 input skips the grading and takes the fallback, which may set bPFOccurs and
        /// judgementResult itself.
        /// </summary>
        private string CheckBatteryThresholdMatrix(int cycleCount, double bJ_FC, int batteryStatus_int, double judge_year)
        {
            string ret = "";
            int cycleCount_int = 0;
            int bat_year_int = 0;

            #region 電池使用状態判定
            // A -1 in any of these three (a failed SMBus read, or a capacity percentage that could
            // not be worked out) bypasses the grading entirely and goes to the fallback below.
            if (cycleCount != -1 && bJ_FC != -1 && batteryStatus_int != -1)
            {
                #region 状態检测
                // 700 cycles or more grades 2, whatever the capacity.
                if (cycleCount >= 700)
                {
                    cycleCount_int = 2;
                }
                else if (cycleCount >= 600)
                {
                    // From 600 to 699 cycles, capacity up to 70% grades 2 and anything higher
                    // grades 1; for example, 72.5% gives 1.
                    if (bJ_FC <= 65)
                    {
                        cycleCount_int = 2;
                    }
                    else if (bJ_FC <= 70)
                    {
                        cycleCount_int = 2;
                    }
                    else if (bJ_FC <= 80)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC <= 85)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC > 85)
                    {
                        cycleCount_int = 1;
                    }
                }
                else if (cycleCount >= 560)
                {
                    // From 560 to 599 cycles, capacity up to 65% grades 2 and anything higher
                    // grades 1.
                    if (bJ_FC <= 65)
                    {
                        cycleCount_int = 2;
                    }
                    else if (bJ_FC <= 70)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC <= 80)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC <= 85)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC > 85)
                    {
                        cycleCount_int = 1;
                    }
                }
                else if (cycleCount >= 500)
                {
                    // From 500 to 559 cycles, capacity up to 65% grades 2, above 65% up to 85%
                    // grades 1, and above 85% grades 0; for example, 520 cycles at 84.6% gives 1.
                    if (bJ_FC <= 65)
                    {
                        cycleCount_int = 2;
                    }
                    else if (bJ_FC <= 70)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC <= 80)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC <= 85)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC > 85)
                    {
                        cycleCount_int = 0;
                    }
                }
                else if (cycleCount < 500)
                {
                    // Below 500 cycles, capacity up to 65% grades 2, above 65% up to 80% grades 1,
                    // and above 80% grades 0; for example, 450 cycles at 84.6% gives 0.
                    if (bJ_FC <= 65)
                    {
                        cycleCount_int = 2;
                    }
                    else if (bJ_FC <= 70)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC <= 80)
                    {
                        cycleCount_int = 1;
                    }
                    else if (bJ_FC <= 85)
                    {
                        cycleCount_int = 0;
                    }
                    else if (bJ_FC > 85)
                    {
                        cycleCount_int = 0;
                    }
                }

                // An age of 7 years or more grades 2, 6 up to 7 grades 1, and under 6 grades 0. A
                // failed date parse leaves judge_year at 0, which grades 0.
                if (judge_year >= 7)
                {
                    bat_year_int = 2;
                }
                else if (judge_year >= 6)
                {
                    bat_year_int = 1;
                }
                else if (judge_year < 6)
                {
                    bat_year_int = 0;
                }
                #endregion

                //ok
                int judgeRet_int = cycleCount_int | bat_year_int;
                // The two grades are combined with bitwise OR: 0|0 = 0 gives OK, 1|0 or 1|1 = 1
                // gives Yellow, and any 2 gives 2 or 3 (1|2 = 3), which is Red. For example, 520
                // cycles at 84.6% (1) with an age of 6.3 years (1) gives Yellow.
                if (judgeRet_int == 0)
                {
                    ret = "OK";
                }
                //警告
                else if (judgeRet_int == 1)
                {
                    ret = "Yellow";
                }
                //异常
                else if (judgeRet_int >= 2)
                {
                    ret = "Red";
                }
                return ret;
            }
            else
            {
                // With a battery reported present, an unreadable value is treated like a permanent
                // failure: bPFOccurs is set, so the caller skips its grade mapping. Otherwise the
                // caller maps "Error".
                if (b_Battery_exit == true)
                {
                    bPFOccurs = true;
                    judgementResult = "使用不可 ";
                    return judgementResult;
                }
                else
                {
                    return "Error";
                }

            }
            #endregion
        }
        /// <summary>
        /// Only opens the confirmation dialog; the refresh goes on until
        /// ux_bd_btn_stop_refresh_Click confirms.
        /// </summary>
        private void ux_bd_refresh_btn_stop_Click(object sender, RoutedEventArgs e)
        {
            ux_bd_stop_refresh_warning.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A refresh is refused while the last detection found a permanent-failure flag or an error
        /// grade; both flags come from DetectBatteryHealthByRuleAndLog.
        /// </summary>
        private void ux_bd_btn_start_refresh_Click(object sender, RoutedEventArgs e)
        {
            if(bPFOccurs || bErrors)
            {
                MessageBox.Show("使用不可");
                LogToFile.WriteLine($"bPFOccurs == true || bErrors == true, 使用不可");
                return;
            }
            // Cleared so that any stop other than a battery removal ends on the ready view; the
            // power handler sets it to 1 just before its own stop.
            iStatus = 0;
            ux_bd_txt_simple_diagnostic.Visibility = Visibility.Hidden;
            ux_bd_txt_battery_status.Visibility = Visibility.Hidden;
            ux_bd_image_battery_green.Visibility = Visibility.Visible;
            ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;
            ux_bd_image_battery_red.Visibility = Visibility.Hidden;
            ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
            ux_bd_btn_close_utility.Visibility = Visibility.Hidden;
            ux_bd_btn_start_refresh.Visibility = Visibility.Hidden;
            ux_bd_txt_battery_percentage.Visibility = Visibility.Visible;
            ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Visible;
            ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Hidden;
            // This visibility is what the power-event handler checks to decide whether a removal
            // must stop a running refresh.
            ux_bd_battery_refresh.Visibility= Visibility.Visible;
           
            StartBatteryRefreshProcess();

        }

        /// <summary>
        /// Switches to the MIVOLIX_UTILITY scheme after saving the current one, then starts the 1 s
        /// refresh tick, creating the timer on the first call and re-arming it later. All step
        /// logic runs in the tick; the steps hand off through iBatteryRefresh and startAnimation.
        /// </summary>
        public void StartBatteryRefreshProcess()
        {
            try
            {
                // The saved scheme is what the finish step and StopBatteryRefreshProcess restore.
                // If it already is MIVOLIX_UTILITY, those paths restore BALANCED.
                m_currentPowerSceme = CECO.GetDefaultPowerScheme();

                if (m_currentPowerSceme != (int)ECOModes.MIVOLIX_UTILITY)
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.MIVOLIX_UTILITY);
            }
            catch (Exception ex)
            {
                LogToFile.WriteLine(ex.Message);
            }

            // These locals are captured by the timer lambda. Because the timer is created only
            // once, their values carry over between ticks and into later refresh runs.
            int tmpint = 0;
            string tmpString = string.Empty;
            byte[] tmpByte = new byte[1];
            
            refreshStatus = "実施中";
            ux_bd_txt_show_battery_refresh_status.Text = refreshStatus;

            
            // Only the first call builds the timer; later calls take the else branch, which also
            // resets the elapsed clock.
            if (WorkTimer_Battery_Refresh == null)
            {
                WorkTimer_Battery_Refresh = new System.Threading.Timer(state =>
                {
                    // Every tick runs on the UI thread through Dispatcher.Invoke, so the
                    // Thread.Sleep calls inside the steps briefly block the UI.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            // sec is incremented at the end of each tick and rolled over at the
                            // start of the next one; after 60 ticks the display reads "00: 01:
                            // 00".
                            if (sec == 60)
                            {
                                sec = 0;
                                min++;
                            }
                            if (min == 60)
                            {                                
                                min = 0;
                                hour++;
                            }
                            passtime = hour.ToString("00") + ": " + min.ToString("00") + ": " + sec.ToString("00");
                            ux_bd_refresh_txt_passing_time.Text = "経過時間: " + passtime;
                            RSOC = m_MemIO_t.RunSMBusCommandAndGetDate("0d");
                            // The green bar is scaled with integer arithmetic; for example, RSOC
                            // 47 gives 131 × 47 / 100 = 6157 / 100 = 61.
                            ux_bd_image_battery_green.Width = (131 * RSOC / 100);
                            
                            System.Windows.Forms.PowerStatus powerStatus = System.Windows.Forms.SystemInformation.PowerStatus;
                            // The percentage text comes from Windows' BatteryLifePercent, a
                            // fraction scaled by 100, and not from RSOC, so the text and the bar
                            // come from separate sources.
                            float bat_live_percent = powerStatus.BatteryLifePercent * 100;
                            ux_bd_txt_battery_percentage.Text = bat_live_percent.ToString() + "%";

                            switch (iBatteryRefresh)
                            {
                                // Step 1 begins by setting bit 1 of controller byte F9 and writing
                                // F0, F1 and FC, then discharges until RSOC is 5 or below.
                                case 1:
                                    if (startAnimation == false)
                                    {
                                        if (bSupportWMI20)
                                        {
                                            try
                                            {
                                                // The WMI read is turned into a hex string so that
                                                // both paths feed the same Byte.Parse below. A
                                                // failed read leaves tmpString as it was from an
                                                // earlier tick or run.
                                                byte x2f = 0xF9;
                                                byte[] input = new byte[1];
                                                try
                                                {
                                                    for (int i = 1; i < 10; i++)
                                                    {
                                                        byte[] output;
                                                        if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, x2f, input, out output))
                                                        {
                                                            int tmpGetData = Convert.ToInt32(output[1]);
                                                            tmpString = tmpGetData.ToString("X");
                                                            break;
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    LogToFile.WriteLine(ex.Message);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                                tmpString = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            tmpString = m_MemIO_t.Read("F9");
                                        }

                                        //checked 0 and empty
                                        if (!(string.IsNullOrEmpty(tmpString) && string.IsNullOrEmpty(tmpString)))
                                        {
                                            // The string is parsed as hex; for example, "3" gives
                                            // 3 and "A3" gives 163. Without a value, tmpint keeps
                                            // whatever it last held.
                                            tmpByte[0] = Byte.Parse(tmpString, System.Globalization.NumberStyles.HexNumber);
                                            tmpint = tmpByte[0];
                                        }

                                        // The memory path writes hex text, 99 as "63" and 100 as
                                        // "64", while the WMI path writes the same numbers as raw
                                        // bytes, so both paths set equal values.
                                        var setlimithex_charge = 99.ToString("X");
                                        var setlimithex_discharge = 100.ToString("X");
                                        // Only bit 1 is set; the other bits keep the values just
                                        // read. For example, 0x01 becomes 0x03.
                                        tmpint |= 0x02;//Battery Refresh process
                                        if (bSupportWMI20)
                                        {
                                            // Both paths write in the same order, F9, then F0 =
                                            // 99, F1 = 100 and FC = 4, with pauses of about 50 ms
                                            // between the writes.
                                            Thread.Sleep(50);

                                            byte x2e = 0xF9;
                                            byte[] input = new byte[1];
                                            input[0] = Convert.ToByte(tmpint);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2e, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(50);

                                            x2e = 0xF0;
                                            input = new byte[1];
                                            input[0] = Convert.ToByte(99);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2e, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(50);

                                            x2e = 0xF1;
                                            input = new byte[1];
                                            input[0] = Convert.ToByte(100);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2e, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(50);

                                            x2e = 0xFC;
                                            input = new byte[1];
                                            input[0] = Convert.ToByte(0x04);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2e, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(51);
                                        }
                                        else
                                        {
                                            Thread.Sleep(50);

                                            // tmpint.ToString("X") writes hex without padding; for
                                            // example, 3 is written as "3" and 0xA3 as "A3".
                                            m_MemIO_t.Write("F9", tmpint.ToString("X"));

                                            Thread.Sleep(50);

                                            m_MemIO_t.Write("F0", setlimithex_charge);

                                            Thread.Sleep(50);
                                            m_MemIO_t.Write("F1", setlimithex_discharge);

                                            Thread.Sleep(50);

                                            m_MemIO_t.Write("FC", 4.ToString("X"));

                                            Thread.Sleep(51);
                                        }

                                        // Entry work for step 1: show its image and the discharge
                                        // indicator, start its blinking animation, and set the
                                        // discharge bits.
                                        ux_bd_refresh_image_discharge_step1.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Hidden;
                                        RunAnimation(1, true);
                                        startAnimation = true;
                                        DischargeBattery(true);
                                    }
                                    // While the AC line is online, the discharge bits are set
                                    // again on every tick.
                                    if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online)
                                    {
                                        DischargeBattery(true);
                                        Thread.Sleep(100);
                                    }

                                    // RSOC at 5 or below ends step 1; for example, a reading of 5
                                    // stops the animation, clears the discharge bits, and the next
                                    // tick begins step 2.
                                    if (RSOC <= 5)
                                    {
                                        startAnimation = false;
                                        RunAnimation(1, false);
                                        DischargeBattery(false);
                                        ux_bd_refresh_line1.Visibility = Visibility.Visible;
                                        iBatteryRefresh = 2;

                                        // The AC watcher first checks 10 s later and then every
                                        // 6.5 s until step 2 reaches 100; it only acts on the WMI
                                        // path.
                                        WorkTimer_CheckConditions.Change(TimeSpan.FromMilliseconds(10000), TimeSpan.FromMilliseconds(6500));
                                    }
                                    else
                                    {

                                    }
                                    break;
                                case 2:
                                    // Step 2 charges: its entry shows the charge image and clears
                                    // the discharge bits.
                                    if (startAnimation == false)
                                    {
                                        ux_bd_refresh_image_charge_step2.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Hidden;
                                        ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Visible;
                                        RunAnimation(2, true);
                                        startAnimation = true;
                                        DischargeBattery(false);
                                    }
                                    // While the AC line is offline, the discharge bits are cleared
                                    // again on every tick.
                                    if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Offline)
                                    {
                                        DischargeBattery(false);
                                        Thread.Sleep(100);
                                    }

                                    // Step 2 ends only at exactly 100; a reading of 99 keeps the
                                    // step running.
                                    if (RSOC == 100)
                                    {
                                        // The AC watcher is stopped, and the discharge bits are
                                        // set now so that step 3 starts discharging right away.
                                        WorkTimer_CheckConditions.Change(-1, -1);
                                        startAnimation = false;
                                        RunAnimation(2, false);
                                        ux_bd_refresh_line2.Visibility = Visibility.Visible;
                                        DischargeBattery(true);
                                        iBatteryRefresh = 3;
                                    }
                                    else
                                    {

                                    }
                                    break;
                                case 3:
                                    // Step 3 repeats step 1's discharge to 5 or below, without
                                    // repeating the F9, F0, F1 and FC writes.
                                    if (startAnimation == false)
                                    {
                                       ux_bd_refresh_image_discharge_step3.Visibility = Visibility.Visible;
                                       ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Visible;
                                       ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Hidden;
                                       RunAnimation(3, true);
                                       startAnimation = true;
                                       DischargeBattery(true);
                                        Thread.Sleep(50);
                                    }
                                    if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online)
                                    {
                                        DischargeBattery(true);
                                        Thread.Sleep(100);
                                    }

                                    if (RSOC <= 5)
                                    {
                                        startAnimation = false;
                                        RunAnimation(3, false);
                                        DischargeBattery(false);
                                        ux_bd_refresh_line3.Visibility = Visibility.Visible;
                                        iBatteryRefresh = 4;

                                        // As after step 1, the AC watcher runs during the charge
                                        // step that follows.
                                        WorkTimer_CheckConditions.Change(TimeSpan.FromMilliseconds(10000), TimeSpan.FromMilliseconds(6500));
                                    }
                                    else
                                    {

                                    }
                                    break;
                                case 4:
                                    // Step 4 repeats step 2's charge to exactly 100.
                                    if (startAnimation == false)
                                    {
                                        ux_bd_refresh_image_charge_step4.Visibility = Visibility.Visible;
                                        ux_bd_image_showChargingStatus_discharge.Visibility = Visibility.Hidden;
                                        ux_bd_image_showChargingStatus_charge.Visibility = Visibility.Visible;
                                        RunAnimation(4, true);
                                        startAnimation = true;
                                        DischargeBattery(false);
                                        Thread.Sleep(100);
                                    }
                                    if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Offline)
                                    {
                                        DischargeBattery(false);
                                        Thread.Sleep(100);
                                    }

                                    // Reaching 100 moves on to step 5; unlike the end of step 2,
                                    // the discharge bits are not set here.
                                    if (RSOC == 100)
                                    {
                                        WorkTimer_CheckConditions.Change(-1, -1);
                                        startAnimation = false;
                                        RunAnimation(4, false);
                                        ux_bd_refresh_line4.Visibility = Visibility.Visible;
                                        iBatteryRefresh = 5;
                                    }
                                    else
                                    {

                                    }
                                    break;
                                case 5:
                                    // Step 5 either finishes at once or first discharges to 80,
                                    // depending on the stop point read in the constructor, then
                                    // runs the finish sequence.
                                    if (startAnimation == false)
                                    {
                                        startAnimation = true;
                                        ux_bd_refresh_image_complete_step5.Visibility = Visibility.Visible;
                                        RunAnimation(5, true);

                                        // Trace: with stop point 1, the flag is set and cleared
                                        // again, so this same tick goes on to finish. With stop
                                        // point 0, the flag stays true, discharging starts, and
                                        // the finish waits.
                                        if (bMeetOneHundred == false)
                                        {
                                            bMeetOneHundred = true;
                                            LogToFile.WriteLine($"bMeetOneHundred: {bMeetOneHundred}, RSOC = 100.");
                                            if (iCurrentECStopChargingPoint == 1)
                                            {
                                                LogToFile.WriteLine(string.Format("RSOC = 100 and ECStopChargingPoint 100%, end the calibration of battery."));
                                                bMeetOneHundred = false;
                                            }
                                            else if (iCurrentECStopChargingPoint == 0)
                                            {
                                                LogToFile.WriteLine(string.Format("RSOC = 100, ECStopChargingPoint 80%, discharging battery to 80%."));
                                                DischargeBattery(true);
                                            }
                                        }
                                      
                                    }

                                    // Each tick while the flag is true only checks for RSOC at 80
                                    // or below; when it gets there, the flag is cleared and the
                                    // finish sequence runs on the next tick.
                                    if(bMeetOneHundred == true)
                                    {
                                        if (RSOC <= 80)
                                        {
                                            LogToFile.WriteLine(string.Format("RSOC<= 80%, end the calibration of battery."));
                                            bMeetOneHundred = false;
                                        }
                                        break;
                                    }

                                    // Finish sequence: clear the discharge bits, stop the tick,
                                    // and record "完了" with the current date in the saved settings.
                                    DischargeBattery(false);
                                    WorkTimer_Battery_Refresh.Change(-1, -1);
                                    refreshStatus = "完了";
                                    ux_bd_txt_show_battery_refresh_status.Text = refreshStatus;
                                    DateTime currentTime = DateTime.Now;
                                    // The saved status and date are what CheckBatteryStatus shows
                                    // on the next load and what StopBatteryRefreshProcess shows
                                    // after a later stop.
                                    ZenraTix.Properties.Settings.Default.Tab_BD_Last_Refresh_Status = refreshStatus;
                                    ZenraTix.Properties.Settings.Default.Tab_BD_Last_Refresh_Date = currentTime;
                                    ZenraTix.Properties.Settings.Default.Save();
                                    // Regrades the pack after the refresh and writes another log
                                    // file. The grade is drawn by the judgement timer armed below.
                                    DetectBatteryHealthByRuleAndLog();
                                    ux_bd_refresh_btn_stop.Visibility = Visibility.Hidden;
                                    ux_bd_refresh_btn_finish.Visibility = Visibility.Visible;
                                    ux_bd_txt_simple_dignostic_headline.Text = "バッテリーリフレッシュ";
                                    ux_bd_txt_simple_dignostic_result.Text = "判定結果";
                                    RunAnimation(5, false);
                                    // Resetting to step 1 with startAnimation false lets a later
                                    // start run the full sequence again on the same timer.
                                    iBatteryRefresh = 1;
                                    startAnimation = false;

                                    WorkTimer_Battery_Judgement.Change(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(10000));

                                    // These saved levels are written to F0 and F1 by the
                                    // ManualCharge branch below.
                                    int start_level = ZenraTix.Properties.Settings.Default.Tab_CS_MC_StartLevel;
                                    int stop_level = ZenraTix.Properties.Settings.Default.Tab_CS_MC_StopLevel;

                                    string Query_tmpString = null;
                                    int Query_tmpint = 0;
                                    byte[] Query_tmpByte = new byte[1];
                                    // This loop always exits on its first pass, since both paths
                                    // break. It acts as a single read of the F9 byte; a failed
                                    // read leaves 0, as on stop, and the restore below still runs.
                                    while (true)
                                    {
                                        if (bSupportWMI20)
                                        {
                                            try
                                            {
                                                byte command = 0xF9;
                                                byte[] input = new byte[1];
                                                try
                                                {
                                                    for (int i = 1; i < 10; i++)
                                                    {
                                                        byte[] output;
                                                        if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, command, input, out output))
                                                        {
                                                            int tmpGetData = Convert.ToInt32(output[1]);
                                                            Query_tmpString = tmpGetData.ToString("X");

                                                            break;
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    LogToFile.WriteLine(ex.Message);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                                Query_tmpString = string.Empty;
                                            }
                                        }
                                        else
                                        {
                                            Query_tmpString = m_MemIO_t.Read("F9");
                                        }

                                        //checked 0 and empty
                                        if (!string.IsNullOrWhiteSpace(Query_tmpString))
                                        {
                                            Query_tmpByte[0] = Byte.Parse(Query_tmpString, System.Globalization.NumberStyles.HexNumber);
                                            Query_tmpint = Query_tmpByte[0];

                                            break;
                                        }
                                        break;
                                    }


                                    //clear battery refresh
                                    if (ZenraTix.Properties.Settings.Default.Tab_CS_AutoCharge)
                                    {
                                        // AutoCharge leaves the refresh bit clear and zeros F0 and
                                        // F1. For example, 0x03 & 0xFD gives 0x01; a failed F9
                                        // read leaves 0, so 0 is written.
                                        Query_tmpint &= 0xFD;//Exit Battery refresh

                                       
                                        start_level = 0;//set start level = 0
                                        stop_level = 0;//set stop level = 0
                                        var setstarthex = start_level.ToString("X");//0
                                        var setstophex = stop_level.ToString("X");//0

                                        if (bSupportWMI20)
                                        {
                                            Thread.Sleep(50);

                                            byte x2f = 0xF9;
                                            byte[] input = new byte[1];
                                            input[0] = Convert.ToByte(Query_tmpint);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(50);

                                            x2f = 0xF0;
                                            input = new byte[1];
                                            input[0] = Convert.ToByte(start_level);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(50);

                                            x2f = 0xF1;
                                            input = new byte[1];
                                            input[0] = Convert.ToByte(stop_level);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(50);
                                        }
                                        else
                                        {
                                            Thread.Sleep(50);

                                            m_MemIO_t.Write("F9", Query_tmpint.ToString("X"));
                                            Thread.Sleep(50);
                                            m_MemIO_t.Write("F0", setstarthex);
                                            Thread.Sleep(50);
                                            m_MemIO_t.Write("F1", setstophex);
                                            Thread.Sleep(50);
                                        }
                                    }


                                    // ManualCharge sets bit 1 of F9 again and writes the saved
                                    // start and stop levels to F0 and F1; on the memory path they
                                    // are written as hex text, so 80 becomes "50".
                                    if (ZenraTix.Properties.Settings.Default.Tab_CS_ManualCharge)
                                    {
                                        var setstarthex = start_level.ToString("X");
                                        var setstophex = stop_level.ToString("X");

                                        Query_tmpint |= 0x02;//Battery Refresh process

                                        if (bSupportWMI20)
                                        {
                                            Thread.Sleep(50);

                                            byte x2f = 0xF9;
                                            byte[] input = new byte[1];
                                            input[0] = Convert.ToByte(Query_tmpint);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(50);

                                            x2f = 0xF0;
                                            input = new byte[1];
                                            input[0] = Convert.ToByte(start_level);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(50);

                                            x2f = 0xF1;
                                            input = new byte[1];
                                            input[0] = Convert.ToByte(stop_level);
                                            try
                                            {
                                                for (int i = 1; i < 10; i++)
                                                {
                                                    byte[] output;
                                                    if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                LogToFile.WriteLine(ex.Message);
                                            }

                                            Thread.Sleep(50);
                                        }
                                        else
                                        {
                                            Thread.Sleep(50);

                                            m_MemIO_t.Write("F9", Query_tmpint.ToString("X"));
                                            Thread.Sleep(50);
                                            m_MemIO_t.Write("F0", setstarthex);
                                            Thread.Sleep(50);
                                            m_MemIO_t.Write("F1", setstophex);
                                            Thread.Sleep(50);
                                        }

                                    }

                                    //set refresh count
                                    string refreshcounthex = 10.ToString("x");
                                    // FC gets 10 (0x0a, written as "a" on the memory path). For
                                    // comparison, a refresh start writes 4 and a stop writes 0.
                                    if (bSupportWMI20)
                                    {
                                        byte x2e = 0xFC;
                                        byte[] input = new byte[1];
                                        input[0] = Convert.ToByte(0x0a);
                                        try
                                        {
                                            for (int i = 1; i < 10; i++)
                                            {
                                                byte[] output;
                                                if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2e, input, out output))
                                                {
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
                                        m_MemIO_t.Write("FC", refreshcounthex);
                                    }
                                    Thread.Sleep(50);

                                    // Restores the saved scheme. BALANCED and MIVOLIX_UTILITY both
                                    // restore BALANCED, and any value outside the enum also falls
                                    // back to BALANCED.
                                    switch (m_currentPowerSceme)
                                    {                                        
                                        case ((int)ECOModes.ECO_GAMMING):
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_GAMMING);
                                            break;
                                        case ((int)ECOModes.ECO_MOVIE):
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_MOVIE);
                                            break;
                                        case ((int)ECOModes.ECO_PRESENTATION):
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_PRESENTATION);
                                            break;
                                        case ((int)ECOModes.ECO_OFFICE):
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_OFFICE);
                                            break;
                                        case ((int)ECOModes.ECO_TURBOBATTERY):
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_TURBOBATTERY);
                                            break;
                                        case ((int)ECOModes.ECO_DISABLE):
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_DISABLE);
                                            break;
                                        case ((int)ECOModes.BALANCED):
                                        case ((int)ECOModes.MIVOLIX_UTILITY):
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.BALANCED);
                                            break;
                                        case ((int)ECOModes.HIGH_PERFORMANCE):
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.HIGH_PERFORMANCE);
                                            break;
                                        case ((int)ECOModes.SAVING):
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.SAVING);
                                            break;
                                        default:
                                            CECO.SetECOPowerScheme(CECO.EnumECOPS.BALANCED);
                                            break;
                                    }

                                    break;
                            }
                            // Runs after the step logic, so a tick that throws does not advance
                            // the clock.
                            sec++;
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are logged per tick; the timer keeps running and the same
                            // step retries on the next tick.
                            LogToFile.WriteLine(ex.Message);
                        }
                    }));
                }
                , null, TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(1000));
            }
            else
            {
                // A restart reuses the existing timer. The step and animation state were already
                // reset to step 1 by the previous finish or stop, so only the clock and the status
                // need resetting here.
                hour = 0;
                min = 0;
                sec = 0;
                passtime = string.Empty;

                refreshStatus = "実施中";
                ux_bd_txt_show_battery_refresh_status.Text = refreshStatus;
                try
                {
                    m_currentPowerSceme = CECO.GetDefaultPowerScheme();
                    if (m_currentPowerSceme != (int)ECOModes.MIVOLIX_UTILITY)
                        CECO.SetECOPowerScheme(CECO.EnumECOPS.MIVOLIX_UTILITY);
                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine(ex.Message);
                }

                // Re-arming with a 0 ms due time runs the first tick at once; that tick redoes
                // step 1's entry because startAnimation is false.
                WorkTimer_Battery_Refresh.Change(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(1000));
            }
        }  

        /// <summary>
        /// Stops both timers and ends any discharge, then resets the step state and clock and
        /// restores the power scheme and the ready view. It sets the controller bytes as the finish
        /// step does, except that FC is cleared to 0. The battery-removal path sets iStatus to 1
        /// beforehand so the method ends on the no-battery view.
        /// </summary>
        private void StopBatteryRefreshProcess()
        {
            // Both timers are disabled first so no tick can change the step state while it is
            // being reset.
            WorkTimer_Battery_Refresh.Change(-1, -1);
            WorkTimer_CheckConditions.Change(-1, -1);

            DischargeBattery(false);
            // The running step's storyboard is stopped before the step goes back to 1.
            RunAnimation(iBatteryRefresh, false);
            iBatteryRefresh = 1;
            bMeetOneHundred = false;
            hour = 0;
            min = 0;
            sec = 0;
            passtime = string.Empty;
            // With the "never refreshed" marker date, the status shows "未実施". Otherwise it shows
            // the last date, on the 24-hour clock.
            if (ZenraTix.Properties.Settings.Default.Tab_BD_Last_Refresh_Date.ToString("yyyyMMdd", new System.Globalization.CultureInfo("en-US")) == "19771212")
            {
                ux_bd_txt_show_battery_refresh_status.Text = "未実施";
            }
            else
            {
                ux_bd_txt_show_battery_refresh_status.Text = "前回リフレッシュ日: " + ZenraTix.Properties.Settings.Default.Tab_BD_Last_Refresh_Date.ToString("yyyyMMdd HH:mm:ss", new System.Globalization.CultureInfo("en-US"));
            }
            startAnimation = false;


            // Same mapping as in the finish step: BALANCED, MIVOLIX_UTILITY and unknown values all
            // restore BALANCED.
            switch (m_currentPowerSceme)
            {
                case ((int)ECOModes.ECO_GAMMING):
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_GAMMING);
                    break;
                case ((int)ECOModes.ECO_MOVIE):
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_MOVIE);
                    break;
                case ((int)ECOModes.ECO_PRESENTATION):
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_PRESENTATION);
                    break;
                case ((int)ECOModes.ECO_OFFICE):
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_OFFICE);
                    break;
                case ((int)ECOModes.ECO_TURBOBATTERY):
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_TURBOBATTERY);
                    break;
                case ((int)ECOModes.ECO_DISABLE):
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.ECO_DISABLE);
                    break;
                case ((int)ECOModes.BALANCED):
                case ((int)ECOModes.MIVOLIX_UTILITY):
                   CECO.SetECOPowerScheme(CECO.EnumECOPS.BALANCED);
                   break;
                case ((int)ECOModes.HIGH_PERFORMANCE):
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.HIGH_PERFORMANCE);
                    break;
                case ((int)ECOModes.SAVING):
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.SAVING);
                    break;
                default:
                    CECO.SetECOPowerScheme(CECO.EnumECOPS.BALANCED);
                    break;
            }

            ShowReadyToRefreshView();
            // This headline is the plain-diagnosis one; the finish step sets a refresh headline
            // instead.
            ux_bd_txt_simple_dignostic_headline.Text = "バッテリーICによる";
            ux_bd_txt_simple_dignostic_result.Text = "簡易判定結果";

            int start_level = ZenraTix.Properties.Settings.Default.Tab_CS_MC_StartLevel;
            int stop_level = ZenraTix.Properties.Settings.Default.Tab_CS_MC_StopLevel;

            string tmpString = null;
            int tmpint = 0;
            byte[] tmpByte = new byte[1];
            // Runs once, like the matching loop in the finish step, and reads F9 through whichever
            // path bSupportWMI20 selects.
            while (true)
            {
                if (bSupportWMI20)
                {
                    try
                    {
                        byte command = 0xF9;
                        byte[] input = new byte[1];
                        try
                        {
                            for (int i = 1; i < 10; i++)
                            {
                                byte[] output;
                                if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, command, input, out output))
                                {
                                    int tmpGetData = Convert.ToInt32(output[1]);
                                    tmpString = tmpGetData.ToString("X");

                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogToFile.WriteLine(ex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                        tmpString = string.Empty;
                    }
                }
                else
                {
                    tmpString = m_MemIO_t.Read("F9");
                }

                //checked 0 and empty
                if (!(string.IsNullOrEmpty(tmpString) || string.IsNullOrWhiteSpace(tmpString)))
                {
                    tmpByte[0] = Byte.Parse(tmpString, System.Globalization.NumberStyles.HexNumber);
                    tmpint = tmpByte[0];

                    break;
                }
                break;
            }
            //clear battery refresh
            if (ZenraTix.Properties.Settings.Default.Tab_CS_AutoCharge)
            {
                // The same AutoCharge restore as in the finish step: clear bit 1 and write 0 to F0
                // and F1.
                tmpint &= 0xFD;//Exit Battery refresh

                
                start_level = 0;//set start level = 0
                stop_level = 0;//set stop level = 0
                var setstarthex = start_level.ToString("X");//0
                var setstophex = stop_level.ToString("X");//0

                if (bSupportWMI20)
                {
                    Thread.Sleep(50);

                    byte x2f = 0xF9;
                    byte[] input = new byte[1];
                    input[0] = Convert.ToByte(tmpint);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] output;
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }

                    Thread.Sleep(50);

                    x2f = 0xF0;
                    input = new byte[1];
                    input[0] = Convert.ToByte(start_level);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] output;
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }

                    Thread.Sleep(50);

                    x2f = 0xF1;
                    input = new byte[1];
                    input[0] = Convert.ToByte(stop_level);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] output;
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }

                    Thread.Sleep(50);
                }
                else
                {
                    Thread.Sleep(50);

                    m_MemIO_t.Write("F9", tmpint.ToString("X"));
                    Thread.Sleep(50);
                    m_MemIO_t.Write("F0", setstarthex);
                    Thread.Sleep(50);
                    m_MemIO_t.Write("F1", setstophex);
                    Thread.Sleep(50);
                }
            }


            if (ZenraTix.Properties.Settings.Default.Tab_CS_ManualCharge)
            {
                var setstarthex = start_level.ToString("X");
                var setstophex = stop_level.ToString("X");

                // The same ManualCharge restore as in the finish step, using the saved start and
                // stop levels.
                tmpint |= 0x02;//Battery Refresh process

                if (bSupportWMI20)
                {
                    Thread.Sleep(50);

                    byte x2f = 0xF9;
                    byte[] input = new byte[1];
                    input[0] = Convert.ToByte(tmpint);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] output;
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }

                    Thread.Sleep(50);

                    x2f = 0xF0;
                    input = new byte[1];
                    input[0] = Convert.ToByte(start_level);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] output;
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }

                    Thread.Sleep(50);

                    x2f = 0xF1;
                    input = new byte[1];
                    input[0] = Convert.ToByte(stop_level);
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] output;
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2f, input, out output))
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }

                    Thread.Sleep(50);
                }
                else
                {
                    Thread.Sleep(50);
                    m_MemIO_t.Write("F9", tmpint.ToString("X"));
                    Thread.Sleep(50);
                    m_MemIO_t.Write("F0", setstarthex);
                    Thread.Sleep(50);
                    m_MemIO_t.Write("F1", setstophex);
                    Thread.Sleep(50);
                }
            }
            
            string refreshcounthex = 0.ToString("x");
            // A stop writes 0 to FC, where the finish step writes 10.
            if (bSupportWMI20)
            {
                //Clear refresh count command FC
                byte x2e = 0xFC;
                byte[] input = new byte[1];
                input[0] = Convert.ToByte(0x00);
                try
                {
                    for (int i = 1; i < 10; i++)
                    {
                        byte[] output;
                        if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, x2e, input, out output))
                        {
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
                m_MemIO_t.Write("FC", refreshcounthex);
            }
            Thread.Sleep(50);

            // Set by the power handler when the battery vanished during a refresh; the no-battery
            // view replaces the ready view just shown and the start button stays disabled.
            if(iStatus == 1)
            {
                bBatteryRemove = true;
                iStatus = 0;
                ux_bd_txt_show_battery_refresh_status.Text = "実行不可";
                ux_bd_txt_battery_status.Text = "バッテリー無し";
                ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
                ux_bd_cannot_excute.Visibility = Visibility.Visible;
                ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;

                ux_bd_btn_start_refresh.IsEnabled = false;
            }
        }

        /// <summary>
        /// Maps step 1–5 to its storyboard and image; p2 true starts the blinking and false stops
        /// it. Any other step number does nothing.
        /// </summary>
        private void RunAnimation(int p1, bool p2)
        {
            switch (p1)
            {
                case 1:
                    if (p2)
                        RunBatteryRefreshAnimation(storyboard_refresh_image_discharge_step1, ux_bd_refresh_image_discharge_step1, "ux_bd_refresh_image_discharge_step1", true);
                    else
                        RunBatteryRefreshAnimation(storyboard_refresh_image_discharge_step1, ux_bd_refresh_image_discharge_step1, "ux_bd_refresh_image_discharge_step1", false);
                    break;
                case 2:
                    if (p2)
                        RunBatteryRefreshAnimation(storyboard_refresh_image_charge_step2, ux_bd_refresh_image_charge_step2, "ux_bd_refresh_image_charge_step2", true);
                    else
                        RunBatteryRefreshAnimation(storyboard_refresh_image_charge_step2, ux_bd_refresh_image_charge_step2, "ux_bd_refresh_image_charge_step2", false);
                    break;
                case 3:
                    if (p2)
                        RunBatteryRefreshAnimation(storyboard_refresh_image_discharge_step3, ux_bd_refresh_image_discharge_step3, "ux_bd_refresh_image_discharge_step3", true);
                    else
                        RunBatteryRefreshAnimation(storyboard_refresh_image_discharge_step3, ux_bd_refresh_image_discharge_step3, "ux_bd_refresh_image_discharge_step3", false);
                    break;
                case 4:
                    if (p2)
                        RunBatteryRefreshAnimation(storyboard_refresh_image_charge_step4, ux_bd_refresh_image_charge_step4, "ux_bd_refresh_image_charge_step4", true);
                    else
                        RunBatteryRefreshAnimation(storyboard_refresh_image_charge_step4, ux_bd_refresh_image_charge_step4, "ux_bd_refresh_image_charge_step4", false);
                    break;
                case 5:
                    if (p2)
                        RunBatteryRefreshAnimation(storyboard_refresh_image_complete_step5, ux_bd_refresh_image_complete_step5, "ux_bd_refresh_image_complete_step5", true);
                    else
                        RunBatteryRefreshAnimation(storyboard_refresh_image_complete_step5, ux_bd_refresh_image_complete_step5, "ux_bd_refresh_image_complete_step5", false);
                    break;
            }
        }

        //Postive: refresh battery
        //Negative: exit battery refresh, set as Negative after judgement.
        public void DischargeBattery(bool p)
        {
            // Read-modify-write of one controller byte, command 0xBF on the WMI path or offset
            // "CF" on the memory path. True sets bits 0 and 6 and false clears them; every other
            // bit keeps the value just read.
            string tmpString;
            // If every WMI attempt fails, 0xFF is used, so true writes 0xFF and false writes 0xBE.
            uint tmpUint = 0xFF;
            if (bSupportWMI20)
            {
                try
                {
                    byte command = 0xBF;
                    byte[] input = new byte[1];
                    try
                    {
                        for (int i = 1; i < 10; i++)
                        {
                            byte[] output;
                            if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Get_Data, command, input, out output))
                            {
                                tmpUint = Convert.ToUInt32(output[1]);
                                LogToFile.WriteLine($"DischargeBattery({p}): Get 0xBF, value: {tmpUint}");
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToFile.WriteLine(ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    LogToFile.WriteLine(ex.Message);
                    tmpUint = 0xFF;
                }
            }
            else
            {
                // The memory path selects the offset with two SetEC calls before reading; GetEC
                // returns hex text.
                m_MemIO_t.SetEC(m_MemIO_t.EC_HIGH, m_MemIO_t.EC_Ram_Address);
                m_MemIO_t.SetEC(m_MemIO_t.EC_LOW, "CF");
                tmpString = m_MemIO_t.GetEC(m_MemIO_t.EC_DATA, " ");
                // On the memory-I/O path the byte is read as hex, and it is written back below as
                // hex text too. For example, 0x41 is written as "41".
                tmpUint = uint.Parse(tmpString, System.Globalization.NumberStyles.HexNumber);
            }

            // Worked values: 0x80 with true becomes 0x80 | 0x41 = 0xC1, and 0xC1 with false
            // becomes 0xC1 & 0xBE = 0x80.
            if (p) tmpUint |= 0x41;//76543210, 0x41,bit0，bit6
            else tmpUint &= 0xBE;//10111110, 0xBE

            if (bSupportWMI20)
            {
                byte command = 0xBF;
                byte[] input = new byte[1];
                // tmpUint stays within 0 to 0xFF after the masks, so Convert.ToByte cannot
                // overflow.
                input[0] = Convert.ToByte(tmpUint);
                LogToFile.WriteLine($"DischargeBattery({p}): true | 0x41; false &0xBE, Set 0xBF, value: {tmpUint}");
                try
                {
                    for (int i = 1; i < 10; i++)
                    {
                        byte[] output;
                        if (_wmiAcpiLib.ExecuteWmiMethod(WmiAcpiLib2.Methods.Set_Data, command, input, out output))
                        {
                            LogToFile.WriteLine($"DischargeBattery({p}): Set 0xBF success.");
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
                m_MemIO_t.SetEC(m_MemIO_t.EC_HIGH, m_MemIO_t.EC_Ram_Address);
                m_MemIO_t.SetEC(m_MemIO_t.EC_LOW, "CF");
                // Written back as hex text without padding; for example, 0xC1 is written as "C1"
                // and 0x00 as "0".
                m_MemIO_t.SetEC(m_MemIO_t.EC_DATA, tmpUint.ToString("X"));
            }
        }

        /// <summary>
        /// Tests the Windows power status: p = 1 is true when BatteryChargeStatus is exactly
        /// NoSystemBattery (128), p = 2 is true when PowerLineStatus is Offline (0), and any other
        /// p returns false.
        /// </summary>
        private bool CheckACOrBatteryRemove(int p)
        {
            bool ret = false;
            System.Windows.Forms.PowerStatus powerStatus = System.Windows.Forms.SystemInformation.PowerStatus;
            int result_battery = 0;
            int result_powerline = 0;

            switch (p)
            {
                case 1://check battery remove status
                    result_battery = Convert.ToInt32(powerStatus.BatteryChargeStatus);
                    if (result_battery == 128) // BatteryChargeStatus.NoSystemBattery
                    {
                        ret = true;
                    }
                    break;
                case 2://check ac remove status
                    result_powerline = Convert.ToInt32(powerStatus.PowerLineStatus);
                    if (result_powerline == 0) // PowerLineStatus.Offline, the external power supply is not inserted
                    {
                        ret = true;
                    }
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Builds a blink for one step image: a 500 ms fade-in of Opacity from 0 to 1, a hold, and
        /// a 500 ms fade-out starting at 2 s, which together make a 2.5 s cycle. runAnimation true
        /// repeats it forever; false pauses and stops it.
        /// </summary>
        private void RunBatteryRefreshAnimation(Storyboard storyboard, Image image, string name, bool runAnimation)
        {
            TimeSpan Duration = TimeSpan.FromMilliseconds(500);
            DoubleAnimation animation_Incre = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = new Duration(Duration)
            };

            DoubleAnimation animation_Decre = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = new Duration(Duration)
            };
            // The fade-out starts 2 s into each cycle, so the image stays fully visible from 0.5 s
            // to 2 s.
            animation_Decre.BeginTime = TimeSpan.FromSeconds(2);

            // Stopping sets one iteration, and starting sets Forever, before the storyboard is
            // paused and stopped or begun again.
            if (!runAnimation)
                storyboard.RepeatBehavior = new RepeatBehavior(1);
            else
                storyboard.RepeatBehavior = RepeatBehavior.Forever;

            // The target name must match the image's x:Name in the XAML; RunAnimation passes each
            // image with its own name.
            Storyboard.SetTargetName(animation_Incre, name);
            Storyboard.SetTargetProperty(animation_Incre, new PropertyPath(Image.OpacityProperty));
            storyboard.Children.Add(animation_Incre);

            if (!runAnimation)
            {
                // Begin with isControllable true is what lets Pause and Stop with the same image
                // affect the storyboard later; Stop removes the animated Opacity value.
                storyboard.Pause(image);
                storyboard.Stop(image);
            }
            else
                storyboard.Begin(image, true);

            Storyboard.SetTargetName(animation_Decre, name);
            Storyboard.SetTargetProperty(animation_Decre, new PropertyPath(Image.OpacityProperty));
            storyboard.Children.Add(animation_Decre);

            if (!runAnimation)
            {
                storyboard.Pause(image);
                storyboard.Stop(image);
            }
            else
                storyboard.Begin(image, true);
        }
        /// <summary>
        /// Hides the host window rather than closing it, so this control and its timers stay alive.
        /// An exception, for example a host window that cannot be found, is only logged.
        /// </summary>
        private void ux_bd_btn_close_utility_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Window window = Window.GetWindow(this);
                window.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                LogToFile.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// True while the battery is treated as absent. The power handler uses it to act once per
        /// removal and once per insertion.
        /// </summary>
        bool bBatteryRemove = false;
        /// <summary>
        /// 1 only between a battery removal during a refresh and the end of the
        /// StopBatteryRefreshProcess call it triggers; start clicks reset it to 0.
        /// </summary>
        int iStatus = 0;
        /// <summary>
        /// Decides from Windows' BatteryChargeStatus alone whether a battery is present, and sets
        /// b_Battery_exit and the first status text. It needs no controller access, which is why
        /// the constructor can call it before the accessors exist.
        /// </summary>
        private bool CheckBatteryStatus()
        {
            System.Windows.Forms.PowerStatus powerStatus = System.Windows.Forms.SystemInformation.PowerStatus;//PowerLineStatus
            switch (Convert.ToInt32(powerStatus.BatteryChargeStatus))
            {
                // NoSystemBattery (128) and Unknown (255) both lead to the cannot-run view with
                // the start button disabled; any other status, including combined charging flags,
                // counts as present.
                case 128://Battery doesn't exist
                case 255://Battery status unknown
                    ux_bd_txt_show_battery_refresh_status.Text = "実行不可";
                    ux_bd_txt_battery_status.Text = "バッテリー無し";
                    ux_bd_ready_to_refresh.Visibility = Visibility.Hidden;
                    ux_bd_cannot_excute.Visibility = Visibility.Visible;
                    ux_bd_image_battery_green.Visibility = Visibility.Hidden;
                    ux_bd_image_battery_red.Visibility = Visibility.Hidden;
                    ux_bd_image_battery_yellow.Visibility = Visibility.Hidden;

                    ux_bd_btn_start_refresh.IsEnabled = false;

                    b_Battery_exit = false;
                    LogToFile.WriteLine($"Battery doesn't exist, 実行不可, バッテリー無し");
                    break;
                default:
                    // Shows the saved refresh status. "完了" is replaced by the date of the last
                    // refresh; other saved values are shown as they are.
                    ux_bd_txt_show_battery_refresh_status.Text = ZenraTix.Properties.Settings.Default.Tab_BD_Last_Refresh_Status;
                    if (ux_bd_txt_show_battery_refresh_status.Text == "完了")
                    {
                        ux_bd_txt_show_battery_refresh_status.Text = "前回リフレッシュ日: " + ZenraTix.Properties.Settings.Default.Tab_BD_Last_Refresh_Date.ToString("yyyyMMdd HH:mm:ss", new System.Globalization.CultureInfo("en-US"));
                        LogToFile.WriteLine($"{ux_bd_txt_show_battery_refresh_status.Text}");
                    }
                    b_Battery_exit = true;
                    break;
            }
            return b_Battery_exit;
        }
    }
}
