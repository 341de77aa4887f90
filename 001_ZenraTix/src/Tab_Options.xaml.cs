/*
 * Shows an options page whose only wired action is a button that calls
 * SettingPowerPlan.ClearValue.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace ZenraTix
{
    /// <summary>
    /// Tab_Options.xaml 的互動邏輯
    /// </summary>
    public partial class Tab_Options : UserControl
    {
        public Tab_Options()
        {
            InitializeComponent();
            uxClearPlanBtn.Click += uxClearPlanBtn_Click;
        }

        /// <summary>
        /// The click passes no data from this page.
        /// </summary>
        private void uxClearPlanBtn_Click(object sender, RoutedEventArgs e)
        {
            SettingPowerPlan.ClearValue();
        }
    }
}
