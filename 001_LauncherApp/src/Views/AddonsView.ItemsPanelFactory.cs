/*
 * Builds UniformGrid panels with a fixed column count for AddonsView item lists; the four- and
 * three-column builders both call one helper that sets Columns at template priority.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using System;

namespace Launcher.App.Views;

public sealed partial class AddonsView : UserControl
{
    private static class ItemsPanelFactory
    {
        public static Panel BuildFourColumnPanel()
        {
            return BuildUniformGrid(4);
        }

        public static Panel BuildThreeColumnPanel()
        {
            return BuildUniformGrid(3);
        }

        private static UniformGrid BuildUniformGrid(int columns)
        {
            var panel = new UniformGrid();
            panel.BeginInit();
            // Template priority sits below local values, so a Columns value set directly on the
            // panel later overrides this one.
            panel.SetValue(UniformGrid.ColumnsProperty, columns, BindingPriority.Template);
            panel.EndInit();
            return panel;
        }
    }
}
