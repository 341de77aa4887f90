/*
 * Contract exposing a read-write IsApplyPowerPlan flag and a ChangeValueEvent routed notification.
 */
using System.Windows;

namespace ZenraTix
{
    interface Tab_BasicInterface
    {
        bool IsApplyPowerPlan { get; set; }
        event RoutedEventHandler ChangeValueEvent;
    }
}
