// Stand-in for Telerik UI for WPF's grid columns: a GridViewColumn is a DataGrid column whose cells
// are built by CreateCellElement; RadGridView tells its columns their Parent and exposes its items
// with a public CollectionChanged.
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView
{
    // The cell a column fills; Content is the cell's content.
    public class GridViewCell
    {
        private readonly DataGridCell _cell;

        public GridViewCell(DataGridCell cell)
        {
            _cell = cell;
        }

        public object Content
        {
            get => _cell.Content;
            set => _cell.Content = value;
        }
    }

    public class DataItemCollection
    {
        private readonly ItemCollection _items;

        public DataItemCollection(ItemCollection items)
        {
            _items = items;
        }

        public int Count => _items.Count;

        public int IndexOf(object item) => _items.IndexOf(item);

        public void Refresh() => _items.Refresh();

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => ((INotifyCollectionChanged)_items).CollectionChanged += value;
            remove => ((INotifyCollectionChanged)_items).CollectionChanged -= value;
        }
    }
}

namespace Telerik.Windows.Controls
{
    public partial class RadGridView
    {
        public RadGridView()
        {
            Columns.CollectionChanged += (sender, e) =>
            {
                if (e.NewItems == null)
                {
                    return;
                }

                foreach (var column in e.NewItems)
                {
                    if (column is GridViewColumn gridViewColumn)
                    {
                        gridViewColumn.Parent = this;
                    }
                }
            };
        }

        public new DataItemCollection Items => new DataItemCollection(base.Items);
    }

    public class GridViewColumn : DataGridColumn
    {
        private RadGridView _parent;

        public GridViewColumn()
        {
            ColumnFilterDescriptor = new ColumnFilterDescriptor(this);
        }

        public IColumnFilterDescriptor ColumnFilterDescriptor { get; }

        public RadGridView Parent
        {
            get => _parent;
            internal set
            {
                _parent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Parent)));
            }
        }

        public virtual FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            return new ContentPresenter { Content = dataItem };
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return CreateCellElement(new GridViewCell(cell), dataItem);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            OnPropertyChanged(new PropertyChangedEventArgs(e.Property.Name));
        }

        // Rebuilds the cells of every row.
        public void UpdateCellElements()
        {
            Parent?.Items.Refresh();
        }
    }
}
