using Qualeto.CSCommon.Types.Interfaces;
using Qualeto.Types;



namespace Qualeto.CSCommon.Types
{

    /// <summary>
    ///  Base class to validate status property of a class.
    /// </summary>
    public class StatusValidatorBase : ValidatorBase
    {
        #region Fields

        private readonly IStatus _status;

        #endregion

        #region Constructor

        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="status">Status property to validate.</param>
        /// <param name="owner">Optional. Owner name displayed in the error message.</param>
        public StatusValidatorBase(IStatus status, string owner = null) : base(owner)
        {
            _status = status;
        }

        #endregion

        #region Private properties
        
        private bool IsStatusValid
        {
            get
            {
                // The status is read once, so the null check and the error below see the same
                // value.
                bool? value = _status.Status;

                if (!value.HasValue)
                {
                    // The error goes in under the fixed key "STATUS" and the required-type error
                    // key.
                    AddValidationError("STATUS", true, Constants.RequiredTypeErrorKey);
                    return false;
                }

                return true;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        ///  Checks the status without clearing the errors collected so far.
        /// </summary>
        protected bool CheckStatus()
        {
            return IsStatusValid && IsRequiredTypeValid(_status.Status, "STATUS");
        }

        #endregion

        #region Public methods

        protected override bool GetIsValid()
        {
            // Errors are cleared first; when the status is null, short-circuiting skips the second
            // check, so only one error is recorded.
            return DoValidation(() =>
                   IsStatusValid && IsRequiredTypeValid(_status.Status, "STATUS"));
        }

        #endregion
    }
}
