/*
 * Supplies the application's own strings for RadGridView localization keys by matching the
 * requested key in a switch and returning a Strings resource; any key not matched goes to the base
 * LocalizationManager. Most keys are built with nameof from RadGridViewLocalizationResources, so
 * they follow the resource member names at compile time, while a further group is matched as
 * literal strings.
 */
using Qualeto.Types;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// To modify the Microsoft Windows Automation property Name of controls derived from Telerik, we override the default
    /// localization manager. When the resource is unknown the given resource name is returned, avoiding
    /// an unnecessary 'Could not find a resource with the key '...' in the LocalizationManager.MessageNotFoundBehavior'. 
    /// The resource manager should not be used to find baseclass or telerik names.
    public class CustomLocalizationManager : LocalizationManager
    {
        /// <summary>
        /// Telerik calls this with a resource key and shows the returned text; each case returns at
        /// once, so the first match decides.
        /// </summary>
        public override string GetStringOverride(string key)
        {
            // A switch over string constants; supporting another key means adding a case here that
            // returns a Strings member.
            switch (key)
            {
                // nameof yields only the member name, for example "GridViewNewRowText", so a key
                // equal to that name returns Strings.nameNewRow.
                case nameof(RadGridViewLocalizationResources.GridViewNewRowText):
                    return Strings.nameNewRow;
                case nameof(RadGridViewLocalizationResources.GridViewDeleteRow):
                    return Strings.nameDeleteRow;
                // A compound key made of two member names joined, "GridViewDeleteRow" followed by
                // "GridViewDeleteRowConfirmation", matched as one string and distinct from the
                // plain GridViewDeleteRow key above.
                case nameof(RadGridViewLocalizationResources.GridViewDeleteRow) + nameof(RadGridViewLocalizationResources.GridViewDeleteRowConfirmation):
                    return Strings.nameConfirmDeleteRow;
                case nameof(RadGridViewLocalizationResources.GridViewMaximize):
                    return Strings.nameMaximize;
                case nameof(RadGridViewLocalizationResources.GridViewMinimize):
                    return Strings.nameMinimize;
                case nameof(RadGridViewLocalizationResources.GridViewSortAscending):
                    return Strings.nameSortAscending;
                case nameof(RadGridViewLocalizationResources.GridViewSortDescending):
                    return Strings.nameSortDescending;
                case nameof(RadGridViewLocalizationResources.GridViewClearSort):
                    return Strings.nameClearSort;
                case nameof(RadGridViewLocalizationResources.GridViewGroupByThisColumn):
                    return Strings.nameGroupByThisColumn;
                case nameof(RadGridViewLocalizationResources.GridViewMoveToFirstPage):
                    return Strings.nameMoveToFirstPage;
                case nameof(RadGridViewLocalizationResources.GridViewMoveToLastPage):
                    return Strings.nameMoveToLastPage;
                case nameof(RadGridViewLocalizationResources.GridViewMoveToNextPage):
                    return Strings.nameMoveToNextPage;
                case nameof(RadGridViewLocalizationResources.GridViewMoveToPreviousPage):
                    return Strings.nameMoveToPreviousPage;
                case nameof(RadGridViewLocalizationResources.GridViewShowFilterEditor):
                    return Strings.nameShowFilterEditor;
                // The filter menu item key returns the shorter nameFilter resource.
                case nameof(RadGridViewLocalizationResources.GridViewShowFilterMenuItem):
                    return Strings.nameFilter;
                case nameof(RadGridViewLocalizationResources.GridViewClearFilter):
                    return Strings.nameClearFilter;
                // Cancel in the filter dialog maps to a resource for cancelling the filter rather
                // than a general cancel text.
                case nameof(RadGridViewLocalizationResources.GridViewFilterDialogCommandCancel):
                    return Strings.nameCancelFilter;
                case nameof(RadGridViewLocalizationResources.GridViewHideColumn):
                    return Strings.nameHideColumn;
                case nameof(RadGridViewLocalizationResources.GridViewShowColumn):
                    return Strings.nameShowColumn;
                case nameof(RadGridViewLocalizationResources.GridViewSelectColumns):
                    return Strings.nameSelectColumns;
                case nameof(RadGridViewLocalizationResources.GridViewReorderColumnsDescription):
                    return Strings.nameReorderColumnsDescription;
                case nameof(RadGridViewLocalizationResources.GridViewSearchIconToolTip):
                    return Strings.nameSearchIconToolTip;
                case nameof(RadGridViewLocalizationResources.PagerItemsCountFormat):
                    return Strings.namepagerItemsCountFormat;
                case nameof(RadGridViewLocalizationResources.SearchGridViewRowText):
                    return Strings.nameSearchGridViewRowText;
                // From here the keys are literal strings rather than nameof expressions, so
                // renaming a Telerik resource member does not change them; a string switch
                // compares ordinally, so the requested key must match exactly, including case.
                case "17130734722":
                    return Strings.nameStartsWith;
                case "16953612693":
                    return Strings.nameEndsWith;
                case "17156061486":
                    return Strings.nameContains;
                case "14693165612":
                    return Strings.nameDoesNotContain;
                case "1761587722":
                    return Strings.nameEqualTo;
                case "20951301062":
                    return Strings.nameNotEqualTo;
                case "18938807980":
                    return Strings.nameGreaterThan;
                case "18404935188":
                    return Strings.nameLessThan;
                case "18670413871":
                    return Strings.nameGreaterThanOrEqualTo;
                case "18694291437":
                    return Strings.nameLessThanOrEqualTo;
                case "18202497428":
                    return Strings.nameLessThan;
                case "21174542869":
                    return Strings.nameIsBetween;
                case "20897833540":
                    return Strings.nameIsNotBetween;
                case "17423556255":
                    return Strings.nameIsEmpty;
                case "17138002371":
                    return Strings.nameIsNotEmpty;
                case "19080826971":
                    return Strings.nameIsNull;
            }
            // Reached for every key not listed above, including a null key, since no case constant
            // matches null; the base manager's lookup then decides the text.
            return base.GetStringOverride(key);
        }
    }
}
