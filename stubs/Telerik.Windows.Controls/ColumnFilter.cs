// Stand-in for Telerik UI for WPF's column filtering: each grid column has a filter descriptor whose
// first field filter (Contains, optionally case-sensitive) tests the value of the column's member
// (its SortMemberPath); the grid shows the rows that pass every active column filter. Changes apply
// when notifications resume.
using System;
using System.Linq;
using Telerik.Windows.Data;

namespace Telerik.Windows.Data
{
    public enum FilterOperator
    {
        Contains
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class FilterDescriptor
    {
        public FilterOperator Operator { get; set; }

        public object Value { get; set; }

        public bool IsCaseSensitive { get; set; } = true;

        internal bool IsActive => Value != null;

        internal bool Matches(object memberValue)
        {
            var text = memberValue?.ToString() ?? string.Empty;
            return text.IndexOf(Value.ToString(), IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    public class FieldFilterDescriptor
    {
        public FilterDescriptor Filter1 { get; } = new FilterDescriptor();
    }

    public interface IColumnFilterDescriptor
    {
        FieldFilterDescriptor FieldFilter { get; }

        void SuspendNotifications();

        void ResumeNotifications();

        void Clear();
    }

    internal class ColumnFilterDescriptor : IColumnFilterDescriptor
    {
        private readonly GridViewColumn _column;
        private int _suspended;

        public ColumnFilterDescriptor(GridViewColumn column)
        {
            _column = column;
        }

        public FieldFilterDescriptor FieldFilter { get; private set; } = new FieldFilterDescriptor();

        public bool IsActive => FieldFilter.Filter1.IsActive;

        public void SuspendNotifications() => _suspended++;

        public void ResumeNotifications()
        {
            if (_suspended > 0 && --_suspended == 0)
            {
                _column.Parent?.ApplyColumnFilters();
            }
        }

        public void Clear()
        {
            FieldFilter = new FieldFilterDescriptor();
            if (_suspended == 0)
            {
                _column.Parent?.ApplyColumnFilters();
            }
        }

        internal bool Matches(object item)
        {
            var path = _column.SortMemberPath;
            var value = string.IsNullOrEmpty(path) ? item : item?.GetType().GetProperty(path)?.GetValue(item, null);
            return FieldFilter.Filter1.Matches(value);
        }
    }
}

namespace Telerik.Windows.Controls
{
    public partial class RadGridView
    {
        internal void ApplyColumnFilters()
        {
            var active = Columns.OfType<GridViewColumn>().Select(column => (Telerik.Windows.Controls.GridView.ColumnFilterDescriptor)column.ColumnFilterDescriptor)
                .Where(descriptor => descriptor.IsActive).ToList();
            base.Items.Filter = active.Count == 0 ? (Predicate<object>)null : item => active.All(descriptor => descriptor.Matches(item));
        }
    }
}
