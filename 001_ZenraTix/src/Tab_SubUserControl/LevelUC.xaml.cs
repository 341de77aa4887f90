/*
 * Lets the user enter a percentage shown as digits plus '%', either by typing or with buttons that
 * step by 10 within MinValue to MaxValue (0 to 60 unless set). Characters are filtered as they
 * arrive, and clamping to the range happens only when the box loses focus. levalValue caches the
 * last accepted number, and the focus handlers, the buttons and the LevalValue property all read
 * or write it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;

namespace ZenraTix.Tab_SubUserControl
{
    /// <summary>
    /// Interaction logic for LevelUC.xaml
    /// </summary>
    public partial class LevelUC : UserControl
    {
        /// <summary>
        /// Last number taken from or written to the box; it is put back when the box is left empty.
        /// </summary>
        private int levalValue = 0;
        private int maxValue = 60;
        private int minValue = 0;
        #region property
        public int MaxValue
        {
            get => maxValue; set
            {
                maxValue = value;
            }
        }
        public int MinValue
        {
            get => minValue; set
            {
                minValue = value;
            }
        }
        public int LevalValue
        {
            get
            {
                // The '%' suffix is stripped before parsing, so a box holding only '%' counts as
                // empty and the cached value is returned.
                if (string.IsNullOrWhiteSpace(uxValueTextBox.Text.Replace("%", "")))
                {
                    return levalValue;
                }
                else
                {
                    string text = uxValueTextBox.Text.Replace("%", "");
                    levalValue = int.Parse(text);
                    return levalValue;
                }
            } set
            {
                levalValue = value;
                // Padded to at least two digits plus '%', e.g. 5 becomes "05%" and 100 stays
                // "100%".
                uxValueTextBox.Text = levalValue.ToString("00") + "%";

            }
        }
        #endregion
        public LevelUC()
        {
            InitializeComponent();
            this.uxValueTextBox.PreviewKeyDown += UxValueTextBox_PreviewKeyDown;
            this.uxValueTextBox.TextChanged += UxValueTextBox_TextChanged;
            this.uxValueTextBox.GotFocus += UxValueTextBox_GotFocus;
            this.uxValueTextBox.LostFocus += UxValueTextBox_LostFocus;
            this.uxDownBtn.Click += UxDownBtn_Click;
            this.uxUPBtn.Click += UxUPBtn_Click;
        }

        private void UxValueTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(uxValueTextBox.Text.Replace("%", "")))
            {
                uxValueTextBox.Text = levalValue.ToString("00") + "%";
            }
            else
            {
                string text = uxValueTextBox.Text.Replace("%", "");
                levalValue = int.Parse(text);
                // Clamp to the range, e.g. "75%" with MaxValue 60 becomes "60%".
                if (levalValue < minValue)
                {
                    levalValue = minValue;
                }
                if (levalValue > maxValue)
                {
                    levalValue = maxValue;
                }
                uxValueTextBox.Text = levalValue.ToString("00") + "%";
            }

        }

        private void UxValueTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            string text = uxValueTextBox.Text.Replace("%", "");

            // Captures the value shown on entry so LostFocus can put it back if the user clears
            // the box.
            levalValue = int.Parse(text);
        }

        private void UxValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            var ARemovedList = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(ARemovedList, 0);
            var offset = ARemovedList[0].Offset;
            // Only insertions are checked; a non-numeric insertion is cut out again at its offset
            // and the caret is placed there.
            if (0 < ARemovedList[0].AddedLength)
            {
                double i = 0;
                string text = uxValueTextBox.Text.Replace("%", "");
                if (!double.TryParse(text, out i))
                {
                    textBox.Text = textBox.Text.Remove(offset, ARemovedList[0].AddedLength);
                    textBox.Select(offset, 0);
                }
                else
                {
                    int value = int.Parse(text);

                    // The length limit counts the '%' sign, so at most three digits fit ("100%").
                    // The second test drops a digit whose value could not reach MinValue even with
                    // one more digit: with MinValue 30, typing 2 gives 20 < 30 and it is removed.
                    if ((textBox.Text.Length) > 4 || value * 10 < minValue)
                    {
                        textBox.Text = textBox.Text.Remove(offset, 1);
                        textBox.Select(offset, 0);
                    }
                }

            }
        }

        /// <summary>
        /// The two numeric ranges are the top-row and keypad digit keys of the WPF Key enum; every
        /// other key apart from Back and Delete is marked handled.
        /// </summary>
        private void UxValueTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //當非數字0~9以及backspace、delete時，不會輸入
            if (((int)e.Key < 34 || (int)e.Key > 43) && ((int)e.Key < 74 || (int)e.Key > 83) && e.Key != Key.Back && e.Key != Key.Delete)
            {
                e.Handled = true;
            }
        }

        private void UxUPBtn_Click(object sender, RoutedEventArgs e)
        {
            // A step of 10 that would leave the range is ignored rather than clamped, so 55 with
            // MaxValue 60 stays 55.
            if((levalValue + 10) > maxValue)
            {
            }
            else
            {
                uxValueTextBox.Text = (levalValue + 10).ToString("00") + "%";
                levalValue = (levalValue + 10);
            }
        }

        private void UxDownBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same rule downward: 5 with MinValue 0 stays 5.
            if ((levalValue - 10) < minValue)
            {
            }
            else
            {
                uxValueTextBox.Text = (levalValue - 10).ToString("00") + "%";
                levalValue = (levalValue -10);
            }
        }

    }
}
