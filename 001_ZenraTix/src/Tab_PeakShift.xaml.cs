/*
 * Edits, checks and saves five peak-shift profiles in a WPF tab. Each profile has a name, a switch
 * level, start and stop times, a date range and a weekday schedule, plus one slider and one
 * selector button. The constructor hooks every input to small handlers that raise the tunnelling
 * ChangeValueEvent, then fills the controls from Properties.Settings.Default. Selector buttons and
 * sliders choose the visible profile page. Setting IsApplyPowerPlan to true writes the controls
 * back to the settings and saves them, while false reloads them; lost-focus handlers keep each
 * stop date and time from falling before its start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace ZenraTix{
	/// <summary>
	/// Tab_PeakShift.xaml 的互動邏輯
	/// </summary>
	public partial class Tab_PeakShift : UserControl , Tab_BasicInterface
	{
        /// <summary>
        /// Registers the routed event that every change handler raises. With the Tunnel strategy,
        /// raising it on this control runs handlers on its ancestors first, and the route ends at
        /// this control. The owner type passed is the interface, so the event is identified through
        /// Tab_BasicInterface rather than through this class.
        /// </summary>
        public static readonly RoutedEvent ChangeValueEvent =EventManager.RegisterRoutedEvent("Tab_PeakShift", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(Tab_BasicInterface));
        /// <summary>
        /// Explicit implementation of the interface event. Subscribers that hold this tab as
        /// Tab_BasicInterface are attached with AddHandler, so they receive exactly what RaiseEvent
        /// sends through ChangeValueEvent and not a separate CLR delegate list.
        /// </summary>
        event RoutedEventHandler Tab_BasicInterface.ChangeValueEvent
        {
            add { AddHandler(ChangeValueEvent, value); }
            remove { RemoveHandler(ChangeValueEvent, value); }
        }

        /// <summary>
        /// Backing field for IsApplyPowerPlan. It only records the last value assigned, and the
        /// getter reads it back; nothing else in the class reads it.
        /// </summary>
        bool isApplyPowerPlan;
        /// <summary>
        /// 當該功能設定被套用時，會觸發該property
        /// </summary>
        public bool IsApplyPowerPlan
        {
            // Each assignment runs its action even when the value does not change. True copies the
            // current controls into the settings and saves them. False reloads the saved settings
            // into the controls, which discards every edit made since the last save.
            set
            {
                isApplyPowerPlan = value;
                if (isApplyPowerPlan)
                {
                    ApplyUserChangingSetting();
                }
                else if(!isApplyPowerPlan)
                {
                    // A reload while the tab is loaded and visible lets the change handlers fire
                    // for each control whose value changes, so listeners of ChangeValueEvent are
                    // notified again during the reload.
                    LoadingUserSavedSetting();
                }
            }
            get
            {
                return isApplyPowerPlan;
            }
        }

        /// <summary>
        /// The setup order is fixed. InitializeComponent must create the controls before handlers
        /// are attached, and handlers are attached before the saved settings load at the end. The
        /// profile controls come in five parallel sets: the first profile has no suffix, and the
        /// others use the suffixes 1 to 4.
        /// </summary>
        public Tab_PeakShift()
		{
			InitializeComponent();
			Loaded += Tab_PeakShift_Loaded;
			// Every child of uxShiftProfileGrid must be a Button, because the foreach casts each
			// child and throws InvalidCastException on any other element. The child order is the
			// profile index that btn_Click relies on.
			foreach (Button btns in uxShiftProfileGrid.Children)
			{
				btns.Click += btn_Click;
			}
			// All five sliders share one handler, which tells them apart by sender and by their
			// position in uxShiftProfileGrid1.
			uxFirstProfileSlider.ValueChanged += uxFirstProfileSlider_ValueChanged;
			uxSecondProfileSlider.ValueChanged += uxFirstProfileSlider_ValueChanged;
			uxThirdProfileSlider.ValueChanged += uxFirstProfileSlider_ValueChanged;
			uxFourProfileSlider.ValueChanged += uxFirstProfileSlider_ValueChanged;
			uxFiveProfileSlider.ValueChanged += uxFirstProfileSlider_ValueChanged;
            // The first profile's inputs all go to shared notifier handlers, which pass on only
            // that something changed, not which control changed or its new value.
            uxProfileName.TextChanged += uxProfileName_TextChanged;
            // The level control exposes its inner text box, and it is that box's TextChanged that
            // is hooked, so any typed character counts as a change.
            uxSwitchLeval.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
            uxSundayCheckBox.Click += uxSundayCheckBox_Click;
            uxMondayCheckBox.Click += uxSundayCheckBox_Click;
            uxTuesdayCheckBox.Click += uxSundayCheckBox_Click;
            uxWednesdayCheckBox.Click += uxSundayCheckBox_Click;
            uxThursdayCheckBox.Click += uxSundayCheckBox_Click;
            uxFridayCheckBox.Click += uxSundayCheckBox_Click;
            uxSaturdayCheckBox.Click += uxSundayCheckBox_Click;
            uxEverydayRadioBtn.Click += uxEverydayRadioBtn_Click;
            uxSettableRadioBtn.Click += uxEverydayRadioBtn_Click;
            uxStopDate.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            uxStartDate.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            // Both the hour and minute boxes of both time pickers notify, so typing a single digit
            // into any of them raises ChangeValueEvent when the tab is shown.
            uxStartTime.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStartTime.uxMinTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime.uxMinTB.TextChanged += uxHourTB_TextChanged;

            // The same wiring for the second profile, whose controls carry the suffix 1.
            uxProfileName1.TextChanged += uxProfileName_TextChanged;
            uxSwitchLeval1.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
            uxSundayCheckBox1.Click += uxSundayCheckBox_Click;
            uxMondayCheckBox1.Click += uxSundayCheckBox_Click;
            uxTuesdayCheckBox1.Click += uxSundayCheckBox_Click;
            uxWednesdayCheckBox1.Click += uxSundayCheckBox_Click;
            uxThursdayCheckBox1.Click += uxSundayCheckBox_Click;
            uxFridayCheckBox1.Click += uxSundayCheckBox_Click;
            uxSaturdayCheckBox1.Click += uxSundayCheckBox_Click;
            uxEverydayRadioBtn1.Click += uxEverydayRadioBtn_Click;
            uxSettableRadioBtn1.Click += uxEverydayRadioBtn_Click;
            uxStopDate1.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            uxStartDate1.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            uxStartTime1.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime1.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStartTime1.uxMinTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime1.uxMinTB.TextChanged += uxHourTB_TextChanged;

            // The same wiring for the third profile, whose controls carry the suffix 2.
            uxProfileName2.TextChanged += uxProfileName_TextChanged;
            uxSwitchLeval2.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
            uxSundayCheckBox2.Click += uxSundayCheckBox_Click;
            uxMondayCheckBox2.Click += uxSundayCheckBox_Click;
            uxTuesdayCheckBox2.Click += uxSundayCheckBox_Click;
            uxWednesdayCheckBox2.Click += uxSundayCheckBox_Click;
            uxThursdayCheckBox2.Click += uxSundayCheckBox_Click;
            uxFridayCheckBox2.Click += uxSundayCheckBox_Click;
            uxSaturdayCheckBox2.Click += uxSundayCheckBox_Click;
            uxEverydayRadioBtn2.Click += uxEverydayRadioBtn_Click;
            uxSettableRadioBtn2.Click += uxEverydayRadioBtn_Click;
            uxStopDate2.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            uxStartDate2.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            uxStartTime2.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime2.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStartTime2.uxMinTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime2.uxMinTB.TextChanged += uxHourTB_TextChanged;

            // The same wiring for the fourth profile, whose controls carry the suffix 3.
            uxProfileName3.TextChanged += uxProfileName_TextChanged;
            uxSwitchLeval3.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
            uxSundayCheckBox3.Click += uxSundayCheckBox_Click;
            uxMondayCheckBox3.Click += uxSundayCheckBox_Click;
            uxTuesdayCheckBox3.Click += uxSundayCheckBox_Click;
            uxWednesdayCheckBox3.Click += uxSundayCheckBox_Click;
            uxThursdayCheckBox3.Click += uxSundayCheckBox_Click;
            uxFridayCheckBox3.Click += uxSundayCheckBox_Click;
            uxSaturdayCheckBox3.Click += uxSundayCheckBox_Click;
            uxEverydayRadioBtn3.Click += uxEverydayRadioBtn_Click;
            uxSettableRadioBtn3.Click += uxEverydayRadioBtn_Click;
            uxStopDate3.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            uxStartDate3.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            uxStartTime3.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime3.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStartTime3.uxMinTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime3.uxMinTB.TextChanged += uxHourTB_TextChanged;

            // The same wiring for the fifth profile, whose controls carry the suffix 4.
            uxProfileName4.TextChanged += uxProfileName_TextChanged;
            uxSwitchLeval4.uxValueTextBox.TextChanged += uxValueTextBox_TextChanged;
            uxSundayCheckBox4.Click += uxSundayCheckBox_Click;
            uxMondayCheckBox4.Click += uxSundayCheckBox_Click;
            uxTuesdayCheckBox4.Click += uxSundayCheckBox_Click;
            uxWednesdayCheckBox4.Click += uxSundayCheckBox_Click;
            uxThursdayCheckBox4.Click += uxSundayCheckBox_Click;
            uxFridayCheckBox4.Click += uxSundayCheckBox_Click;
            uxSaturdayCheckBox4.Click += uxSundayCheckBox_Click;
            uxEverydayRadioBtn4.Click += uxEverydayRadioBtn_Click;
            uxSettableRadioBtn4.Click += uxEverydayRadioBtn_Click;
            uxStopDate4.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            uxStartDate4.SelectedDateChanged += uxStopDate_SelectedDateChanged;
            uxStartTime4.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime4.uxHourTB.TextChanged += uxHourTB_TextChanged;
            uxStartTime4.uxMinTB.TextChanged += uxHourTB_TextChanged;
            uxStopTime4.uxMinTB.TextChanged += uxHourTB_TextChanged;

            // Each profile's start and stop time controls share one lost-focus handler bound to
            // that profile's own dates and times. The handler uses sender to decide which of the
            // pair to overwrite when the times are out of order.
            uxStartTime.LostFocus += UxStopTime_LostFocus;
            uxStopTime.LostFocus += UxStopTime_LostFocus;
            uxStartTime1.LostFocus += UxStopTime1_LostFocus;
            uxStopTime1.LostFocus += UxStopTime1_LostFocus;
            uxStartTime2.LostFocus += UxStopTime2_LostFocus;
            uxStopTime2.LostFocus += UxStopTime2_LostFocus;
            uxStartTime3.LostFocus += UxStopTime3_LostFocus;
            uxStopTime3.LostFocus += UxStopTime3_LostFocus;
            uxStartTime4.LostFocus += UxStopTime4_LostFocus;
            uxStopTime4.LostFocus += UxStopTime4_LostFocus;

            // The same pairing for the date pickers. Each profile gets its own handler, so it
            // compares only that profile's start and stop dates.
            uxStopDate.LostFocus += uxStopDate_LostFocus;
            uxStartDate.LostFocus += uxStopDate_LostFocus;
            uxStopDate1.LostFocus += uxStopDate1_LostFocus;
            uxStartDate1.LostFocus += uxStopDate1_LostFocus;
            uxStopDate2.LostFocus += uxStopDate2_LostFocus;
            uxStartDate2.LostFocus += uxStopDate2_LostFocus;
            uxStopDate3.LostFocus += uxStopDate3_LostFocus;
            uxStartDate3.LostFocus += uxStopDate3_LostFocus;
            uxStopDate4.LostFocus += uxStopDate4_LostFocus;
            uxStartDate4.LostFocus += uxStopDate4_LostFocus;
            // This runs before the control is loaded, so IsLoaded is false and the notifier and
            // slider handlers stay silent while the saved values are written into the controls.
            // Tab_PeakShift_Loaded later resets which page and button are active.
            LoadingUserSavedSetting();
        }

        /// <summary>
        /// Checks the time order of the first profile when both dates fall on the same day.
        /// Example: dates equal, start 10:30, stop 09:15. Compare returns a negative number and the
        /// time-error message shows. If the stop control lost focus, it becomes 10:30; otherwise
        /// the start becomes 09:15. Equal times pass, and the times are not checked when the dates
        /// differ.
        /// </summary>
        private void UxStopTime_LostFocus(object sender, RoutedEventArgs e)
        {   //判斷是否為同一天
            try
            {
            // Convert.ToDateTime throws on date text it cannot parse, such as a blank date picker;
            // the catch below reports it with the date-error message.
            DateTime stopDate = Convert.ToDateTime(uxStopDate.Text);
            DateTime startDate = Convert.ToDateTime(uxStartDate.Text);
            // The two parsed values are compared exactly, so the time check runs only when both
            // pickers hold the same date.
            if (stopDate == startDate)
            {   //比較事件時分
                // Joining hour and minute text as "H:M" lets Convert.ToDateTime parse it as a time
                // on today's date. Both sides get the same date, so Compare orders them by time
                // alone. Unparsable hour or minute text throws here and lands in the catch, which
                // shows the date-error message, not the time one.
                string st = uxStartTime.uxHourTB.Text + ":" + uxStartTime.uxMinTB.Text;
                string sp = uxStopTime.uxHourTB.Text + ":" + uxStopTime.uxMinTB.Text;
                DateTime startT = Convert.ToDateTime(st);
                DateTime stopT = Convert.ToDateTime(sp);
                int results = DateTime.Compare(stopT, startT);
                if (results < 0)
                {
                    MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");
                    // sender is the time control the handler was attached to, not its inner text
                    // box, so this tells whether the stop or the start field was the one just
                    // left. That field takes the other's hour and minute, which leaves the two
                    // times equal.
                    if (sender == uxStopTime)
                    {
                        // These assignments fire the text-changed notifiers, so listeners see the
                        // correction like any other edit when the tab is visible.
                        uxStopTime.uxHourTB.Text = uxStartTime.uxHourTB.Text;
                        uxStopTime.uxMinTB.Text = uxStartTime.uxMinTB.Text;
                    }
                    else
                    {
                        uxStartTime.uxHourTB.Text = uxStopTime.uxHourTB.Text;
                        uxStartTime.uxMinTB.Text = uxStopTime.uxMinTB.Text;
                    }
                }
            }
            }
            catch
            {
                // Reached when any of the two dates or two times fails to parse; the fields keep
                // whatever was typed.
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
        /// <summary>
        /// The same check as UxStopTime_LostFocus, bound to the second profile's pickers and time
        /// controls with the suffix 1.
        /// </summary>
        private void UxStopTime1_LostFocus(object sender, RoutedEventArgs e)
        {   //判斷是否為同一天
            try
            {
            DateTime stopDate = Convert.ToDateTime(uxStopDate1.Text);
            DateTime startDate = Convert.ToDateTime(uxStartDate1.Text);
            if (stopDate == startDate)
            {   //比較事件時分
                string st = uxStartTime1.uxHourTB.Text + ":" + uxStartTime1.uxMinTB.Text;
                string sp = uxStopTime1.uxHourTB.Text + ":" + uxStopTime1.uxMinTB.Text;
                DateTime startT = Convert.ToDateTime(st);
                DateTime stopT = Convert.ToDateTime(sp);
                // A negative result means the stop time is earlier; zero, for equal times, is
                // accepted.
                int results = DateTime.Compare(stopT, startT);
                if (results < 0)
                {
                    MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");
                    // Comparing sender with this profile's stop control decides which of the pair
                    // is reset.
                    if (sender == uxStopTime1)
                    {
                        uxStopTime1.uxHourTB.Text = uxStartTime1.uxHourTB.Text;
                        uxStopTime1.uxMinTB.Text = uxStartTime1.uxMinTB.Text;
                    }
                    else
                    {
                        uxStartTime1.uxHourTB.Text = uxStopTime1.uxHourTB.Text;
                        uxStartTime1.uxMinTB.Text = uxStopTime1.uxMinTB.Text;
                    }
                }
            }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
        /// <summary>
        /// The same check for the third profile's controls with the suffix 2.
        /// </summary>
        private void UxStopTime2_LostFocus(object sender, RoutedEventArgs e)
        {   //判斷是否為同一天
            try
            {
            DateTime stopDate = Convert.ToDateTime(uxStopDate2.Text);
            DateTime startDate = Convert.ToDateTime(uxStartDate2.Text);
            if (stopDate == startDate)
            {   //比較事件時分
                string st = uxStartTime2.uxHourTB.Text + ":" + uxStartTime2.uxMinTB.Text;
                string sp = uxStopTime2.uxHourTB.Text + ":" + uxStopTime2.uxMinTB.Text;
                DateTime startT = Convert.ToDateTime(st);
                DateTime stopT = Convert.ToDateTime(sp);
                // Only a strictly earlier stop time is corrected.
                int results = DateTime.Compare(stopT, startT);
                if (results < 0)
                {
                    MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");
                    if (sender == uxStopTime2)
                    {
                        uxStopTime2.uxHourTB.Text = uxStartTime2.uxHourTB.Text;
                        uxStopTime2.uxMinTB.Text = uxStartTime2.uxMinTB.Text;
                    }
                    else
                    {
                        uxStartTime2.uxHourTB.Text = uxStopTime2.uxHourTB.Text;
                        uxStartTime2.uxMinTB.Text = uxStopTime2.uxMinTB.Text;
                    }
                }
            }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
        /// <summary>
        /// The same check for the fourth profile's controls with the suffix 3.
        /// </summary>
        private void UxStopTime3_LostFocus(object sender, RoutedEventArgs e)
        {   //判斷是否為同一天
            try
            {
            DateTime stopDate = Convert.ToDateTime(uxStopDate3.Text);
            DateTime startDate = Convert.ToDateTime(uxStartDate3.Text);
            if (stopDate == startDate)
            {   //比較事件時分
                string st = uxStartTime3.uxHourTB.Text + ":" + uxStartTime3.uxMinTB.Text;
                string sp = uxStopTime3.uxHourTB.Text + ":" + uxStopTime3.uxMinTB.Text;
                DateTime startT = Convert.ToDateTime(st);
                DateTime stopT = Convert.ToDateTime(sp);
                // The times are compared only after the dates above parsed and matched.
                int results = DateTime.Compare(stopT, startT);
                if (results < 0)
                {
                    MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");
                    if (sender == uxStopTime3)
                    {
                        uxStopTime3.uxHourTB.Text = uxStartTime3.uxHourTB.Text;
                        uxStopTime3.uxMinTB.Text = uxStartTime3.uxMinTB.Text;
                    }
                    else
                    {
                        uxStartTime3.uxHourTB.Text = uxStopTime3.uxHourTB.Text;
                        uxStartTime3.uxMinTB.Text = uxStopTime3.uxMinTB.Text;
                    }
                }
            }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
        /// <summary>
        /// The same check for the fifth profile's controls with the suffix 4.
        /// </summary>
        private void UxStopTime4_LostFocus(object sender, RoutedEventArgs e)
        {   //判斷是否為同一天
            try
            {
            DateTime stopDate = Convert.ToDateTime(uxStopDate4.Text);
            DateTime startDate = Convert.ToDateTime(uxStartDate4.Text);
            if (stopDate == startDate)
            {   //比較事件時分
                string st = uxStartTime4.uxHourTB.Text + ":" + uxStartTime4.uxMinTB.Text;
                string sp = uxStopTime4.uxHourTB.Text + ":" + uxStopTime4.uxMinTB.Text;
                DateTime startT = Convert.ToDateTime(st);
                DateTime stopT = Convert.ToDateTime(sp);
                int results = DateTime.Compare(stopT, startT);
                if (results < 0)
                {
                    MessageBox.Show("設定時間に誤りがあります。設定時間を再確認してください。");
                    // The field that lost focus is overwritten, so the value the user just typed
                    // is the one replaced.
                    if (sender == uxStopTime4)
                    {
                        uxStopTime4.uxHourTB.Text = uxStartTime4.uxHourTB.Text;
                        uxStopTime4.uxMinTB.Text = uxStartTime4.uxMinTB.Text;
                    }
                    else
                    {
                        uxStartTime4.uxHourTB.Text = uxStopTime4.uxHourTB.Text;
                        uxStartTime4.uxMinTB.Text = uxStopTime4.uxMinTB.Text;
                    }
                }
            }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
        /// <summary>
        /// If the stop date is earlier than the start date, the field that lost focus is set to the
        /// other field's date, which leaves a one-day range. Unparsable text is reported with the
        /// same message instead of throwing.
        /// </summary>
        private void uxStopDate4_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            // a is the stop date and b the start date. Equal values pass, and the comparison uses
            // the full parsed values.
            DateTime a = Convert.ToDateTime(uxStopDate4.Text);
            DateTime b = Convert.ToDateTime(uxStartDate4.Text);
            if (a < b)
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
                if (sender == uxStopDate4)
                {
                    // b.ToString() produces text in the current culture's general format,
                    // including a time part, and the picker is given that text to parse as its
                    // date.
                    uxStopDate4.Text =  b.ToString();
                }
                else
                {
                    uxStartDate4.Text = a.ToString();
                }
            }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
        /// <summary>
        /// The same date-order check for the fourth profile's pickers with the suffix 3. If the
        /// start picker lost focus, it takes the stop date instead.
        /// </summary>
        private void uxStopDate3_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            DateTime a = Convert.ToDateTime(uxStopDate3.Text);
            DateTime b = Convert.ToDateTime(uxStartDate3.Text);
            if (a < b)
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
                if (sender == uxStopDate3)
                {
                    // Setting the text can change the selected date, which fires the
                    // SelectedDateChanged notifier when the tab is shown.
                    uxStopDate3.Text = b.ToString();
                }
                else
                {
                    uxStartDate3.Text = a.ToString();
                }
            }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
        /// <summary>
        /// The same date-order check for the third profile's pickers with the suffix 2.
        /// </summary>
        private void uxStopDate2_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            DateTime a = Convert.ToDateTime(uxStopDate2.Text);
            DateTime b = Convert.ToDateTime(uxStartDate2.Text);
            if (a < b)
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
                if (sender == uxStopDate2)
                {
                    // The stop picker takes the start date, so the range becomes a single day.
                    uxStopDate2.Text = b.ToString();
                }
                else
                {
                    uxStartDate2.Text = a.ToString();
                }
            }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
        /// <summary>
        /// The same date-order check for the second profile's pickers with the suffix 1.
        /// </summary>
        private void uxStopDate1_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            DateTime a = Convert.ToDateTime(uxStopDate1.Text);
            DateTime b = Convert.ToDateTime(uxStartDate1.Text);
            if (a < b)
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
                if (sender == uxStopDate1)
                {
                    uxStopDate1.Text = b.ToString();
                }
                else
                {
                    // The start picker takes the stop date when the start picker was the one left.
                    uxStartDate1.Text = a.ToString();
                }
            }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }

        /// <summary>
        /// This is the first profile's date-order check. Like the other four, unparsable text is
        /// caught here and reported with the same message instead of throwing.
        /// </summary>
        private void uxStopDate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            // Either picker's text failing to parse skips the comparison and goes to the catch
            // below.
            DateTime a = Convert.ToDateTime(uxStopDate.Text);
            DateTime b = Convert.ToDateTime(uxStartDate.Text);
            if (a < b)
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
                if (sender == uxStopDate)
                {
                    uxStopDate.Text = b.ToString();
                }
                else
                {
                    uxStartDate.Text = a.ToString();
                }
            }

            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }



        }
        
        /// <summary>
        /// Notifier for time text. The IsLoaded and IsVisible guard suppresses ChangeValueEvent
        /// while the constructor loads the settings and while the tab is not shown, so only changes
        /// on a visible, loaded tab reach listeners.
        /// </summary>
        private void uxHourTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsLoaded && this.IsVisible)
            {
                // A fresh args object is created for each raise. RoutedEvent must be set before
                // RaiseEvent, which does not accept args without one.
                RoutedEventArgs args = new RoutedEventArgs();
                args.RoutedEvent = Tab_PeakShift.ChangeValueEvent;
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Notifier for date-picker selection changes. These can also fire when the lost-focus
        /// handlers or the loaders rewrite a picker's text to a different date.
        /// </summary>
        private void uxStopDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded && this.IsVisible)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                args.RoutedEvent = Tab_PeakShift.ChangeValueEvent;
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Click on a radio button fires on user interaction, not when IsChecked is set in code, so
        /// the loaders' radio assignments do not reach this handler.
        /// </summary>
        private void uxEverydayRadioBtn_Click(object sender, RoutedEventArgs e)
        {
            if (IsLoaded && this.IsVisible)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                args.RoutedEvent = Tab_PeakShift.ChangeValueEvent;
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Weekday check boxes also notify through Click, so the bulk IsChecked assignments in the
        /// loaders do not raise ChangeValueEvent.
        /// </summary>
        private void uxSundayCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (IsLoaded && this.IsVisible)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                args.RoutedEvent = Tab_PeakShift.ChangeValueEvent;
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Notifier for the switch-level text box of each profile.
        /// </summary>
        private void uxValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsLoaded && this.IsVisible)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                args.RoutedEvent = Tab_PeakShift.ChangeValueEvent;
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Notifier for each profile's name box. Unlike the Click-based handlers, it fires on
        /// programmatic text assignment too when the tab is loaded and visible.
        /// </summary>
        private void uxProfileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsLoaded && this.IsVisible)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                args.RoutedEvent = Tab_PeakShift.ChangeValueEvent;
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Leaves every slider except the one that moved at zero, and shows the page of the moved
        /// slider's profile. Example: moving the third slider (index 2) zeroes indices 0, 1, 3 and
        /// 4, clicks button 2 to show the third page, then raises ChangeValueEvent once.
        /// </summary>
        private void uxFirstProfileSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{   
			// The guard lets LoadingUserSavedSetting set all five sliders during construction
			// without each assignment zeroing the others.
			if (IsLoaded && this.IsVisible){
				Slider nowEvent = sender as Slider;
				int number = 0;
				// This loop relies on uxShiftProfileGrid1 holding only Slider children, in the
				// same order as the buttons in uxShiftProfileGrid, with number as the shared
				// index. Any other child type makes the cast throw.
				foreach (Slider sli in uxShiftProfileGrid1.Children)
				{
					if (sli != nowEvent)
					{
						// The handler is detached around the reset. When the value actually
						// changes, setting Value would otherwise re-enter this method with that
						// slider as sender and zero every other slider, including the one being
						// moved.
						sli.ValueChanged -= uxFirstProfileSlider_ValueChanged;
						sli.Value = 0;
						sli.ValueChanged += uxFirstProfileSlider_ValueChanged;
					}
					else
					{
						Button targetBtn = uxShiftProfileGrid.Children[number] as Button;
						// Passing null for the event args works because btn_Click never reads
						// them.
						btn_Click(targetBtn, null);
					}
					number += 1;
				}
				// Raised once after all the sliders are adjusted, not once for each zeroed slider.
				RoutedEventArgs args = new RoutedEventArgs();
				args.RoutedEvent = Tab_PeakShift.ChangeValueEvent;
				RaiseEvent(args);
			}
		}

		/// <summary>
		/// Makes the clicked button the selected profile by enabling all buttons and then disabling
		/// this one, so the disabled button marks the page on show. The page is found by position:
		/// the button's index in uxShiftProfileGrid picks the child at the same index in
		/// uxPeackAllGrid, whose children must all be Grids.
		/// </summary>
		private void btn_Click(object sender, RoutedEventArgs e)
		{
			Button btn = sender as Button;
			foreach (Button btns in uxShiftProfileGrid.Children)
			{
				btns.IsEnabled = true;
			}
			btn.IsEnabled = false;
			// A sender that is not a child of uxShiftProfileGrid gives IndexOf -1, which is out of
			// range for the collection indexer. The callers pass only that grid's buttons.
			Grid targetPeakShiftGrid = uxPeackAllGrid.Children[uxShiftProfileGrid.Children.IndexOf(btn)] as Grid;
			targetPeakShiftGrid.Visibility =  Visibility.Visible;
			// The target is made visible first, and the loop skips it, so exactly one page is
			// Visible afterwards.
			foreach (Grid peakShiftGrid in uxPeackAllGrid.Children)
			{
				if (peakShiftGrid != targetPeakShiftGrid)
					peakShiftGrid.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Resets the selection to the first profile every time Loaded fires. This overrides the
		/// button enabled states that LoadingUserSavedSetting restored in the constructor.
		/// </summary>
		private void Tab_PeakShift_Loaded(object sender, RoutedEventArgs e)
		{
			foreach (Button btns in uxShiftProfileGrid.Children)
			{
				btns.IsEnabled = true;
			}
			uxFirstProfileBtn.IsEnabled = false;   
			
			//Show first page -----------------
			bool single = false;
			// Each page is hidden, then the single flag lets only the first child in collection
			// order become visible again.
			foreach (Grid grid in uxPeackAllGrid.Children) {
				grid.Visibility = Visibility.Hidden;
				if (!single) {
					grid.Visibility = Visibility.Visible;
					single = true;
				}
			}
		}

		/// <summary>
		/// Saves the values shared across profiles, then calls the five per-profile savers in
		/// order. Each saver has its own try/catch, so a bad date in one profile shows a message
		/// but the later profiles are still saved.
		/// </summary>
		private void ApplyUserChangingSetting()
		{
			//儲存profile設定
			Properties.Settings.Default.Tab_PS_Profile0_Slider = Convert.ToInt32(uxFirstProfileSlider.Value);
			// Convert.ToInt32 rounds a double to the nearest integer, and halves go to the even
			// neighbour. A slider at 2.5 is stored as 2, and one at 3.5 as 4.
			Properties.Settings.Default.Tab_PS_Profile1_Slider = Convert.ToInt32(uxSecondProfileSlider.Value);
			Properties.Settings.Default.Tab_PS_Profile2_Slider = Convert.ToInt32(uxThirdProfileSlider.Value);
			Properties.Settings.Default.Tab_PS_Profile3_Slider = Convert.ToInt32(uxFourProfileSlider.Value);
			Properties.Settings.Default.Tab_PS_Profile4_Slider = Convert.ToInt32(uxFiveProfileSlider.Value);


			// Active stores IsEnabled, and btn_Click disables the button of the profile on show.
			// The profile on show is therefore saved as false and the others as true, and
			// LoadingUserSavedSetting writes these back into IsEnabled.
			Properties.Settings.Default.Tab_PS_Profile0_Active = uxFirstProfileBtn.IsEnabled;
			Properties.Settings.Default.Tab_PS_Profile1_Active = uxSecondProfileBtn.IsEnabled;
			Properties.Settings.Default.Tab_PS_Profile2_Active = uxThirdProfileBtn.IsEnabled;
			Properties.Settings.Default.Tab_PS_Profile3_Active = uxFourProfileBtn.IsEnabled;
			Properties.Settings.Default.Tab_PS_Profile4_Active = uxFiveProfileBtn.IsEnabled;

			// The names are written here and again by each per-profile saver below.
			Properties.Settings.Default.Tab_PS_Profile0_Name = uxProfileName.Text;
			Properties.Settings.Default.Tab_PS_Profile1_Name = uxProfileName1.Text;
			Properties.Settings.Default.Tab_PS_Profile2_Name = uxProfileName2.Text;
			Properties.Settings.Default.Tab_PS_Profile3_Name = uxProfileName3.Text;
			Properties.Settings.Default.Tab_PS_Profile4_Name = uxProfileName4.Text;


			// This Save writes the sliders, button states and names before the per-profile savers
			// run, so they persist even if a profile's date fails to parse.
			Properties.Settings.Default.Save();

			ApplyUserSetting_FirstProfile();
			ApplyUserSetting_SecondProfile();
			ApplyUserSetting_ThirdProfile();
			ApplyUserSetting_FourthProfile();
			ApplyUserSetting_FiveProfile();
		}

		/// <summary>
		/// Copies the first profile's controls into the Profile0 settings. Times are stored exactly
		/// as typed, in "H:M" form with no padding, and LoadUserSavedDefaultSetting_FirstProfile
		/// splits them back on the colon. Any failure along the way, such as unparsable date text
		/// or a radio button with no state, jumps to the catch and shows the date-error message.
		/// </summary>
		private void ApplyUserSetting_FirstProfile() {
            try
            {
                Properties.Settings.Default.Tab_PS_Profile0_Name = uxProfileName.Text;
                string pt = uxStartTime.uxHourTB.Text + ":" + uxStartTime.uxMinTB.Text;
                string st = uxStopTime.uxHourTB.Text + ":" + uxStopTime.uxMinTB.Text;

                // Example: hour box "8" and minute box "05" store "8:05", which loads back as hour
                // 8 and minute 5.
                Properties.Settings.Default.Tab_PS_Profile0_TS_StartTiming = pt;
                Properties.Settings.Default.Tab_PS_Profile0_TS_StopTiming = st;
                Properties.Settings.Default.Tab_PS_Profile0_SwitchACmode = uxSwitchLeval.LevalValue;
                // Unparsable date text throws here, before the Save below. Settings assigned above
                // stay changed in memory and are written by the next Save call, such as the next
                // profile's.
                Properties.Settings.Default.Tab_PS_Profile0_RS_StartDate = Convert.ToDateTime(uxStartDate.Text);
                Properties.Settings.Default.Tab_PS_Profile0_RS_EndDate = Convert.ToDateTime(uxStopDate.Text);
                // IsChecked is a nullable bool, and casting a null value throws
                // InvalidOperationException, which the catch reports.
                Properties.Settings.Default.Tab_PS_Profile0_RS_Everyday = (bool)uxEverydayRadioBtn.IsChecked;
                Properties.Settings.Default.Tab_PS_Profile0_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn.IsChecked;

                Properties.Settings.Default.Save();


                // The weekday mask is rebuilt only in settable-schedule mode. Otherwise the mask
                // saved earlier is left unchanged.
                if (uxSettableRadioBtn.IsChecked == true)
                {
                    // Indices 0 to 6 hold Monday to Sunday, and index 7 holds the everyday radio
                    // button. A new int array starts at zero, so index 7 stays 0 unless the
                    // everyday button is checked.
                    int[] number = new int[8];
                    if (uxMondayCheckBox.IsChecked == true)
                    {
                        number[0] = 1;
                    }
                    else
                    {
                        number[0] = 0;
                    }
                    if (uxTuesdayCheckBox.IsChecked == true)
                    {
                        number[1] = 1;
                    }
                    else
                    {
                        number[1] = 0;
                    }
                    if (uxWednesdayCheckBox.IsChecked == true)
                    {
                        number[2] = 1;
                    }
                    else
                    {
                        number[2] = 0;
                    }
                    if (uxThursdayCheckBox.IsChecked == true)
                    {
                        number[3] = 1;
                    }
                    else
                    {
                        number[3] = 0;
                    }
                    if (uxFridayCheckBox.IsChecked == true)
                    {
                        number[4] = 1;
                    }
                    else
                    {
                        number[4] = 0;
                    }
                    if (uxSaturdayCheckBox.IsChecked == true)
                    {
                        number[5] = 1;
                    }
                    else
                    {
                        number[5] = 0;
                    }
                    if (uxSundayCheckBox.IsChecked == true)
                    {
                        number[6] = 1;
                    }
                    else
                    {
                        number[6] = 0;
                    }
                    if (uxEverydayRadioBtn.IsChecked == true)
                    {
                        number[7] = 1;
                    }

                    // The digits are joined from index 7 down to 0, so index 0 becomes the lowest
                    // binary digit. Example: Monday, Wednesday and Sunday checked, with everyday
                    // unchecked, gives "01000101", which base-2 parsing turns into 64 + 4 + 1 =
                    // 69.
                    string testString = Convert.ToString(number[7]) + Convert.ToString(number[6]) + Convert.ToString(number[5]) + Convert.ToString(number[4]) + Convert.ToString(number[3]) + Convert.ToString(number[2]) + Convert.ToString(number[1]) + Convert.ToString(number[0]);
                    // The string always has eight binary digits, so the result lies between 0 and
                    // 255 and fits an int.
                    int vv = Convert.ToInt32(testString, 2);

                    // The loaders read only bits 0 to 6 of this value, mapping 1 to Monday through
                    // 64 to Sunday.
                    Properties.Settings.Default.Tab_PS_Profile0_RS_WeekSchedule = vv;
                    Properties.Settings.Default.Save();
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
		/// <summary>
		/// The same as ApplyUserSetting_FirstProfile, for the Profile1 settings and the controls
		/// with the suffix 1. After the schedule block it calls Save once more, whatever the mode.
		/// </summary>
		private void ApplyUserSetting_SecondProfile()
		{
            try
            {
                Properties.Settings.Default.Tab_PS_Profile1_Name = uxProfileName1.Text;
            string pt = uxStartTime1.uxHourTB.Text + ":" + uxStartTime1.uxMinTB.Text;
            string st = uxStopTime1.uxHourTB.Text + ":" + uxStopTime1.uxMinTB.Text;

            Properties.Settings.Default.Tab_PS_Profile1_TS_StartTiming = pt;
            Properties.Settings.Default.Tab_PS_Profile1_TS_StopTiming = st;
            Properties.Settings.Default.Tab_PS_Profile1_SwitchACmode = uxSwitchLeval1.LevalValue;
            // A parse failure here skips the rest of this profile, including the mask, and the
            // catch below shows the date-error message.
            Properties.Settings.Default.Tab_PS_Profile1_RS_StartDate = Convert.ToDateTime(uxStartDate1.Text);
            Properties.Settings.Default.Tab_PS_Profile1_RS_EndDate = Convert.ToDateTime(uxStopDate1.Text);
            Properties.Settings.Default.Tab_PS_Profile1_RS_Everyday = (bool)uxEverydayRadioBtn1.IsChecked;
            Properties.Settings.Default.Tab_PS_Profile1_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn1.IsChecked;
            Properties.Settings.Default.Save();

            if (uxSettableRadioBtn1.IsChecked == true)
            {
                int[] number = new int[8];
                if (uxMondayCheckBox1.IsChecked == true)
                {
                    number[0] = 1;
                }
                else
                {
                    number[0] = 0;
                }
                if (uxTuesdayCheckBox1.IsChecked == true)
                {
                    number[1] = 1;
                }
                else
                {
                    number[1] = 0;
                }
                if (uxWednesdayCheckBox1.IsChecked == true)
                {
                    number[2] = 1;
                }
                else
                {
                    number[2] = 0;
                }
                if (uxThursdayCheckBox1.IsChecked == true)
                {
                    number[3] = 1;
                }
                else
                {
                    number[3] = 0;
                }
                if (uxFridayCheckBox1.IsChecked == true)
                {
                    number[4] = 1;
                }
                else
                {
                    number[4] = 0;
                }
                if (uxSaturdayCheckBox1.IsChecked == true)
                {
                    number[5] = 1;
                }
                else
                {
                    number[5] = 0;
                }
                if (uxSundayCheckBox1.IsChecked == true)
                {
                    number[6] = 1;
                }
                else
                {
                    number[6] = 0;
                }
                if (uxEverydayRadioBtn1.IsChecked == true)
                {
                    number[7] = 1;
                }

                // The same bit order as the first profile. Example: only Saturday and Sunday
                // checked gives "01100000", which is 96.
                string testString = Convert.ToString(number[7]) + Convert.ToString(number[6]) + Convert.ToString(number[5]) + Convert.ToString(number[4]) + Convert.ToString(number[3]) + Convert.ToString(number[2]) + Convert.ToString(number[1]) + Convert.ToString(number[0]);
                int vv = Convert.ToInt32(testString, 2);

                Properties.Settings.Default.Tab_PS_Profile1_RS_WeekSchedule = vv;
                Properties.Settings.Default.Save();
            }
            Properties.Settings.Default.Save();
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
		/// <summary>
		/// The same as ApplyUserSetting_FirstProfile, for the Profile2 settings and the controls
		/// with the suffix 2.
		/// </summary>
		private void ApplyUserSetting_ThirdProfile()
		{
            try
            {
                Properties.Settings.Default.Tab_PS_Profile2_Name = uxProfileName2.Text;
                string pt = uxStartTime2.uxHourTB.Text + ":" + uxStartTime2.uxMinTB.Text;
                string st = uxStopTime2.uxHourTB.Text + ":" + uxStopTime2.uxMinTB.Text;

                Properties.Settings.Default.Tab_PS_Profile2_TS_StartTiming = pt;
                Properties.Settings.Default.Tab_PS_Profile2_TS_StopTiming = st;
                Properties.Settings.Default.Tab_PS_Profile2_SwitchACmode = uxSwitchLeval2.LevalValue;
                Properties.Settings.Default.Tab_PS_Profile2_RS_StartDate = Convert.ToDateTime(uxStartDate2.Text);
                Properties.Settings.Default.Tab_PS_Profile2_RS_EndDate = Convert.ToDateTime(uxStopDate2.Text);
                Properties.Settings.Default.Tab_PS_Profile2_RS_Everyday = (bool)uxEverydayRadioBtn2.IsChecked;
                Properties.Settings.Default.Tab_PS_Profile2_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn2.IsChecked;

                Properties.Settings.Default.Save();


                if (uxSettableRadioBtn2.IsChecked == true)
                {
                    int[] number = new int[8];
                    if (uxMondayCheckBox2.IsChecked == true)
                    {
                        number[0] = 1;
                    }
                    else
                    {
                        number[0] = 0;
                    }
                    if (uxTuesdayCheckBox2.IsChecked == true)
                    {
                        number[1] = 1;
                    }
                    else
                    {
                        number[1] = 0;
                    }
                    if (uxWednesdayCheckBox2.IsChecked == true)
                    {
                        number[2] = 1;
                    }
                    else
                    {
                        number[2] = 0;
                    }
                    if (uxThursdayCheckBox2.IsChecked == true)
                    {
                        number[3] = 1;
                    }
                    else
                    {
                        number[3] = 0;
                    }
                    if (uxFridayCheckBox2.IsChecked == true)
                    {
                        number[4] = 1;
                    }
                    else
                    {
                        number[4] = 0;
                    }
                    if (uxSaturdayCheckBox2.IsChecked == true)
                    {
                        number[5] = 1;
                    }
                    else
                    {
                        number[5] = 0;
                    }
                    if (uxSundayCheckBox2.IsChecked == true)
                    {
                        number[6] = 1;
                    }
                    else
                    {
                        number[6] = 0;
                    }
                    if (uxEverydayRadioBtn2.IsChecked == true)
                    {
                        number[7] = 1;
                    }

                    // Example: Monday to Friday checked, everyday unchecked, gives "00011111",
                    // which is 31.
                    string testString = Convert.ToString(number[7]) + Convert.ToString(number[6]) + Convert.ToString(number[5]) + Convert.ToString(number[4]) + Convert.ToString(number[3]) + Convert.ToString(number[2]) + Convert.ToString(number[1]) + Convert.ToString(number[0]);
                    int vv = Convert.ToInt32(testString, 2);

                    Properties.Settings.Default.Tab_PS_Profile2_RS_WeekSchedule = vv;
                    Properties.Settings.Default.Save();
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
        }
		/// <summary>
		/// The same as ApplyUserSetting_FirstProfile, for the Profile3 settings and the controls
		/// with the suffix 3.
		/// </summary>
		private void ApplyUserSetting_FourthProfile()
		{
            try
            {
                Properties.Settings.Default.Tab_PS_Profile3_Name = uxProfileName3.Text;
                string pt = uxStartTime3.uxHourTB.Text + ":" + uxStartTime3.uxMinTB.Text;
                string st = uxStopTime3.uxHourTB.Text + ":" + uxStopTime3.uxMinTB.Text;

                Properties.Settings.Default.Tab_PS_Profile3_TS_StartTiming = pt;
                Properties.Settings.Default.Tab_PS_Profile3_TS_StopTiming = st;
                Properties.Settings.Default.Tab_PS_Profile3_SwitchACmode = uxSwitchLeval3.LevalValue;
                Properties.Settings.Default.Tab_PS_Profile3_RS_StartDate = Convert.ToDateTime(uxStartDate3.Text);
                Properties.Settings.Default.Tab_PS_Profile3_RS_EndDate = Convert.ToDateTime(uxStopDate3.Text);
                Properties.Settings.Default.Tab_PS_Profile3_RS_Everyday = (bool)uxEverydayRadioBtn3.IsChecked;
                Properties.Settings.Default.Tab_PS_Profile3_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn3.IsChecked;

                Properties.Settings.Default.Save();


                if (uxSettableRadioBtn3.IsChecked == true)
                {
                    int[] number = new int[8];
                    if (uxMondayCheckBox3.IsChecked == true)
                    {
                        number[0] = 1;
                    }
                    else
                    {
                        number[0] = 0;
                    }
                    if (uxTuesdayCheckBox3.IsChecked == true)
                    {
                        number[1] = 1;
                    }
                    else
                    {
                        number[1] = 0;
                    }
                    if (uxWednesdayCheckBox3.IsChecked == true)
                    {
                        number[2] = 1;
                    }
                    else
                    {
                        number[2] = 0;
                    }
                    if (uxThursdayCheckBox3.IsChecked == true)
                    {
                        number[3] = 1;
                    }
                    else
                    {
                        number[3] = 0;
                    }
                    if (uxFridayCheckBox3.IsChecked == true)
                    {
                        number[4] = 1;
                    }
                    else
                    {
                        number[4] = 0;
                    }
                    if (uxSaturdayCheckBox3.IsChecked == true)
                    {
                        number[5] = 1;
                    }
                    else
                    {
                        number[5] = 0;
                    }
                    if (uxSundayCheckBox3.IsChecked == true)
                    {
                        number[6] = 1;
                    }
                    else
                    {
                        number[6] = 0;
                    }
                    if (uxEverydayRadioBtn3.IsChecked == true)
                    {
                        number[7] = 1;
                    }

                    // Example: all seven days and the everyday button checked gives "11111111",
                    // which is 255; the loaders ignore the top bit.
                    string testString = Convert.ToString(number[7]) + Convert.ToString(number[6]) + Convert.ToString(number[5]) + Convert.ToString(number[4]) + Convert.ToString(number[3]) + Convert.ToString(number[2]) + Convert.ToString(number[1]) + Convert.ToString(number[0]);
                    int vv = Convert.ToInt32(testString, 2);

                    Properties.Settings.Default.Tab_PS_Profile3_RS_WeekSchedule = vv;
                    Properties.Settings.Default.Save();
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
            
        }
		/// <summary>
		/// The same as ApplyUserSetting_FirstProfile, for the Profile4 settings and the controls
		/// with the suffix 4.
		/// </summary>
		private void ApplyUserSetting_FiveProfile()
		{
            try
            {
                Properties.Settings.Default.Tab_PS_Profile4_Name = uxProfileName4.Text;
                string pt = uxStartTime4.uxHourTB.Text + ":" + uxStartTime4.uxMinTB.Text;
                string st = uxStopTime4.uxHourTB.Text + ":" + uxStopTime4.uxMinTB.Text;

                Properties.Settings.Default.Tab_PS_Profile4_TS_StartTiming = pt;
                Properties.Settings.Default.Tab_PS_Profile4_TS_StopTiming = st;
                Properties.Settings.Default.Tab_PS_Profile4_SwitchACmode = uxSwitchLeval4.LevalValue;
                Properties.Settings.Default.Tab_PS_Profile4_RS_StartDate = Convert.ToDateTime(uxStartDate4.Text);
                Properties.Settings.Default.Tab_PS_Profile4_RS_EndDate = Convert.ToDateTime(uxStopDate4.Text);
                Properties.Settings.Default.Tab_PS_Profile4_RS_Everyday = (bool)uxEverydayRadioBtn4.IsChecked;
                Properties.Settings.Default.Tab_PS_Profile4_RS_WeekSchedule_Checked = (bool)uxSettableRadioBtn4.IsChecked;

                Properties.Settings.Default.Save();


                if (uxSettableRadioBtn4.IsChecked == true)
                {
                    int[] number = new int[8];
                    if (uxMondayCheckBox4.IsChecked == true)
                    {
                        number[0] = 1;
                    }
                    else
                    {
                        number[0] = 0;
                    }
                    if (uxTuesdayCheckBox4.IsChecked == true)
                    {
                        number[1] = 1;
                    }
                    else
                    {
                        number[1] = 0;
                    }
                    if (uxWednesdayCheckBox4.IsChecked == true)
                    {
                        number[2] = 1;
                    }
                    else
                    {
                        number[2] = 0;
                    }
                    if (uxThursdayCheckBox4.IsChecked == true)
                    {
                        number[3] = 1;
                    }
                    else
                    {
                        number[3] = 0;
                    }
                    if (uxFridayCheckBox4.IsChecked == true)
                    {
                        number[4] = 1;
                    }
                    else
                    {
                        number[4] = 0;
                    }
                    if (uxSaturdayCheckBox4.IsChecked == true)
                    {
                        number[5] = 1;
                    }
                    else
                    {
                        number[5] = 0;
                    }
                    if (uxSundayCheckBox4.IsChecked == true)
                    {
                        number[6] = 1;
                    }
                    else
                    {
                        number[6] = 0;
                    }
                    if (uxEverydayRadioBtn4.IsChecked == true)
                    {
                        number[7] = 1;
                    }

                    // Example: no boxes checked gives "00000000", which is 0, and that value
                    // clears all seven boxes on the next load.
                    string testString = Convert.ToString(number[7]) + Convert.ToString(number[6]) + Convert.ToString(number[5]) + Convert.ToString(number[4]) + Convert.ToString(number[3]) + Convert.ToString(number[2]) + Convert.ToString(number[1]) + Convert.ToString(number[0]);
                    int vv = Convert.ToInt32(testString, 2);

                    Properties.Settings.Default.Tab_PS_Profile4_RS_WeekSchedule = vv;
                    Properties.Settings.Default.Save();
                }
            }
            catch
            {
                MessageBox.Show("設定日に誤りがあります。設定日を再確認してください。");
            }
            

        }
		/// <summary>
		/// Restores the shared values, then each profile's details. It is called from the
		/// constructor and whenever IsApplyPowerPlan is set to false. None of the profile loaders
		/// catch exceptions, so a stored time without a colon or with non-numeric parts stops the
		/// reload at that profile and passes the exception to the caller.
		/// </summary>
		private void LoadingUserSavedSetting()
		{
			//-----Slider---------------------
			uxFirstProfileSlider.Value = Properties.Settings.Default.Tab_PS_Profile0_Slider;
			// When this runs while the tab is loaded and visible, each changed slider value runs
			// the slider handler, which zeroes the other sliders. The end state then depends on
			// the order of these assignments.
			uxSecondProfileSlider.Value = Properties.Settings.Default.Tab_PS_Profile1_Slider;
			uxThirdProfileSlider.Value = Properties.Settings.Default.Tab_PS_Profile2_Slider;
			uxFourProfileSlider.Value = Properties.Settings.Default.Tab_PS_Profile3_Slider;
			uxFiveProfileSlider.Value = Properties.Settings.Default.Tab_PS_Profile4_Slider;

			//-----Button----------------------
			uxFirstProfileBtn.IsEnabled = Properties.Settings.Default.Tab_PS_Profile0_Active;
			// Tab_PeakShift_Loaded overrides these IsEnabled values after construction; a reload
			// on an already loaded tab keeps them.
			uxSecondProfileBtn.IsEnabled = Properties.Settings.Default.Tab_PS_Profile1_Active;
			uxThirdProfileBtn.IsEnabled = Properties.Settings.Default.Tab_PS_Profile2_Active;
			uxFourProfileBtn.IsEnabled = Properties.Settings.Default.Tab_PS_Profile3_Active;
			uxFiveProfileBtn.IsEnabled = Properties.Settings.Default.Tab_PS_Profile4_Active;

            //-----命名----------------------
            uxProfileName.Text = Properties.Settings.Default.Tab_PS_Profile0_Name;
			// Each name assignment raises the name notifier when the tab is loaded and visible.
			uxProfileName1.Text = Properties.Settings.Default.Tab_PS_Profile1_Name;
			uxProfileName2.Text = Properties.Settings.Default.Tab_PS_Profile2_Name;
			uxProfileName3.Text = Properties.Settings.Default.Tab_PS_Profile3_Name;
			uxProfileName4.Text = Properties.Settings.Default.Tab_PS_Profile4_Name;
			

			// The five loaders run in profile order. If one throws, the loaders after it do not
			// run.
			LoadUserSavedDefaultSetting_FirstProfile();
			LoadUserSavedDefaultSetting_SecondProfile();
			LoadUserSavedDefaultSetting_ThirdProfile();
			LoadUserSavedDefaultSetting_FourthProfile();
			LoadUserSavedDefaultSetting_FiveProfile();
        }

        /// <summary>
        /// Restores the first profile from the Profile0 settings. Example: a stored start of "8:5"
        /// splits into "8" and "5", giving hour 8 and minute 5. A string with no colon makes the
        /// second index throw IndexOutOfRangeException, and non-numeric parts make int.Parse throw
        /// FormatException; neither is caught here.
        /// </summary>
        private void LoadUserSavedDefaultSetting_FirstProfile()
        {
            string start = Properties.Settings.Default.Tab_PS_Profile0_TS_StartTiming;
            string stop = Properties.Settings.Default.Tab_PS_Profile0_TS_StopTiming;
            string[] first = start.Split(':');
            string[] sec = stop.Split(':');

            uxStartTime.CurrentHour = int.Parse(first[0]);
            uxStartTime.CurrentMin = int.Parse(first[1]);

            uxStopTime.CurrentHour = int.Parse(sec[0]);
            uxStopTime.CurrentMin = int.Parse(sec[1]);

            uxSwitchLeval.LevalValue = Properties.Settings.Default.Tab_PS_Profile0_SwitchACmode;
            // DateTime.ToString uses the current culture's general format, including the time, and
            // the picker is given that text to parse.
            uxStartDate.Text = Properties.Settings.Default.Tab_PS_Profile0_RS_StartDate.ToString();
            uxStopDate.Text = Properties.Settings.Default.Tab_PS_Profile0_RS_EndDate.ToString();
            // When the text read back from a picker equals either literal checked here, that field
            // is replaced with the current date and time. The two literals differ only in field
            // order.
            if (uxStartDate.Text == "1977/12/12"|| uxStartDate.Text == "12/12/1977")
            {
                uxStartDate.Text = DateTime.Now.ToString();
            }
            if (uxStopDate.Text == "1977/12/12" || uxStopDate.Text == "12/12/1977")
            {
                uxStopDate.Text = DateTime.Now.ToString();
            }
            // The two radio states come from separate settings, and the branches below cover
            // settable, everyday and neither. If both read as checked, the settable branch is
            // taken.
            uxEverydayRadioBtn.IsChecked = Properties.Settings.Default.Tab_PS_Profile0_RS_Everyday;
            uxSettableRadioBtn.IsChecked = Properties.Settings.Default.Tab_PS_Profile0_RS_WeekSchedule_Checked;

            if (uxSettableRadioBtn.IsChecked == true)
            {
                // Bit 0 is Monday through bit 6 for Sunday, the order
                // ApplyUserSetting_FirstProfile writes; bit 7 is not read. Example: 69 checks
                // Monday, Wednesday and Sunday and clears the other four.
                int vv = Properties.Settings.Default.Tab_PS_Profile0_RS_WeekSchedule;

                // Each test masks a single bit and compares the result with that bit's value. With
                // 69, the Wednesday test gives 4 and checks the box, while the Tuesday test gives
                // 0 and clears it.
                if ((vv & 0x01) == 1)
                {
                    uxMondayCheckBox.IsChecked = true;
                }
                else
                {
                    uxMondayCheckBox.IsChecked = false;
                }
                if ((vv & 0x02) == 2)
                {
                    uxTuesdayCheckBox.IsChecked = true;
                }
                else
                {
                    uxTuesdayCheckBox.IsChecked = false;
                }
                if ((vv & 0x04) == 4)
                {
                    uxWednesdayCheckBox.IsChecked = true;
                }
                else
                {
                    uxWednesdayCheckBox.IsChecked = false;
                }
                if ((vv & 0x08) == 8)
                {
                    uxThursdayCheckBox.IsChecked = true;
                }
                else
                {
                    uxThursdayCheckBox.IsChecked = false;
                }
                if ((vv & 0x10) == 16)
                {
                    uxFridayCheckBox.IsChecked = true;
                }
                else
                {
                    uxFridayCheckBox.IsChecked = false;
                }
                if ((vv & 0x20) == 32)
                {
                    uxSaturdayCheckBox.IsChecked = true;
                }
                else
                {
                    uxSaturdayCheckBox.IsChecked = false;
                }
                if ((vv & 0x40) == 64)
                {
                    uxSundayCheckBox.IsChecked = true;
                }
                else
                {
                    uxSundayCheckBox.IsChecked = false;
                }
            }
            else if (uxEverydayRadioBtn.IsChecked == true)
            {
                // Everyday mode ticks all seven boxes without reading the stored mask.
                uxMondayCheckBox.IsChecked = true;
                uxTuesdayCheckBox.IsChecked = true;
                uxWednesdayCheckBox.IsChecked = true;
                uxThursdayCheckBox.IsChecked = true;
                uxFridayCheckBox.IsChecked = true;
                uxSaturdayCheckBox.IsChecked = true;
                uxSundayCheckBox.IsChecked = true;
            }
            else if (uxEverydayRadioBtn.IsChecked == false && uxSettableRadioBtn.IsChecked == false)
            {
                // With neither mode, all boxes are cleared. A null IsChecked on either button
                // matches no branch and leaves the boxes as they were.
                uxMondayCheckBox.IsChecked = false;
                uxTuesdayCheckBox.IsChecked = false;
                uxWednesdayCheckBox.IsChecked = false;
                uxThursdayCheckBox.IsChecked = false;
                uxFridayCheckBox.IsChecked = false;
                uxSaturdayCheckBox.IsChecked = false;
                uxSundayCheckBox.IsChecked = false;
            }
        }
        /// <summary>
        /// The same restore as the first profile, from the Profile1 settings into the controls with
        /// the suffix 1, with the same uncaught failures on malformed time text.
        /// </summary>
        private void LoadUserSavedDefaultSetting_SecondProfile()
        {
            string start2 = Properties.Settings.Default.Tab_PS_Profile1_TS_StartTiming;
            string stop2 = Properties.Settings.Default.Tab_PS_Profile1_TS_StopTiming;
            string[] first = start2.Split(':');
            string[] sec = stop2.Split(':');

            // Example: a stored "22:0" sets hour 22 and minute 0.
            uxStartTime1.CurrentHour = int.Parse(first[0]);
            uxStartTime1.CurrentMin = int.Parse(first[1]);

            uxStopTime1.CurrentHour = int.Parse(sec[0]);
            uxStopTime1.CurrentMin = int.Parse(sec[1]);

            uxSwitchLeval1.LevalValue = Properties.Settings.Default.Tab_PS_Profile1_SwitchACmode;
            uxStartDate1.Text = Properties.Settings.Default.Tab_PS_Profile1_RS_StartDate.ToString();
            uxStopDate1.Text = Properties.Settings.Default.Tab_PS_Profile1_RS_EndDate.ToString();
            // The same literal check, replacing the matching picker text with the current date and
            // time.
            if (uxStartDate1.Text == "1977/12/12" || uxStartDate1.Text == "12/12/1977")
            {
                uxStartDate1.Text = DateTime.Now.ToString();
            }
            if (uxStopDate1.Text == "1977/12/12" || uxStopDate1.Text == "12/12/1977")
            {
                uxStopDate1.Text = DateTime.Now.ToString();
            }
            uxEverydayRadioBtn1.IsChecked = Properties.Settings.Default.Tab_PS_Profile1_RS_Everyday;
            uxSettableRadioBtn1.IsChecked = Properties.Settings.Default.Tab_PS_Profile1_RS_WeekSchedule_Checked;

            if (uxSettableRadioBtn1.IsChecked == true)
            {
                // Example: 96 checks Saturday and Sunday and clears Monday to Friday.
                int vv = Properties.Settings.Default.Tab_PS_Profile1_RS_WeekSchedule;

                if ((vv & 0x01) == 1)
                {
                    uxMondayCheckBox1.IsChecked = true;
                }
                else
                {
                    uxMondayCheckBox1.IsChecked = false;
                }
                if ((vv & 0x02) == 2)
                {
                    uxTuesdayCheckBox1.IsChecked = true;
                }
                else
                {
                    uxTuesdayCheckBox1.IsChecked = false;
                }
                if ((vv & 0x04) == 4)
                {
                    uxWednesdayCheckBox1.IsChecked = true;
                }
                else
                {
                    uxWednesdayCheckBox1.IsChecked = false;
                }
                if ((vv & 0x08) == 8)
                {
                    uxThursdayCheckBox1.IsChecked = true;
                }
                else
                {
                    uxThursdayCheckBox1.IsChecked = false;
                }
                if ((vv & 0x10) == 16)
                {
                    uxFridayCheckBox1.IsChecked = true;
                }
                else
                {
                    uxFridayCheckBox1.IsChecked = false;
                }
                if ((vv & 0x20) == 32)
                {
                    uxSaturdayCheckBox1.IsChecked = true;
                }
                else
                {
                    uxSaturdayCheckBox1.IsChecked = false;
                }
                if ((vv & 0x40) == 64)
                {
                    uxSundayCheckBox1.IsChecked = true;
                }
                else
                {
                    uxSundayCheckBox1.IsChecked = false;
                }
            }
            else if (uxEverydayRadioBtn1.IsChecked == true)
            {
                // Everyday mode ticks all seven boxes for this profile.
                uxMondayCheckBox1.IsChecked = true;
                uxTuesdayCheckBox1.IsChecked = true;
                uxWednesdayCheckBox1.IsChecked = true;
                uxThursdayCheckBox1.IsChecked = true;
                uxFridayCheckBox1.IsChecked = true;
                uxSaturdayCheckBox1.IsChecked = true;
                uxSundayCheckBox1.IsChecked = true;
            }
            else if (uxEverydayRadioBtn1.IsChecked == false && uxSettableRadioBtn1.IsChecked == false)
            {
                uxMondayCheckBox1.IsChecked = false;
                uxTuesdayCheckBox1.IsChecked = false;
                uxWednesdayCheckBox1.IsChecked = false;
                uxThursdayCheckBox1.IsChecked = false;
                uxFridayCheckBox1.IsChecked = false;
                uxSaturdayCheckBox1.IsChecked = false;
                uxSundayCheckBox1.IsChecked = false;
            }
        }
        /// <summary>
        /// The same restore, from the Profile2 settings into the controls with the suffix 2.
        /// </summary>
        private void LoadUserSavedDefaultSetting_ThirdProfile()
        {
            string start3 = Properties.Settings.Default.Tab_PS_Profile2_TS_StartTiming;
            string stop3 = Properties.Settings.Default.Tab_PS_Profile2_TS_StopTiming;
            string[] first = start3.Split(':');
            string[] sec = stop3.Split(':');

            uxStartTime2.CurrentHour = int.Parse(first[0]);
            uxStartTime2.CurrentMin = int.Parse(first[1]);

            uxStopTime2.CurrentHour = int.Parse(sec[0]);
            uxStopTime2.CurrentMin = int.Parse(sec[1]);

            uxSwitchLeval2.LevalValue = Properties.Settings.Default.Tab_PS_Profile2_SwitchACmode;
            uxStartDate2.Text = Properties.Settings.Default.Tab_PS_Profile2_RS_StartDate.ToString();
            uxStopDate2.Text = Properties.Settings.Default.Tab_PS_Profile2_RS_EndDate.ToString();
            if (uxStartDate2.Text == "1977/12/12" || uxStartDate2.Text == "12/12/1977")
            {
                uxStartDate2.Text = DateTime.Now.ToString();
            }
            if (uxStopDate2.Text == "1977/12/12" || uxStopDate2.Text == "12/12/1977")
            {
                uxStopDate2.Text = DateTime.Now.ToString();
            }
            uxEverydayRadioBtn2.IsChecked = Properties.Settings.Default.Tab_PS_Profile2_RS_Everyday;
            uxSettableRadioBtn2.IsChecked = Properties.Settings.Default.Tab_PS_Profile2_RS_WeekSchedule_Checked;

            if (uxSettableRadioBtn2.IsChecked == true)
            {
                // Example: 31 checks Monday to Friday and clears Saturday and Sunday.
                int vv = Properties.Settings.Default.Tab_PS_Profile2_RS_WeekSchedule;

                if ((vv & 0x01) == 1)
                {
                    uxMondayCheckBox2.IsChecked = true;
                }
                else
                {
                    uxMondayCheckBox2.IsChecked = false;
                }
                if ((vv & 0x02) == 2)
                {
                    uxTuesdayCheckBox2.IsChecked = true;
                }
                else
                {
                    uxTuesdayCheckBox2.IsChecked = false;
                }
                if ((vv & 0x04) == 4)
                {
                    uxWednesdayCheckBox2.IsChecked = true;
                }
                else
                {
                    uxWednesdayCheckBox2.IsChecked = false;
                }
                if ((vv & 0x08) == 8)
                {
                    uxThursdayCheckBox2.IsChecked = true;
                }
                else
                {
                    uxThursdayCheckBox2.IsChecked = false;
                }
                if ((vv & 0x10) == 16)
                {
                    uxFridayCheckBox2.IsChecked = true;
                }
                else
                {
                    uxFridayCheckBox2.IsChecked = false;
                }
                if ((vv & 0x20) == 32)
                {
                    uxSaturdayCheckBox2.IsChecked = true;
                }
                else
                {
                    uxSaturdayCheckBox2.IsChecked = false;
                }
                if ((vv & 0x40) == 64)
                {
                    uxSundayCheckBox2.IsChecked = true;
                }
                else
                {
                    uxSundayCheckBox2.IsChecked = false;
                }
            }
            else if (uxEverydayRadioBtn2.IsChecked == true)
            {
                // Everyday mode ticks all seven boxes for this profile.
                uxMondayCheckBox2.IsChecked = true;
                uxTuesdayCheckBox2.IsChecked = true;
                uxWednesdayCheckBox2.IsChecked = true;
                uxThursdayCheckBox2.IsChecked = true;
                uxFridayCheckBox2.IsChecked = true;
                uxSaturdayCheckBox2.IsChecked = true;
                uxSundayCheckBox2.IsChecked = true;
            }
            else if (uxEverydayRadioBtn2.IsChecked == false && uxSettableRadioBtn2.IsChecked == false)
            {
                uxMondayCheckBox2.IsChecked = false;
                uxTuesdayCheckBox2.IsChecked = false;
                uxWednesdayCheckBox2.IsChecked = false;
                uxThursdayCheckBox2.IsChecked = false;
                uxFridayCheckBox2.IsChecked = false;
                uxSaturdayCheckBox2.IsChecked = false;
                uxSundayCheckBox2.IsChecked = false;
            }
        }
        /// <summary>
        /// The same restore, from the Profile3 settings into the controls with the suffix 3.
        /// </summary>
        private void LoadUserSavedDefaultSetting_FourthProfile()
        {
            string start4 = Properties.Settings.Default.Tab_PS_Profile3_TS_StartTiming;
            string stop4 = Properties.Settings.Default.Tab_PS_Profile3_TS_StopTiming;
            string[] first = start4.Split(':');
            string[] sec = stop4.Split(':');

            uxStartTime3.CurrentHour = int.Parse(first[0]);
            uxStartTime3.CurrentMin = int.Parse(first[1]);

            uxStopTime3.CurrentHour = int.Parse(sec[0]);
            uxStopTime3.CurrentMin = int.Parse(sec[1]);

            uxSwitchLeval3.LevalValue = Properties.Settings.Default.Tab_PS_Profile3_SwitchACmode;
            uxStartDate3.Text = Properties.Settings.Default.Tab_PS_Profile3_RS_StartDate.ToString();
            uxStopDate3.Text = Properties.Settings.Default.Tab_PS_Profile3_RS_EndDate.ToString();
            if (uxStartDate3.Text == "1977/12/12" || uxStartDate3.Text == "12/12/1977")
            {
                uxStartDate3.Text = DateTime.Now.ToString();
            }
            if (uxStopDate3.Text == "1977/12/12" || uxStopDate3.Text == "12/12/1977")
            {
                uxStopDate3.Text = DateTime.Now.ToString();
            }
            uxEverydayRadioBtn3.IsChecked = Properties.Settings.Default.Tab_PS_Profile3_RS_Everyday;
            uxSettableRadioBtn3.IsChecked = Properties.Settings.Default.Tab_PS_Profile3_RS_WeekSchedule_Checked;

            if (uxSettableRadioBtn3.IsChecked == true)
            {
                // Example: 255 checks all seven days; its top bit is not read.
                int vv = Properties.Settings.Default.Tab_PS_Profile3_RS_WeekSchedule;

                if ((vv & 0x01) == 1)
                {
                    uxMondayCheckBox3.IsChecked = true;
                }
                else
                {
                    uxMondayCheckBox3.IsChecked = false;
                }
                if ((vv & 0x02) == 2)
                {
                    uxTuesdayCheckBox3.IsChecked = true;
                }
                else
                {
                    uxTuesdayCheckBox3.IsChecked = false;
                }
                if ((vv & 0x04) == 4)
                {
                    uxWednesdayCheckBox3.IsChecked = true;
                }
                else
                {
                    uxWednesdayCheckBox3.IsChecked = false;
                }
                if ((vv & 0x08) == 8)
                {
                    uxThursdayCheckBox3.IsChecked = true;
                }
                else
                {
                    uxThursdayCheckBox3.IsChecked = false;
                }
                if ((vv & 0x10) == 16)
                {
                    uxFridayCheckBox3.IsChecked = true;
                }
                else
                {
                    uxFridayCheckBox3.IsChecked = false;
                }
                if ((vv & 0x20) == 32)
                {
                    uxSaturdayCheckBox3.IsChecked = true;
                }
                else
                {
                    uxSaturdayCheckBox3.IsChecked = false;
                }
                if ((vv & 0x40) == 64)
                {
                    uxSundayCheckBox3.IsChecked = true;
                }
                else
                {
                    uxSundayCheckBox3.IsChecked = false;
                }
            }
            else if (uxEverydayRadioBtn3.IsChecked == true)
            {
                // Everyday mode ticks all seven boxes for this profile.
                uxMondayCheckBox3.IsChecked = true;
                uxTuesdayCheckBox3.IsChecked = true;
                uxWednesdayCheckBox3.IsChecked = true;
                uxThursdayCheckBox3.IsChecked = true;
                uxFridayCheckBox3.IsChecked = true;
                uxSaturdayCheckBox3.IsChecked = true;
                uxSundayCheckBox3.IsChecked = true;
            }
            else if (uxEverydayRadioBtn3.IsChecked == false && uxSettableRadioBtn3.IsChecked == false)
            {
                uxMondayCheckBox3.IsChecked = false;
                uxTuesdayCheckBox3.IsChecked = false;
                uxWednesdayCheckBox3.IsChecked = false;
                uxThursdayCheckBox3.IsChecked = false;
                uxFridayCheckBox3.IsChecked = false;
                uxSaturdayCheckBox3.IsChecked = false;
                uxSundayCheckBox3.IsChecked = false;
            }
        }
        /// <summary>
        /// The same restore, from the Profile4 settings into the controls with the suffix 4. It is
        /// the last loader, so it runs only when the four before it completed.
        /// </summary>
        private void LoadUserSavedDefaultSetting_FiveProfile()
        {
            string start5 = Properties.Settings.Default.Tab_PS_Profile4_TS_StartTiming;
            string stop5 = Properties.Settings.Default.Tab_PS_Profile4_TS_StopTiming;
            string[] first = start5.Split(':');
            string[] sec = stop5.Split(':');

            uxStartTime4.CurrentHour = int.Parse(first[0]);
            uxStartTime4.CurrentMin = int.Parse(first[1]);

            uxStopTime4.CurrentHour = int.Parse(sec[0]);
            uxStopTime4.CurrentMin = int.Parse(sec[1]);

            uxSwitchLeval4.LevalValue = Properties.Settings.Default.Tab_PS_Profile4_SwitchACmode;
            uxStartDate4.Text = Properties.Settings.Default.Tab_PS_Profile4_RS_StartDate.ToString();
            uxStopDate4.Text = Properties.Settings.Default.Tab_PS_Profile4_RS_EndDate.ToString();
            if (uxStartDate4.Text == "1977/12/12" || uxStartDate4.Text == "12/12/1977")
            {
                uxStartDate4.Text = DateTime.Now.ToString();
            }
            if (uxStopDate4.Text == "1977/12/12" || uxStopDate4.Text == "12/12/1977")
            {
                uxStopDate4.Text = DateTime.Now.ToString();
            }
            uxEverydayRadioBtn4.IsChecked = Properties.Settings.Default.Tab_PS_Profile4_RS_Everyday;
            uxSettableRadioBtn4.IsChecked = Properties.Settings.Default.Tab_PS_Profile4_RS_WeekSchedule_Checked;

            if (uxSettableRadioBtn4.IsChecked == true){ 
                // Example: 0 clears all seven boxes, the same as neither mode being set.
                int vv = Properties.Settings.Default.Tab_PS_Profile4_RS_WeekSchedule;

                if ((vv & 0x01) == 1)
                {
                    uxMondayCheckBox4.IsChecked = true;
                }
                else
                {
                    uxMondayCheckBox4.IsChecked = false;
                }
                if ((vv & 0x02) == 2)
                {
                    uxTuesdayCheckBox4.IsChecked = true;
                }
                else
                {
                    uxTuesdayCheckBox4.IsChecked = false;
                }
                if ((vv & 0x04) == 4)
                {
                    uxWednesdayCheckBox4.IsChecked = true;
                }
                else
                {
                    uxWednesdayCheckBox4.IsChecked = false;
                }
                if ((vv & 0x08) == 8)
                {
                    uxThursdayCheckBox4.IsChecked = true;
                }
                else
                {
                    uxThursdayCheckBox4.IsChecked = false;
                }
                if ((vv & 0x10) == 16)
                {
                    uxFridayCheckBox4.IsChecked = true;
                }
                else
                {
                    uxFridayCheckBox4.IsChecked = false;
                }
                if ((vv & 0x20) == 32)
                {
                    uxSaturdayCheckBox4.IsChecked = true;
                }
                else
                {
                    uxSaturdayCheckBox4.IsChecked = false;
                }
                if ((vv & 0x40) == 64)
                {
                    uxSundayCheckBox4.IsChecked = true;
                }
                else
                {
                    uxSundayCheckBox4.IsChecked = false;
                }
            }
            else if (uxEverydayRadioBtn4.IsChecked == true)
            {
                // Everyday mode ticks all seven boxes for this profile.
                uxMondayCheckBox4.IsChecked = true;
                uxTuesdayCheckBox4.IsChecked = true;
                uxWednesdayCheckBox4.IsChecked = true;
                uxThursdayCheckBox4.IsChecked = true;
                uxFridayCheckBox4.IsChecked = true;
                uxSaturdayCheckBox4.IsChecked = true;
                uxSundayCheckBox4.IsChecked = true;
            }
            else if (uxEverydayRadioBtn4.IsChecked == false && uxSettableRadioBtn4.IsChecked == false)
            {
                // With neither mode, all seven boxes of this profile are cleared.
                uxMondayCheckBox4.IsChecked = false;
                uxTuesdayCheckBox4.IsChecked = false;
                uxWednesdayCheckBox4.IsChecked = false;
                uxThursdayCheckBox4.IsChecked = false;
                uxFridayCheckBox4.IsChecked = false;
                uxSaturdayCheckBox4.IsChecked = false;
                uxSundayCheckBox4.IsChecked = false;
            }
        }

    }
}
