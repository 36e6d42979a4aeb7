/*
 * Grid column that shows each row's one-based position, such as "#3" for the third item. When
 * items are removed from the grid's collection, the cells are refreshed so the remaining numbers
 * close the gap.
 */
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Specialized;
using System.Windows.Media.TextFormatting;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class RowNumberGridViewColumn : Telerik.Windows.Controls.GridViewColumn
    {
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            // Reuses a TextBlock that is already in the cell instead of creating a new one.
            TextBlock gridCell = (cell.Content as TextBlock ?? new TextBlock());
            gridCell.Text = "#" + (Parent.Items.IndexOf(dataItem) + 1);
            gridCell.Margin = new Thickness(18, 2, 2, 2);
            return gridCell;
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Changes to Parent itself are skipped. Every other property change adds a handler, as
            // long as the parent and its items exist.
            if (args.PropertyName == "Parent") return;
            if (Parent is { } && Parent.Items is { })
                Parent.Items.CollectionChanged += (s, e) => 
                {
                    if (e.Action == NotifyCollectionChangedAction.Remove)
                        UpdateCellElements();
                };
        }
    }
}
