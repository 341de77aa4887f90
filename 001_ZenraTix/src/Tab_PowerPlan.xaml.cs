/*
 * Shows a power-plan tab. Three radio buttons pick and show the current power scheme through
 * MSIECO.CECO, and daily, weekly and monthly panels with scale labels are handed to the static
 * SettingPowerPlan, which loads and saves their data. The constructor stores the panels and label
 * TextBlocks in static fields, loads today's data, writes the period titles and starts a timer
 * aligned to five-minute clock marks. Each tick saves through SettingPowerPlan, and a tick at
 * midnight refreshes the titles on the UI thread, resetting a period's data when its title
 * changes. Because the wiring is static, the most recently wired instance owns the labels and
 * panels.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Globalization;
using System.Collections.Concurrent;

namespace ZenraTix 
{
    /// <summary>
    /// Interaction logic for Tab_PowerPlan.xaml
    /// </summary>
    public partial class Tab_PowerPlan : UserControl,Tab_BasicInterface
    {
        #region ECOModes
        /// <summary>
        /// The members take the implicit values 0 to 9. These numbers are compared directly with
        /// GetDefaultPowerScheme results and stored in m_currentPowerSceme, so their order must not
        /// change.
        /// </summary>
        public enum ECOModes
        {
            ECO_GAMMING,
            ECO_MOVIE,
            ECO_PRESENTATION,
            ECO_OFFICE,
            ECO_TURBOBATTERY,
            ECO_DISABLE,
            BALANCED,
            HIGH_PERFORMANCE,
            SAVING,
            MIVOLIX_UTILITY
        }
        #endregion ECOModes
        #region Set Daily
        private static double dailyMax = 30000;
        private static TextBlock dailyTB1;
        private static TextBlock dailyTB2;
        private static TextBlock dailyTB3;
        private static TextBlock dailyTB4;
        /// <summary>
        /// Write-only. The value is divided by 400, and the four labels show four, three, two and
        /// one times the result: 40000 gives 400, 300, 200 and 100. The TextBlocks stay null until
        /// setPowerPlan has run, so setting this earlier throws.
        /// </summary>
        public static double DailyMax
        {
            set
            {
                dailyMax = value / 400;
                dailyTB1.Text = (dailyMax * 4).ToString();
                dailyTB2.Text = (dailyMax * 3).ToString();
                dailyTB3.Text = (dailyMax * 2).ToString();
                dailyTB4.Text = (dailyMax * 1).ToString();
            }
        }
        #endregion Set Daily
        #region Set Week
        private static double weekMax = 160000;
        private static TextBlock weekTB1;
        private static TextBlock weekTB2;
        private static TextBlock weekTB3;
        private static TextBlock weekTB4;
        /// <summary>
        /// Works like DailyMax with a divisor of 10000: 200000 gives labels 80, 60, 40 and 20.
        /// </summary>
        public static double WeekMax
        {
            set
            {
                weekMax = value / 10000;
                weekTB1.Text = (weekMax * 4).ToString();
                weekTB2.Text = (weekMax * 3).ToString();
                weekTB3.Text = (weekMax * 2).ToString();
                weekTB4.Text = (weekMax * 1).ToString();
            }
        }
        #endregion Set Week
        #region Set Monthly
        private static double monthlyMax = 160000;
        private static TextBlock monthlyTB1;
        private static TextBlock monthlyTB2;
        private static TextBlock monthlyTB3;
        private static TextBlock monthlyTB4;
        /// <summary>
        /// Works like WeekMax, but writes to the monthly labels.
        /// </summary>
        public static double MonthlyMax
        {
            set
            {
                monthlyMax = value / 10000;
                monthlyTB1.Text = (monthlyMax * 4).ToString();
                monthlyTB2.Text = (monthlyMax * 3).ToString();
                monthlyTB3.Text = (monthlyMax * 2).ToString();
                monthlyTB4.Text = (monthlyMax * 1).ToString();
            }

        }
        #endregion
        /// <summary>
        /// Holds the last known scheme as an ECOModes number. The radio buttons are checked from
        /// it, and IsApplyPowerPlan reapplies it.
        /// </summary>
        int m_currentPowerSceme = (int)ECOModes.BALANCED;
        private bool isApplyPowerPlan;
        System.Timers.Timer AlarmClock = new System.Timers.Timer();
        public static readonly RoutedEvent ChangeValueEvent;
        public Tab_PowerPlan()
        {
            InitializeComponent();

            // Set Power Plan UI
            setPowerPlan();
            // Milliseconds until the next five-minute mark. At 10:07:20, Minute % 5 is 2, so (5 -
            // 2) * 60 - 20 = 160 s, which gives 160000 ms and a tick at 10:10:00. Exactly on a
            // mark, the wait is a full 300 s.
            AlarmClock.Interval = ((5 - (System.DateTime.Now.Minute % 5)) * 60 - System.DateTime.Now.Second) * 1000;
            AlarmClock.Elapsed += this.AlarmClock_Elapsed;
            this.Loaded += Tab_PowerPlan_Loaded;
            AlarmClock.Enabled = true;
            // This overload only writes the titles and resets no SettingPowerPlan period data.
            reSetTitle(true);
            uxPowerSaverRB.Click += this.uxPowerSaverRB_Click;
            uxBalanceRB.Click += this.uxPowerSaverRB_Click;
            uxHighPerformaceRB.Click += this.uxPowerSaverRB_Click;
        }
        /// <summary>
        /// Used after the system clock changes: it reloads today's data, realigns the timer to the
        /// next five-minute mark and rewrites the titles without resetting data. Toggling Enabled
        /// restarts the countdown with the new interval.
        /// </summary>
        public void userChangeSystemTime()
        {
            SettingPowerPlan.Load(DateTime.Today);
            AlarmClock.Interval = ((5 - (DateTime.Now.Minute % 5)) * 60 - System.DateTime.Now.Second) * 1000;
            AlarmClock.Enabled = false;
            AlarmClock.Enabled = true;
            reSetTitle(true);
        }

        /// <summary>
        /// Handlers added through the interface are attached to this element as handlers of the
        /// shared routed ChangeValueEvent.
        /// </summary>
        event RoutedEventHandler Tab_BasicInterface.ChangeValueEvent
        {
            add { AddHandler(ChangeValueEvent, value); }
            remove { RemoveHandler(ChangeValueEvent, value); }
        }
        /// <summary>
        /// Registers the tunnelling routed event once per application domain, with
        /// Tab_BasicInterface as its owner type.
        /// </summary>
        static Tab_PowerPlan()
        {
            if (ChangeValueEvent == null)
            {
                ChangeValueEvent = EventManager.RegisterRoutedEvent(
                    "Tab_PowerPlan", RoutingStrategy.Tunnel,
                    typeof(RoutedEventHandler), typeof(Tab_BasicInterface));
            }
        }
        /// <summary>
        /// Reads the scheme in effect; if the read throws, the previous m_currentPowerSceme is
        /// kept. Only BALANCED, HIGH_PERFORMANCE and SAVING map to a radio button. Any other value,
        /// including the ECO modes, leaves all three buttons unchecked.
        /// </summary>
        public void PowerSchemeChange()
        {
            try
            {
                var idS = MSIECO.CECO.GetDefaultPowerScheme();

                m_currentPowerSceme = (int)idS;
            }
            catch
            {
            }
            
            switch ((ECOModes)m_currentPowerSceme)
            {
                case ECOModes.BALANCED:
                    uxBalanceRB.IsChecked = true;
                    break;
                case ECOModes.HIGH_PERFORMANCE:
                    uxHighPerformaceRB.IsChecked = true;
                    break;
                case ECOModes.SAVING:
                    uxPowerSaverRB.IsChecked = true;
                    break;
                default:
                    uxBalanceRB.IsChecked = false;
                    uxHighPerformaceRB.IsChecked = false;
                    uxPowerSaverRB.IsChecked = false;
                    break;
            }
        }
        void Tab_PowerPlan_Loaded(object sender, RoutedEventArgs e)
        {
            // On each load, the first tab is selected and the radio buttons are synced with the
            // scheme in effect.
            uxPowerPlanTC.SelectedIndex = 0;
            PowerSchemeChange();
        }

        /// <summary>
        /// Used as a pair: setting true records the scheme in effect, and setting false later
        /// applies that recorded scheme again. Without an earlier true, false applies whatever
        /// m_currentPowerSceme last held, BALANCED at first. A value with no case, such as
        /// MIVOLIX_UTILITY, applies nothing.
        /// </summary>
        public bool IsApplyPowerPlan
        {
            get { return isApplyPowerPlan; }
            set
            {
                isApplyPowerPlan = value;
                if (isApplyPowerPlan == false)
                {
                    switch ((ECOModes)m_currentPowerSceme)
                    {
                        case ECOModes.ECO_GAMMING:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_GAMMING);
                            break;
                        case ECOModes.ECO_MOVIE:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_MOVIE);
                            break;
                        case ECOModes.ECO_PRESENTATION:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_PRESENTATION);
                            break;
                        case ECOModes.ECO_OFFICE:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_OFFICE);
                            break;
                        case ECOModes.ECO_TURBOBATTERY:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_TURBOBATTERY);
                            break;
                        case ECOModes.ECO_DISABLE:
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.ECO_DISABLE);
                            break;
                        case ECOModes.BALANCED:
                            // For the three schemes backed by a radio button, the shared Click
                            // handler is detached while the scheme is set and the button is
                            // checked from code, then attached again.
                            uxBalanceRB.Click -= uxPowerSaverRB_Click;
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.BALANCED);
                            uxBalanceRB.IsChecked = true;
                            uxBalanceRB.Click += uxPowerSaverRB_Click;
                            break;
                        case ECOModes.HIGH_PERFORMANCE:
                            uxHighPerformaceRB.Click -= uxPowerSaverRB_Click;
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.HIGH_PERFORMANCE);
                            uxHighPerformaceRB.IsChecked = true;
                            uxHighPerformaceRB.Click += uxPowerSaverRB_Click;
                            break;
                        case ECOModes.SAVING:
                            uxPowerSaverRB.Click -= uxPowerSaverRB_Click;
                            MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.SAVING);
                            uxPowerSaverRB.IsChecked = true;
                            uxPowerSaverRB.Click += uxPowerSaverRB_Click;
                            break;
                    }
                }
                else
                {
                    m_currentPowerSceme = (int)MSIECO.CECO.GetDefaultPowerScheme();
                }
            }
        }

        /// <summary>
        /// Shared by all three radio buttons and chosen by control name, so a button whose XAML
        /// name differs falls to the default case and does nothing. The scheme is set only when it
        /// differs from the one in effect.
        /// </summary>
        private void uxPowerSaverRB_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            switch (rb.Name)
            {
                case "uxPowerSaverRB":
                    if (MSIECO.CECO.GetDefaultPowerScheme() != (int)ECOModes.SAVING)
                    {
                        MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.SAVING);
                    }
                    break;
                case "uxBalanceRB":
                    if (MSIECO.CECO.GetDefaultPowerScheme() != (int)ECOModes.BALANCED)
                    {
                        MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.BALANCED);
                    }
                    break;
                case "uxHighPerformaceRB":
                    if (MSIECO.CECO.GetDefaultPowerScheme() != (int)ECOModes.HIGH_PERFORMANCE)
                    {
                        MSIECO.CECO.SetECOPowerScheme(MSIECO.CECO.EnumECOPS.HIGH_PERFORMANCE);
                    }
                    break;
                default:
                    return;
            }
        }
         private void AlarmClock_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread. The interval is recomputed on every tick, so each tick
            // realigns to the next five-minute mark from the current clock.
            AlarmClock.Enabled = false;
            AlarmClock.Interval = ((5 - (System.DateTime.Now.Minute % 5)) * 60 - System.DateTime.Now.Second) * 1000;
            AlarmClock.Enabled = true;
            SettingPowerPlan.SavePowerPlan();
            // Only a tick that lands within the 00:00 minute refreshes the titles. The controls
            // must be updated through the Dispatcher because this code runs on a thread-pool
            // thread, not the UI thread.
            if (DateTime.Now.Hour == 0 && DateTime.Now.Minute == 0)
            {
                this.Dispatcher.Invoke(() =>
                {
                    reSetTitle();
                });
            }
        }

        /// <summary>
        /// Detects a new day, week or month by comparing freshly formatted titles with the text the
        /// TextBlocks show. It calls the matching SettingPowerPlan reset only when the text
        /// differs. The invariant culture keeps the comparison independent of the user's locale.
        /// </summary>
        private void reSetTitle()
        {
            var dayTitle = DateTime.Now.ToString("dddd,dd MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
            if(dayTitle != uxDailyDay.Text)
            {
                uxDailyDay.Text = dayTitle;
                SettingPowerPlan.resetHours();
            }
            // SUN and SAT bound the Sunday-to-Saturday week that contains today.
            DateTime SUN = Tab_PowerPlan.getWeekUpOfDate(System.DateTime.Now, DayOfWeek.Sunday, 0); 
            DateTime SAT = Tab_PowerPlan.getWeekUpOfDate(System.DateTime.Now, DayOfWeek.Saturday, 0);
            // A week that crosses New Year is clipped. In January its start becomes January 1, and
            // in December its end becomes December 31, so both ends fall in the current year.
            if (SAT.Year != DateTime.Now.Year)
            {
                SAT = new DateTime(DateTime.Now.Year, 12, 31);
            }
            if (SUN.Year != DateTime.Now.Year)
            {
                SUN = new DateTime(DateTime.Now.Year, 1, 1);
            }
            string temp = SUN.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture) + "-" + SAT.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
            if (temp != uxWeekDay.Text)
            {
                uxWeekDay.Text = temp;
                SettingPowerPlan.resetWeek();
            }
            // Exactly one of the four end-of-month markers is made visible, matching the month
            // length from DaysInMonth, which is 28 to 31.
            month28.Visibility = System.Windows.Visibility.Collapsed;
            month29.Visibility = System.Windows.Visibility.Collapsed;
            month30.Visibility = System.Windows.Visibility.Collapsed;
            month31.Visibility = System.Windows.Visibility.Collapsed;
            var monthCount = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
            switch (monthCount)
            {
                case 28:
                    month28.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 29:
                    month29.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 30:
                    month30.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 31:
                    month31.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    break;
            }
            dayTitle = DateTime.Now.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
            if (uxMonthDay.Text != dayTitle)
            {
                uxMonthDay.Text = dayTitle;
                SettingPowerPlan.resetMonth();
            }
        }
        /// <summary>
        /// Writes the same titles as the parameterless overload, but unconditionally and without
        /// resets. It is called at construction and after a clock change.
        /// </summary>
        private void reSetTitle(bool isLoad)
        {
            var dayTitle = DateTime.Now.ToString("dddd,dd MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
            uxDailyDay.Text = dayTitle;
            DateTime SUN = Tab_PowerPlan.getWeekUpOfDate(System.DateTime.Now, DayOfWeek.Sunday, 0);
            DateTime SAT = Tab_PowerPlan.getWeekUpOfDate(System.DateTime.Now, DayOfWeek.Saturday, 0);
            if (SAT.Year != DateTime.Now.Year)
            {
                SAT = new DateTime(DateTime.Now.Year, 12, 31);
            }
            if (SUN.Year != DateTime.Now.Year)
            {
                SUN = new DateTime(DateTime.Now.Year, 1, 1);
            }
            string temp = SUN.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture) + "-" + SAT.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture);
            uxWeekDay.Text = temp;
            month28.Visibility = System.Windows.Visibility.Collapsed;
            month29.Visibility = System.Windows.Visibility.Collapsed;
            month30.Visibility = System.Windows.Visibility.Collapsed;
            month31.Visibility = System.Windows.Visibility.Collapsed;
            var monthCount = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
            switch (monthCount)
            {
                case 28:
                    month28.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 29:
                    month29.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 30:
                    month30.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 31:
                    month31.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    break;
            }
            uxMonthDay.Text = DateTime.Now.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Returns the given weekday in dt's Sunday-based week, moved by Number weeks, keeping dt's
        /// time of day. For a Wednesday (3), Sunday (0) gives 0 - 3 + 0 = -3 days and Saturday (6)
        /// gives +3 days.
        /// </summary>
        private static DateTime getWeekUpOfDate(DateTime dt, DayOfWeek weekday, int Number)
        {
            int NumberofDay = (int)weekday;
            int NumberofToday = (int)dt.DayOfWeek;
            if (NumberofToday == NumberofDay)
            {
                return dt.AddDays(7 * Number);
            }
            else
            {

                return dt.AddDays(7 * Number - NumberofToday + NumberofDay);
            }
        }
        /// <summary>
        /// Saves on demand without touching the timer or the titles.
        /// </summary>
        public void AlarmClock_Hour()
        {
            SettingPowerPlan.SavePowerPlan();
        }

        /// <summary>
        /// Saves the current data first, then rewires the panels and labels to this instance and
        /// reloads today's data.
        /// </summary>
        public void ResetPowerPlan()
        {
            SettingPowerPlan.SavePowerPlan();
            setPowerPlan();
        }

        /// <summary>
        /// Must run after InitializeComponent because it copies named controls into static fields.
        /// It is the only place the scale-label fields are assigned.
        /// </summary>
        private void setPowerPlan()
        {
            SettingPowerPlan.DailyStackPanel = uxDailySP;
            SettingPowerPlan.RealTimeStackPane = uxRealTimeSP;
            SettingPowerPlan.WeekStackPanel = uxWeekSP;
            SettingPowerPlan.MonthStackPanel = uxMonthSP;
            dailyTB1 = daily1;
            dailyTB2 = daily2;
            dailyTB3 = daily3;
            dailyTB4 = daily4;

            weekTB1 = week1;
            weekTB2 = week2;
            weekTB3 = week3;
            weekTB4 = week4;


            monthlyTB1 = month1;
            monthlyTB2 = month2;
            monthlyTB3 = month3;
            monthlyTB4 = month4;
            SettingPowerPlan.Load(System.DateTime.Today);
        }
    }
}
