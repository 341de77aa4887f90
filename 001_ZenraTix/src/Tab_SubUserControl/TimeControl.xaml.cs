/*
 * Edits a time of day in two boxes, hours 00–23 and minutes 00–59, sharing one pair of up/down
 * buttons. The key filter and the focus handlers are shared by both boxes and tell them apart by
 * comparing the sender; GotFocus records in isFocusHourControl which box the buttons act on and
 * caches its value. The TextChanged handlers reject non-digits and out-of-range numbers as they
 * are typed, LostFocus pads to two digits, and the CurrentHour and CurrentMin properties parse the
 * text and write it back padded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenraTix.Tab_SubUserControl
{
    /// <summary>
    /// Interaction logic for TimeControl.xaml
    /// </summary>
    public partial class TimeControl : UserControl
    {
        /// <summary>
        /// Which box the up/down buttons change; it starts on hours until the minutes box takes
        /// focus.
        /// </summary>
        bool isFocusHourControl = true;
        /// <summary>
        /// Cached values from the last GotFocus or property set, used when a box is empty.
        /// </summary>
        int currentHour = 0;
        int currentMin= 0;
        #region property
        public int CurrentHour
        {
            get
            {
                if (string.IsNullOrEmpty(uxHourTB.Text))
                {
                    return currentHour;
                }
                else
                {
                    currentHour = int.Parse(uxHourTB.Text);
                    // Writing the text back pads it, e.g. "7" becomes "07".
                    uxHourTB.Text = currentHour.ToString("00");
                    return currentHour;
                }
            }
            set
            {
                currentHour = value;
                uxHourTB.Text = currentHour.ToString("00");
            }
        }
        public int CurrentMin
        {
            get
            {
                if (string.IsNullOrEmpty(uxMinTB.Text))
                {
                    return currentMin;
                }
                else
                {
                    int value = int.Parse(uxMinTB.Text);
                    if (value < 0)
                    {
                        value = 59;
                    }
                    currentMin = value;
                    uxMinTB.Text = value.ToString("00");
                    return currentMin;
                }
            }
            set
            {
                currentMin = value;
                uxMinTB.Text = currentMin.ToString("00");
            }
        }
        #endregion
        public TimeControl()
        {
            InitializeComponent();
            this.uxHourTB.PreviewKeyDown += UxHourTB_PreviewKeyDown;
            this.uxHourTB.TextChanged += UxHourTB_TextChanged;
            this.uxHourTB.GotFocus += UxHourTB_GotFocus;
            this.uxHourTB.LostFocus += UxHourTB_LostFocus;

            // The minutes box reuses the hour handlers for keys and focus; only its TextChanged
            // check differs, because of its 59 limit.
            this.uxMinTB.PreviewKeyDown += UxHourTB_PreviewKeyDown;
            this.uxMinTB.TextChanged += UxMinTB_TextChanged;
            this.uxMinTB.GotFocus += UxHourTB_GotFocus;
            this.uxMinTB.LostFocus += UxHourTB_LostFocus;


            this.uxDownBtn.Click += UxDownBtn_Click;
            this.uxUPBtn.Click += UxUPBtn_Click;
        }

        private void UxUPBtn_Click(object sender, RoutedEventArgs e)
        {
            // Acts on the box that last had focus and reads its text rather than the cache, so a
            // typed value is stepped even before focus leaves the box.
            if(isFocusHourControl)
            {
                if(string.IsNullOrEmpty(uxHourTB.Text))
                {
                    uxHourTB.Text = ((currentHour +1) %24).ToString("00");
                }
                else
                {
                   // Modulo wraps forward, e.g. 23 + 1 gives 0, shown as "00".
                   int atime =( int.Parse(uxHourTB.Text) + 1) % 24;
                    uxHourTB.Text = atime.ToString("00");
                }
            }
            else
            {
                if (string.IsNullOrEmpty(uxMinTB.Text))
                {
                    uxMinTB.Text = ((currentMin + 1) % 60).ToString("00");
                }
                else
                {
                    int aMin = (int.Parse(uxMinTB.Text)+1)%60;
                    uxMinTB.Text = aMin.ToString("00");

                }
            }
        }

        private void UxDownBtn_Click(object sender, RoutedEventArgs e)
        {
            if (isFocusHourControl)
            {
                if(string.IsNullOrEmpty(uxHourTB.Text))
                {
                    int hour = (currentHour - 1) % 24;
                    if (hour < 0)
                    {
                        uxHourTB.Text = "23";
                    }
                }
                else
                {
                    // C# % keeps the sign of the dividend, so 0 - 1 gives -1 rather than 23, and
                    // the negative case is mapped to 23 explicitly.
                    int atime = (int.Parse(uxHourTB.Text) - 1) % 24;
                    if (atime < 0)
                    {
                        atime = 23;
                    }
                    uxHourTB.Text = atime.ToString("00");
                }
            }
            else
            {
                if (string.IsNullOrEmpty(uxMinTB.Text))
                {

                    int Min = (currentMin -1) % 60;
                    if (Min < 0)
                    {
                        uxMinTB.Text = "59";
                    }
                }
                else
                {
                    // Same wrap for minutes: 00 steps down to 59.
                    int aMin = (int.Parse(uxMinTB.Text) - 1) % 60;
                    if(aMin < 0)
                    {
                        aMin = 59;
                    }
                    uxMinTB.Text = aMin.ToString("00");
                }
            }
        }

        private void UxHourTB_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == uxHourTB)
            {
                isFocusHourControl = true;
                // Parses the text on focus so the cache matches what was shown; LostFocus restores
                // this value if the box is then cleared.
                currentHour = int.Parse(uxHourTB.Text);
            }
            else
            {
                isFocusHourControl = false;
                currentMin = int.Parse(uxMinTB.Text);
            }
        }

        /// <summary>
        /// Shared by both boxes: an empty box gets its cached value back, and any other text is
        /// padded to two digits, e.g. "5" becomes "05".
        /// </summary>
        private void UxHourTB_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text))
            {
                if (textBox == uxHourTB)
                {
                    uxHourTB.Text = currentHour.ToString("00");
                }
                else
                {
                    uxMinTB.Text = currentMin.ToString("00");
                }
            }
            else
            {
                int value = int.Parse(textBox.Text);
                textBox.Text = value.ToString("00");
            }
        }

        private void UxMinTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            var ARemovedList = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(ARemovedList, 0);
            var offset = ARemovedList[0].Offset;
            // Only insertions are checked; non-numeric text is cut out at the insertion point and
            // the caret is put back there.
            if (0<ARemovedList[0].AddedLength)
            {
                double i = 0;
                if (!double.TryParse(textBox.Text, out i))
                {
                    textBox.Text = textBox.Text.Remove(offset, ARemovedList[0].AddedLength);
                    textBox.Select(offset, 0);
                    return;
                }
                int value = int.Parse(textBox.Text);
                // A value over 59 or a third digit removes the one character at the insertion
                // offset, e.g. typing 7 after "6" gives "67" and the 7 is dropped.
                if ((value > 59) || (textBox.Text.Length > 2))
                {
                    textBox.Text = textBox.Text.Remove(offset, 1);
                    textBox.Select(offset, 0);
                }
            }
        }

        private void UxHourTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            var ARemovedList = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(ARemovedList, 0);
            var offset = ARemovedList[0].Offset;
            if (0 < ARemovedList[0].AddedLength)
            {
                double i = 0;
                if (!double.TryParse(textBox.Text, out i))
                {
                    textBox.Text = textBox.Text.Remove(offset, ARemovedList[0].AddedLength);
                    textBox.Select(offset, 0);
                    return;
                }
                int value = int.Parse(textBox.Text);
                // Hours use 23 as the limit: typing 5 after "2" gives "25" and the 5 is dropped,
                // while "23" is kept.
                if ((value > 23) || (textBox.Text.Length > 2))
                {
                    textBox.Text = textBox.Text.Remove(offset, 1);
                    textBox.Select(offset, 0);
                }
            }
        }

        /// <summary>
        /// Shared key filter for both boxes; the numeric ranges are the top-row and keypad digit
        /// keys of the WPF Key enum, and every other key except Back and Delete is marked handled.
        /// </summary>
        private void UxHourTB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //當非數字0~9以及backspace、delete時，不會輸入

            if (((int)e.Key < 34 || (int)e.Key > 43) && ((int)e.Key < 74 || (int)e.Key > 83) && e.Key != Key.Back && e.Key != Key.Delete)
            {
                e.Handled = true;
            }
        }
    }
}
