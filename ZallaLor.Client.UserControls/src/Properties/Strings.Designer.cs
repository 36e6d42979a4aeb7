namespace ZallaLor.Client.UserControls {

    /// <summary>
    ///   Strongly-typed resource class for the automation names CustomLocalizationManager gives the grid (Strings.resx).
    /// </summary>
    public class Strings {

        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    resourceMan = new global::System.Resources.ResourceManager("ZallaLor.Client.UserControls.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string nameCancelFilter {
            get {
                return ResourceManager.GetString("nameCancelFilter", Culture);
            }
        }

        public static string nameClearFilter {
            get {
                return ResourceManager.GetString("nameClearFilter", Culture);
            }
        }

        public static string nameClearSort {
            get {
                return ResourceManager.GetString("nameClearSort", Culture);
            }
        }

        public static string nameConfirmDeleteRow {
            get {
                return ResourceManager.GetString("nameConfirmDeleteRow", Culture);
            }
        }

        public static string nameContains {
            get {
                return ResourceManager.GetString("nameContains", Culture);
            }
        }

        public static string nameDeleteRow {
            get {
                return ResourceManager.GetString("nameDeleteRow", Culture);
            }
        }

        public static string nameDoesNotContain {
            get {
                return ResourceManager.GetString("nameDoesNotContain", Culture);
            }
        }

        public static string nameEndsWith {
            get {
                return ResourceManager.GetString("nameEndsWith", Culture);
            }
        }

        public static string nameEqualTo {
            get {
                return ResourceManager.GetString("nameEqualTo", Culture);
            }
        }

        public static string nameFilter {
            get {
                return ResourceManager.GetString("nameFilter", Culture);
            }
        }

        public static string nameGreaterThan {
            get {
                return ResourceManager.GetString("nameGreaterThan", Culture);
            }
        }

        public static string nameGreaterThanOrEqualTo {
            get {
                return ResourceManager.GetString("nameGreaterThanOrEqualTo", Culture);
            }
        }

        public static string nameGroupByThisColumn {
            get {
                return ResourceManager.GetString("nameGroupByThisColumn", Culture);
            }
        }

        public static string nameHideColumn {
            get {
                return ResourceManager.GetString("nameHideColumn", Culture);
            }
        }

        public static string nameIsBetween {
            get {
                return ResourceManager.GetString("nameIsBetween", Culture);
            }
        }

        public static string nameIsEmpty {
            get {
                return ResourceManager.GetString("nameIsEmpty", Culture);
            }
        }

        public static string nameIsNotBetween {
            get {
                return ResourceManager.GetString("nameIsNotBetween", Culture);
            }
        }

        public static string nameIsNotEmpty {
            get {
                return ResourceManager.GetString("nameIsNotEmpty", Culture);
            }
        }

        public static string nameIsNull {
            get {
                return ResourceManager.GetString("nameIsNull", Culture);
            }
        }

        public static string nameLessThan {
            get {
                return ResourceManager.GetString("nameLessThan", Culture);
            }
        }

        public static string nameLessThanOrEqualTo {
            get {
                return ResourceManager.GetString("nameLessThanOrEqualTo", Culture);
            }
        }

        public static string nameMaximize {
            get {
                return ResourceManager.GetString("nameMaximize", Culture);
            }
        }

        public static string nameMinimize {
            get {
                return ResourceManager.GetString("nameMinimize", Culture);
            }
        }

        public static string nameMoveToFirstPage {
            get {
                return ResourceManager.GetString("nameMoveToFirstPage", Culture);
            }
        }

        public static string nameMoveToLastPage {
            get {
                return ResourceManager.GetString("nameMoveToLastPage", Culture);
            }
        }

        public static string nameMoveToNextPage {
            get {
                return ResourceManager.GetString("nameMoveToNextPage", Culture);
            }
        }

        public static string nameMoveToPreviousPage {
            get {
                return ResourceManager.GetString("nameMoveToPreviousPage", Culture);
            }
        }

        public static string nameNewRow {
            get {
                return ResourceManager.GetString("nameNewRow", Culture);
            }
        }

        public static string nameNotEqualTo {
            get {
                return ResourceManager.GetString("nameNotEqualTo", Culture);
            }
        }

        public static string nameReorderColumnsDescription {
            get {
                return ResourceManager.GetString("nameReorderColumnsDescription", Culture);
            }
        }

        public static string nameSearchGridViewRowText {
            get {
                return ResourceManager.GetString("nameSearchGridViewRowText", Culture);
            }
        }

        public static string nameSearchIconToolTip {
            get {
                return ResourceManager.GetString("nameSearchIconToolTip", Culture);
            }
        }

        public static string nameSelectColumns {
            get {
                return ResourceManager.GetString("nameSelectColumns", Culture);
            }
        }

        public static string nameShowColumn {
            get {
                return ResourceManager.GetString("nameShowColumn", Culture);
            }
        }

        public static string nameShowFilterEditor {
            get {
                return ResourceManager.GetString("nameShowFilterEditor", Culture);
            }
        }

        public static string nameSortAscending {
            get {
                return ResourceManager.GetString("nameSortAscending", Culture);
            }
        }

        public static string nameSortDescending {
            get {
                return ResourceManager.GetString("nameSortDescending", Culture);
            }
        }

        public static string nameStartsWith {
            get {
                return ResourceManager.GetString("nameStartsWith", Culture);
            }
        }

        public static string namepagerItemsCountFormat {
            get {
                return ResourceManager.GetString("namepagerItemsCountFormat", Culture);
            }
        }

        public static string messageLoadDocumentFailed {
            get {
                return ResourceManager.GetString("messageLoadDocumentFailed", Culture);
            }
        }

        public static string Documents {
            get {
                return ResourceManager.GetString("Documents", Culture);
            }
        }

        public static string UploadingTitle {
            get {
                return ResourceManager.GetString("UploadingTitle", Culture);
            }
        }

        public static string UploadedTitle {
            get {
                return ResourceManager.GetString("UploadedTitle", Culture);
            }
        }

        public static string CompositionsUploading {
            get {
                return ResourceManager.GetString("CompositionsUploading", Culture);
            }
        }

        public static string CompositionsUploaded {
            get {
                return ResourceManager.GetString("CompositionsUploaded", Culture);
            }
        }

        public static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", Culture);
            }
        }
    }
}
