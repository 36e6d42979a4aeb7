using Qualeto.Types;

namespace Qualeto.Settings.Sql.Exceptions
{
    /// <summary>
    /// SQL implementation of the connections base exception. Used to indicate connection validation errors.
    /// </summary>
    public class SqlConnectionsValidationFailedException : SqlSettingsBaseException
    {
        private readonly IValidationErrors _validationErrors;
        
        public SqlConnectionsValidationFailedException(IValidationErrors validationErrors)
        {
            _validationErrors = validationErrors;
        }

        /// <summary>
        /// Gets the validation errors.
        /// </summary>
        public IValidationErrors ValidationErrors { 
            get { return _validationErrors; }
        }

    }
}
