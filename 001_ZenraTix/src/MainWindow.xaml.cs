using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Threading;

namespace ZenraTix
{
    /// <summary>
    /// Hosts the five tabs. Apply and cancel reach the settings tabs through Tab_BasicInterface,
    /// and a one-second timer feeds the power drawn now to SettingPowerPlan.
    /// </summary>
    public partial class MainWindow : Window
    {
        MemoryIO.MemoryAccess m_MemIO = new MemoryIO.MemoryAccess();
        DispatcherTimer PowerTimer = new DispatcherTimer();
        Tab_BasicInterface[] settingTabs;

        public MainWindow()
        {
            InitializeComponent();
            settingTabs = new Tab_BasicInterface[] { uxChargeSettingTab, uxPeakShiftTab, uxPowerPlanTab };
            foreach (Tab_BasicInterface tab in settingTabs)
            {
                tab.ChangeValueEvent += Tab_ChangeValueEvent;
            }
            uxApplyBtn.Click += uxApplyBtn_Click;
            uxCancelBtn.Click += uxCancelBtn_Click;
            // The close button of the Battery Diagnostic tab hides the window; the charts are
            // redrawn when it shows again.
            IsVisibleChanged += MainWindow_IsVisibleChanged;
            SystemEvents.TimeChanged += SystemEvents_TimeChanged;
            PowerTimer.Interval = TimeSpan.FromSeconds(1);
            PowerTimer.Tick += PowerTimer_Tick;
            PowerTimer.Start();
        }

        private void Tab_ChangeValueEvent(object sender, RoutedEventArgs e)
        {
            uxApplyBtn.IsEnabled = true;
        }

        /// <summary>
        /// Each tab saves its own settings when the flag is set true.
        /// </summary>
        private void uxApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (Tab_BasicInterface tab in settingTabs)
            {
                tab.IsApplyPowerPlan = true;
            }
            uxApplyBtn.IsEnabled = false;
        }

        /// <summary>
        /// Each tab reloads its saved settings when the flag is set false; the Power Plan tab
        /// re-applies the scheme it remembered.
        /// </summary>
        private void uxCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (Tab_BasicInterface tab in settingTabs)
            {
                tab.IsApplyPowerPlan = false;
            }
            uxApplyBtn.IsEnabled = false;
        }

        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SettingPowerPlan.IsWindowsVisible = IsVisible;
        }

        private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() => uxPowerPlanTab.userChangeSystemTime());
        }

        /// <summary>
        /// Power drawn now, in watts: voltage (mV) times the size of the current (mA, a signed
        /// 16-bit word) over 1,000,000.
        /// </summary>
        private void PowerTimer_Tick(object sender, EventArgs e)
        {
            int voltage = m_MemIO.RunSMBusCommandAndGetDate("09");
            int current = (short)m_MemIO.RunSMBusCommandAndGetDate("0a");
            SettingPowerPlan.PowerValue = voltage * (double)Math.Abs(current) / 1000000;
        }
    }
}
