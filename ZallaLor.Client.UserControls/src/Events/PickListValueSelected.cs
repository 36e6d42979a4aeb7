namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when a picklist value has been selected.
    /// </summary>
    public class PicklistValueSelected
    {
        private readonly string picklistGuid;
        private readonly int index;

        public string PicklistGuid => picklistGuid;

        public int Index => index;

        /// <summary>
        /// The index refers to the selected entry within the pick list that picklistGuid
        /// identifies.
        /// </summary>
        public PicklistValueSelected(string picklistGuid, int index)
        {
            this.picklistGuid = picklistGuid;
            this.index = index;
        }
    }
}
