/*
 * Validates a connection property description by requiring a non-empty DefinitionId before running
 * the base Assert. An empty id is reported through GlobalValidationError and gives false.
 */
using System;
using Qualeto.Types;
using Qualeto.CSCommon.Types;
using Qualeto.Settings.Interfaces;
using static Qualeto.Settings.Properties.Resources;

namespace Qualeto.Settings.Validation
{
    public class PropertyDescriptionValidator : ValidatorBase
    {
        private readonly IConnectionPropertyDescription _propertyDescription;

        public PropertyDescriptionValidator(IConnectionPropertyDescription propertyDescription, string owner = null) : base(owner)
        {
            _propertyDescription = propertyDescription;
        }

        protected override bool GetIsValid()
        {
            return this.SafeValidate(() =>
            {
                bool result;

                // For Guid.Empty, Assert() is never reached, so only the id error is recorded in
                // that case.
                if (_propertyDescription.DefinitionId != System.Guid.Empty)
                {
                    result = Assert();
                }
                else
                {
                    GlobalValidationError(PropertyDescriptionDefinitionIdIsEmptyValidationMessage, false);
                    result = false;
                }

                return result;
            });
        }
    }
}
