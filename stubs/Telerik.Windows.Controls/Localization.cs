// Stand-in for Telerik UI for WPF's localization: LocalizationManager.Manager answers GetString from
// GetStringOverride, else from the grid's built-in English texts, else with the key itself.
using System.Collections.Generic;

namespace Telerik.Windows.Controls
{
    public class LocalizationManager
    {
        private static LocalizationManager _manager = new LocalizationManager();

        public static LocalizationManager Manager
        {
            get => _manager;
            set => _manager = value ?? new LocalizationManager();
        }

        public static string GetString(string key)
        {
            return Manager.GetStringOverride(key) ?? key;
        }

        public virtual string GetStringOverride(string key)
        {
            return key != null && RadGridViewLocalizationResources.Texts.TryGetValue(key, out var text) ? text : null;
        }
    }

    // The built-in grid texts by key.
    public static class RadGridViewLocalizationResources
    {
        public const string GridViewClearFilter = "Clear filter";
        public const string GridViewClearSort = "Clear sort";
        public const string GridViewDeleteRow = "Delete row";
        public const string GridViewDeleteRowConfirmation = "Delete row confirmation";
        public const string GridViewFilterDialogCommandCancel = "Filter dialog command cancel";
        public const string GridViewGroupByThisColumn = "Group by this column";
        public const string GridViewHideColumn = "Hide column";
        public const string GridViewMaximize = "Maximize";
        public const string GridViewMinimize = "Minimize";
        public const string GridViewMoveToFirstPage = "Move to first page";
        public const string GridViewMoveToLastPage = "Move to last page";
        public const string GridViewMoveToNextPage = "Move to next page";
        public const string GridViewMoveToPreviousPage = "Move to previous page";
        public const string GridViewNewRowText = "New row text";
        public const string GridViewReorderColumnsDescription = "Reorder columns description";
        public const string GridViewSearchIconToolTip = "Search icon tool tip";
        public const string GridViewSelectColumns = "Select columns";
        public const string GridViewShowColumn = "Show column";
        public const string GridViewShowFilterEditor = "Show filter editor";
        public const string GridViewShowFilterMenuItem = "Show filter menu item";
        public const string GridViewSortAscending = "Sort ascending";
        public const string GridViewSortDescending = "Sort descending";
        public const string PagerItemsCountFormat = "Pager items count format";
        public const string SearchGridViewRowText = "Search row text";

        internal static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { nameof(GridViewClearFilter), GridViewClearFilter },
            { nameof(GridViewClearSort), GridViewClearSort },
            { nameof(GridViewDeleteRow), GridViewDeleteRow },
            { nameof(GridViewDeleteRowConfirmation), GridViewDeleteRowConfirmation },
            { nameof(GridViewFilterDialogCommandCancel), GridViewFilterDialogCommandCancel },
            { nameof(GridViewGroupByThisColumn), GridViewGroupByThisColumn },
            { nameof(GridViewHideColumn), GridViewHideColumn },
            { nameof(GridViewMaximize), GridViewMaximize },
            { nameof(GridViewMinimize), GridViewMinimize },
            { nameof(GridViewMoveToFirstPage), GridViewMoveToFirstPage },
            { nameof(GridViewMoveToLastPage), GridViewMoveToLastPage },
            { nameof(GridViewMoveToNextPage), GridViewMoveToNextPage },
            { nameof(GridViewMoveToPreviousPage), GridViewMoveToPreviousPage },
            { nameof(GridViewNewRowText), GridViewNewRowText },
            { nameof(GridViewReorderColumnsDescription), GridViewReorderColumnsDescription },
            { nameof(GridViewSearchIconToolTip), GridViewSearchIconToolTip },
            { nameof(GridViewSelectColumns), GridViewSelectColumns },
            { nameof(GridViewShowColumn), GridViewShowColumn },
            { nameof(GridViewShowFilterEditor), GridViewShowFilterEditor },
            { nameof(GridViewShowFilterMenuItem), GridViewShowFilterMenuItem },
            { nameof(GridViewSortAscending), GridViewSortAscending },
            { nameof(GridViewSortDescending), GridViewSortDescending },
            { nameof(PagerItemsCountFormat), PagerItemsCountFormat },
            { nameof(SearchGridViewRowText), SearchGridViewRowText },
        };
    }
}
