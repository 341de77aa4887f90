/*
 * Lets the user choose automatic or manual battery charging with start and stop levels, stores
 * that choice in application settings and writes it to EC registers F9, F0 and F1. Each user edit
 * raises the tunneling ChangeValueEvent so a host can tell that something changed. The host then
 * sets IsApplyPowerPlan: true saves the controls to settings and pushes them to the EC, and false
 * restores the saved settings over any unsaved edits. Register access goes through the WMI library
 * when the memory object reports WMI 2.0 support, and through hex-text reads and writes otherwise.
 * The sync reads F9 first and changes only its bit 1 before writing.
 */
using ZenraTix.Tab_SubUserControl;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace ZenraTix
{
    /// <summary>
    /// Tab_ChargeSetting.xaml 的互動邏輯
    /// </summary>
    public partial class Tab_ChargeSetting : UserControl, Tab_BasicInterface
    {
        MemoryIO.MemoryAccess m_MemIO;
        /// <summary>
        /// Set once in the constructor from m_MemIO; every read and write in
        /// CSSyncChargeSettingToEC branches on it to pick the WMI path or the memory path.
        /// </summary>
        private bool bSupportWMI20 = false;
        private MSIWMIACPI2.WmiAcpiLib2 _wmiAcpiLib;
        /// <summary>
        /// Registered in the static constructor and raised by every click and text handler below,
        /// so a host listening on the interface event hears each edit.
        /// </summary>
        public static readonly RoutedEvent ChangeValueEvent;
        /// <summary>
        /// Backing field for IsApplyPowerPlan; the setter's side effects run on every assignment,
        /// even when the value does not change.
        /// </summary>
        private bool isApplyPowerPlan;
        #region constructor
        public Tab_ChargeSetting()
        {
            InitializeComponent();
            m_MemIO = new MemoryIO.MemoryAccess();
            _wmiAcpiLib = new MSIWMIACPI2.WmiAcpiLib2();
            if (m_MemIO.bMIOSupportWMI20)
            {
                bSupportWMI20 = true;
            }
            uxTabCS_AutoCharge.Click += uxTabCS_AutoCharge_Click;
            uxTabCS_ManualCharge.Click += uxTabCS_ManualCharge_Click;
            uxStartLevel.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
            uxStopLevel.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
            uxStopLevel.uxUPBtn.Click += UxUPBtn_Click1;
            uxStopLevel.uxDownBtn.Click += UxUPBtn_Click1;
            uxStartLevel.uxUPBtn.Click += UxUPBtn_Click2;
            uxStartLevel.uxDownBtn.Click += UxUPBtn_Click2;
            // The handlers are attached before the saved values are restored, but
            // uxValueTextBox_TextChanged checks IsLoaded, so restoring values during construction
            // raises no change event.
            LoadingUserSavedSetting();
            uxStartLevel.MaxValue = uxStopLevel.LevalValue - 10; //開始充電最高只能到-10
        }
        #endregion
        /// <summary>
        /// Reads F9, sets bit 1 for manual mode or clears it for automatic, then writes F9, F0
        /// (start level) and F1 (stop level) in that order with 50 ms pauses. Automatic mode sends
        /// 0 for both levels whatever the boxes show. On the WMI path each register gets up to nine
        /// attempts and stops at the first success; an exception ends that register's attempts, and
        /// the next register is still written.
        /// </summary>
        private void CSSyncChargeSettingToEC()
        {
            int intEC_StartLevel = uxStartLevel.LevalValue;
            int intEC_StopLevel = uxStopLevel.LevalValue;
            string strMemoryReadingString = null;
            int intRbRegisterValue = 0;
            Byte[] readBuff1 = new Byte[1];
            uint tmp = 0;
            byte[] tmpDataOut = new byte[] { 0 };



            // This loop always runs once. A failed or empty read returns before any write, so the
            // other F9 bits are never overwritten with 0 and the EC keeps its mode and levels.
            while (true)
            {
                if (bSupportWMI20)
                {
                    try
                    {
                        byte btAddress = 0xF9;
                        byte[] btDataIn = new byte[1];
                        // i runs from 1 to 9, so at most nine Get_Data attempts;
                        // strMemoryReadingString stays null if none succeeds.
                        for (int i = 1; i < 10; i++)
                        {
                            if (_wmiAcpiLib.ExecuteWmiMethod(MSIWMIACPI2.WmiAcpiLib2.Methods.Get_Data, btAddress, btDataIn, out tmpDataOut))
                            {
                                // The value byte is taken from index 1 of the returned buffer, not
                                // index 0.
                                tmp = Convert.ToUInt32(tmpDataOut[1]);
                                // Turned into hex text so that both paths meet the same parse
                                // below, e.g. 0x22 gives "22".
                                strMemoryReadingString = tmp.ToString("X");
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    strMemoryReadingString = m_MemIO.Read("F9");
                }
                // IsNullOrWhiteSpace already covers the empty case; the non-short-circuit |
                // evaluates both tests.
                if (!(string.IsNullOrEmpty(strMemoryReadingString) | string.IsNullOrWhiteSpace(strMemoryReadingString)))
                {
                    // The text is parsed as hex, so "22" gives 0x22, not 22; text above FF would
                    // not fit a byte.
                    readBuff1[0] = Byte.Parse(strMemoryReadingString, System.Globalization.NumberStyles.HexNumber);
                    intRbRegisterValue = readBuff1[0];
                    break;
                }
                else
                {
                    return;
                }
            }

            if (uxTabCS_AutoCharge.IsChecked == true)
            {
                // Clears bit 1 and keeps the rest, e.g. 0x06 becomes 0x04.
                intRbRegisterValue &= ~(1 << 1);
                intEC_StartLevel = 0;
                intEC_StopLevel = 0;
                // Both values are 0 here, so each string is "0".
                string value1 = intEC_StartLevel.ToString("X");
                string value2 = intEC_StopLevel.ToString("X");
                {
                    if (bSupportWMI20)
                    {
                        // Each write is preceded and followed by a 50 ms pause, spacing the three
                        // register writes apart.
                        Thread.Sleep(50);
                        byte btAddress = 0xF9;
                        byte[] btDataIn = new byte[1];
                        btDataIn[0] = Convert.ToByte(intRbRegisterValue);
                        try
                        {
                            for (int i = 1; i < 10; i++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(MSIWMIACPI2.WmiAcpiLib2.Methods.Set_Data, btAddress, btDataIn, out tmpDataOut))
                                {
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }

                        Thread.Sleep(50);
                        try
                        {
                            btAddress = 0xF0;
                            btDataIn = new byte[1];
                            // The level goes to hex text and back to a number, so the byte written
                            // equals the level, e.g. 70 gives "46" and then 70; a level above 255
                            // makes Convert.ToByte throw, which is caught.
                            tmp = uint.Parse(value1, NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat);
                            btDataIn[0] = Convert.ToByte(tmp);
                            for (int i = 1; i < 10; i++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(MSIWMIACPI2.WmiAcpiLib2.Methods.Set_Data, btAddress, btDataIn, out tmpDataOut))
                                {
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }

                        Thread.Sleep(50);
                        try
                        {
                            btAddress = 0xF1;
                            btDataIn = new byte[1];
                            tmp = uint.Parse(value2, NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat);
                            btDataIn[0] = Convert.ToByte(tmp);
                            for (int i = 1; i < 10; i++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(MSIWMIACPI2.WmiAcpiLib2.Methods.Set_Data, btAddress, btDataIn, out tmpDataOut))
                                {
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }

                        Thread.Sleep(50);
                    }
                    else
                    {
                        Thread.Sleep(50);
                        // The memory path receives F9, F0 and F1 as hex text, as it reads them.
                        m_MemIO.Write("F9", intRbRegisterValue.ToString("X"));
                        Thread.Sleep(50);
                        m_MemIO.Write("F0", value1);
                        Thread.Sleep(50);
                        m_MemIO.Write("F1", value2);
                        Thread.Sleep(50);
                    }
                }
            }

            // This is a separate check, not an else; the two choices are one radio group, so only
            // one of the two blocks writes.
            if (uxTabCS_ManualCharge.IsChecked == true)
            {
                intEC_StartLevel = uxStartLevel.LevalValue;
                intEC_StopLevel = uxStopLevel.LevalValue;
                // For example, start 70 and stop 80 become "46" and "50"; on the memory path these
                // strings are written as they are.
                string value1 = intEC_StartLevel.ToString("X");
                string value2 = intEC_StopLevel.ToString("X");

                // Sets bit 1 and keeps the rest, e.g. 0x04 becomes 0x06.
                intRbRegisterValue |= (1 << 1);
                {
                    if (bSupportWMI20)
                    {
                        Thread.Sleep(50);
                        byte btAddress = 0xF9;
                        byte[] btDataIn = new byte[1];
                        btDataIn[0] = Convert.ToByte(intRbRegisterValue);
                        try
                        {
                            for (int i = 1; i < 10; i++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(MSIWMIACPI2.WmiAcpiLib2.Methods.Set_Data, btAddress, btDataIn, out tmpDataOut))
                                {
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }

                        Thread.Sleep(50);
                        try
                        {
                            btAddress = 0xF0;
                            btDataIn = new byte[1];
                            tmp = uint.Parse(value1, NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat);
                            btDataIn[0] = Convert.ToByte(tmp);
                            for (int i = 1; i < 10; i++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(MSIWMIACPI2.WmiAcpiLib2.Methods.Set_Data, btAddress, btDataIn, out tmpDataOut))
                                {
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }
                        Thread.Sleep(50);

                        try
                        {
                            btAddress = 0xF1;
                            btDataIn = new byte[1];
                            tmp = uint.Parse(value2, NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat);
                            btDataIn[0] = Convert.ToByte(tmp);
                            for (int i = 1; i < 10; i++)
                            {
                                if (_wmiAcpiLib.ExecuteWmiMethod(MSIWMIACPI2.WmiAcpiLib2.Methods.Set_Data, btAddress, btDataIn, out tmpDataOut))
                                {
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }
                        Thread.Sleep(50);
                    }
                    else
                    {
                        Thread.Sleep(50);
                        m_MemIO.Write("F9", intRbRegisterValue.ToString("X"));
                        Thread.Sleep(50);
                        m_MemIO.Write("F0", value1);
                        Thread.Sleep(50);
                        m_MemIO.Write("F1", value2);
                        Thread.Sleep(50);
                    }
                }
            }
        }
        /// <summary>
        /// Attached to both arrows of the start box; it only reports the change and does not move
        /// the stop level.
        /// </summary>
        private void UxUPBtn_Click2(object sender, RoutedEventArgs e)
        {
            var myargs = new RoutedEventArgs();
            myargs.RoutedEvent = ChangeValueEvent;
            RaiseEvent(myargs);
        }

        /// <summary>
        /// Attached to both arrows of the stop box.
        /// </summary>
        private void UxUPBtn_Click1(object sender, RoutedEventArgs e)
        {
            var myargs = new RoutedEventArgs();
            myargs.RoutedEvent = ChangeValueEvent;
            RaiseEvent(myargs);
            // Changing the stop level pins the start level exactly 10 below it, e.g. stop 80 gives
            // start 70, and caps the start at that value. The start box's change notification is
            // detached only while it is set, since the change was raised just above.
            uxStartLevel.uxValueTextBox.TextChanged -= uxValueTextBox_TextChanged;
            uxStartLevel.LevalValue = uxStopLevel.LevalValue - 10;
            uxStartLevel.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
            uxStartLevel.MaxValue = uxStopLevel.LevalValue - 10;

        }

        
        #region Method
        /// <summary>
        /// Restores both choices and both levels from Properties.Settings; the two choices come
        /// from two separate stored flags. Both level boxes are editable only when manual charging
        /// is checked. Called from the constructor and whenever IsApplyPowerPlan is set to false.
        /// </summary>
        void LoadingUserSavedSetting()
        {
            uxTabCS_AutoCharge.IsChecked = Properties.Settings.Default.Tab_CS_AutoCharge;
            uxTabCS_ManualCharge.IsChecked = Properties.Settings.Default.Tab_CS_ManualCharge;
            
            uxStartLevel.LevalValue = Properties.Settings.Default.Tab_CS_MC_StartLevel;
            uxStopLevel.LevalValue = Properties.Settings.Default.Tab_CS_MC_StopLevel;

            if (uxTabCS_ManualCharge.IsChecked == true)
            {
                uxStopLevel.IsEnabled = true;
                uxStartLevel.IsEnabled = true;
            }
            else
            {
                uxStopLevel.IsEnabled = false;
                uxStartLevel.IsEnabled = false;
            }
        }

        #endregion
        #region event

        #region value TextBox Changed
        
        /// <summary>
        /// Shared by the start and stop text boxes; before the control is loaded, value changes
        /// made in code raise nothing.
        /// </summary>
        private void uxValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                var myargs = new RoutedEventArgs();
                myargs.RoutedEvent = ChangeValueEvent;
                RaiseEvent(myargs);
            }
        }
        #endregion

        /// <summary>
        /// Raises the change first, then keeps the two choices opposite. If the click left manual
        /// checked, automatic is cleared and the level boxes are enabled; otherwise automatic is
        /// checked, the boxes are disabled and the levels reset to start 70 and stop 80, which caps
        /// the start at 80 - 10 = 70.
        /// </summary>
        private void uxTabCS_ManualCharge_Click(object sender, RoutedEventArgs e)
        {
            var myargs = new RoutedEventArgs();
            myargs.RoutedEvent = ChangeValueEvent;
            RaiseEvent(myargs);

            if (uxTabCS_ManualCharge.IsChecked == true)
            {

                uxTabCS_AutoCharge.IsChecked = false;
                uxStopLevel.IsEnabled = true;
                uxStartLevel.IsEnabled = true;
            }
            else
            {
                uxTabCS_AutoCharge.IsChecked = true;
                uxStopLevel.IsEnabled = false;
                uxStartLevel.IsEnabled = false;
                // Each box's change notification is detached only while it is reset, since the
                // change was raised above; later typing is reported again.
                uxStartLevel.uxValueTextBox.TextChanged -= uxValueTextBox_TextChanged;
                uxStartLevel.LevalValue = 70;
                uxStartLevel.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
                uxStopLevel.uxValueTextBox.TextChanged -= uxValueTextBox_TextChanged;
                uxStopLevel.LevalValue = 80;
                uxStopLevel.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
                uxStartLevel.MaxValue = uxStopLevel.LevalValue - 10;
            }
        }

        /// <summary>
        /// Only reports the change; it does not touch the manual choice or the level boxes.
        /// </summary>
        private void uxTabCS_AutoCharge_Click(object sender, RoutedEventArgs e)
        {
            var myargs = new RoutedEventArgs();
            myargs.RoutedEvent = ChangeValueEvent;
            RaiseEvent(myargs);
        }
        #endregion

        #region Interface implement
        /// <summary>
        /// Subscribers through Tab_BasicInterface become routed-event handlers on this control for
        /// the static ChangeValueEvent.
        /// </summary>
        event RoutedEventHandler Tab_BasicInterface.ChangeValueEvent
        {
            //註冊event
            add { AddHandler(ChangeValueEvent, value); }
            remove { RemoveHandler(ChangeValueEvent, value); }
        }

        //靜態建構函式
        static Tab_ChargeSetting()
        {
            // Registered once per type with a tunneling strategy, owned by Tab_BasicInterface
            // under the name "Tab_ChargeSetting".
            if (ChangeValueEvent == null)
                ChangeValueEvent = EventManager.RegisterRoutedEvent(
                    "Tab_ChargeSetting", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(Tab_BasicInterface));
        }
        #endregion
        /// <summary>
        /// true saves the controls to settings before sending them to the EC; false discards
        /// unsaved edits by reloading the saved settings, with no EC write.
        /// </summary>
        public bool IsApplyPowerPlan
        {
            get { return isApplyPowerPlan; }
            set
            {
                isApplyPowerPlan = value;
                if (isApplyPowerPlan)
                {
                    ApplyUserChangingSetting();
                    CSSyncChargeSettingToEC();
                }
                else if(!isApplyPowerPlan)
                {
                    LoadingUserSavedSetting(); 
                }
            }
        }
        /// <summary>
        /// IsChecked.Value needs a true or false state; a null state would throw here before
        /// anything is saved.
        /// </summary>
        void ApplyUserChangingSetting()
        {
            Properties.Settings.Default.Tab_CS_AutoCharge = uxTabCS_AutoCharge.IsChecked.Value;
            Properties.Settings.Default.Tab_CS_ManualCharge = uxTabCS_ManualCharge.IsChecked.Value;

            Properties.Settings.Default.Tab_CS_MC_StartLevel = uxStartLevel.LevalValue;
            Properties.Settings.Default.Tab_CS_MC_StopLevel = uxStopLevel.LevalValue;
            // Saves only to user settings; the IsApplyPowerPlan setter then writes the EC through
            // CSSyncChargeSettingToEC.
            Properties.Settings.Default.Save();
        }

    }
}
