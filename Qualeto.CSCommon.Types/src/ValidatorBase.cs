/*
 * Collects validation errors into one error collection, keyed by property name and prefixed with
 * the owner name when one is given. Subclasses override GetIsValid and usually wrap their checks
 * in DoValidation, which clears the errors of the previous run before the checks add new ones.
 * Every read of IsValid, Validate or GetValidationError's underlying check reruns that validation,
 * so read the errors after validating. Child validators are run through Validate(ValidatorBase) or
 * IsBooleanValid, and their errors are copied into this collection only when they fail. ToString
 * renders the collected errors as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Qualeto.CSCommon.Types.Interfaces;
using Qualeto.Types;



namespace Qualeto.CSCommon.Types
{
    /// <summary>
    ///  A base class to validate an interface.
    /// </summary>
    public class ValidatorBase : IValidator
    {
        #region Fields

        /// <summary>
        /// Prefix for every property key added through AddValidationError; null or empty means keys
        /// are stored unprefixed.
        /// </summary>
        private readonly string _owner;
        private readonly IValidationErrors _validationErrors;

        #endregion

        #region Private properties

        protected string Owner => _owner;

        #endregion

        #region Protected constructor

        /// <summary>
        /// Each instance owns a fresh error collection that is reused across validation runs.
        /// </summary>
        public ValidatorBase(string owner = null)
        {
            _owner = owner;
            _validationErrors = new ValidationErrors();
        }

        #endregion

        #region Public methods

        /// <summary>
        ///  Copies the validation errors of another validation object.
        /// </summary>
        /// <param name="validationErrors">Validation errors to be appended.</param>
        public void CopyValidationErrors(IValidationErrors validationErrors)
        {
            // Errors are appended unchanged, so a child's keys keep the child's own owner prefix
            // and do not get this owner's prefix.
            foreach (IValidationError validationError in validationErrors?.Errors)
            {
                _validationErrors?.Add(validationError);
            }
        }

        /// <summary>
        ///  Runs the validation and returns whether it passed.
        /// </summary>
        public bool Validate()
        {
            // Reruns GetIsValid, which clears and rebuilds the collected errors.
            return IsValid;
        }

        /// <summary>
        ///  Gets the collected validation errors as text, one "property:=&gt;message" line each.
        /// </summary>
        public string GetValidationError()
        {
            // Returns the text from the ToString property, not object.ToString.
            return ToString;
        }
      
        #endregion

        #region Protected methods

        protected void AddValidationError(string property, string errorMessage)
        {
            if (String.IsNullOrEmpty(_owner)) 
            {
                _validationErrors?.Add(property, errorMessage);
            }
            else
            {
                _validationErrors?.Add(_owner + "/" + property, errorMessage);
            }
        }

        /// <summary>
        /// The key becomes the property and errorKey the message; for example, owner "Order" and
        /// key "STATUS" store the error under "Order/STATUS".
        /// </summary>
        protected void AddValidationError(string translationKey, bool doTranslation, string errorKey)
        {
            string property = translationKey;
            string errorMessage = errorKey;
            
            if (String.IsNullOrEmpty(_owner))
            {
                _validationErrors?.Add(property, errorMessage);
            }
            else
            {
                _validationErrors?.Add(_owner + "/" + property, errorMessage);
            }
        }

        /// <summary>
        /// A null value records RequiredTypeErrorKey for the key and fails; any present value
        /// passes.
        /// </summary>
        protected bool IsRequiredTypeValid<T>(T? value, string translationKey, bool doTranslation = true) where T : struct
        {
            if (value == null)
            {
                AddValidationError(translationKey, doTranslation, Constants.RequiredTypeErrorKey);
                return false;
            }

            return true;
        }

        protected bool IsRequiredStringValid(string value, string translationKey, bool doTranslation = true)
        {
            if (String.IsNullOrEmpty(value))
            {
                AddValidationError(translationKey, doTranslation, Constants.RequiredTypeErrorKey);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// The callback gets the error key on failure and an empty string on success, so a
        /// per-property error shown elsewhere is reset once the value is filled in.
        /// </summary>
        protected bool IsRequiredStringValidSetError(string value, string translationKey, Action<string> setPropertyError, bool doTranslation = true)
        {
            if (!IsRequiredStringValid(value, translationKey, doTranslation))
            {
                setPropertyError?.Invoke(Constants.RequiredTypeErrorKey);
                return false;
            }

            setPropertyError?.Invoke(String.Empty);
            return true;
        }

        protected bool IsRequiredTypeValidSetError<T>(T? value, string translationKey, Action<string> setPropertyError, bool doTranslation = true) where T : struct
        {
            if (!IsRequiredTypeValid(value, translationKey, doTranslation))
            {
                setPropertyError?.Invoke(Constants.RequiredTypeErrorKey);
                return false;
            }

            setPropertyError?.Invoke(String.Empty);
            return true;
        }

        protected bool IsRequiredObjectValid(object anObject, string translationKey, bool doTranslation = true)
        {
            if (anObject == null)
            {
                AddValidationError(translationKey, doTranslation, Constants.RequiredObjectErrorKey);
                return false;
            }

            return true;
        }

        protected bool IsRequiredObjectValidSetError(object anObject, string translationKey, Action<string> setPropertyError, bool doTranslation = true)
        {
            if (!IsRequiredObjectValid(anObject, translationKey, doTranslation))
            {
                setPropertyError?.Invoke(Constants.RequiredObjectErrorKey);
                return false;
            }

            // As in the other SetError helpers, success resets the property error to an empty
            // string, so an earlier object error goes away.
            setPropertyError?.Invoke(String.Empty);
            return true;
        }

		/// <summary>
		/// An empty collection passes. Because &amp;&amp; short-circuits inside Aggregate, once an
		/// element fails, no validator is built or run for later elements. For example, with A
		/// valid, B invalid and C, getValidator(C) is never called, and only B's errors are copied.
		/// </summary>
		protected bool Validate(IEnumerable<IInterface> collection, Func<IInterface, ValidatorBase> getValidator)
        {
            if (!collection.Any())
            {
                return true;
            }

            return (collection.Aggregate(true, (current, element) => 
                current && Validate(getValidator(element))));
        }

        /// <summary>
        /// Only elements whose Status is true are validated; null or false statuses are skipped.
        /// The same short-circuit as the overload above applies.
        /// </summary>
        protected bool Validate(IEnumerable<IStatus> collection, Func<IStatus, ValidatorBase> getValidator)
        {
            if (!collection.Any())
            {
                return true;
            }

            return (collection
                .Where(element => element.Status.HasValue && element.Status.Value)
                    .Aggregate(true, (current, element) =>
                        current && Validate(getValidator(element))));
        }

        /// <summary>
        /// Reading the child's IsValid runs the child's own validation; its errors are copied here
        /// only when it fails.
        /// </summary>
        protected bool Validate(ValidatorBase validator)
        {
            bool isValid = validator.IsValid;

            if (!isValid)
            {
                CopyValidationErrors(validator.ValidationErrors);
            }

            return isValid;
        }

        /// <summary>
        /// Clearing first keeps errors from an earlier run from piling up; errors added or copied
        /// during validate stay in the collection.
        /// </summary>
        protected bool DoValidation(Func<bool> validate)
        {
            _validationErrors?.Clear();
            return validate();
        }

        /// <summary>
        ///  Like DoValidation, but an exception thrown by the validation is recorded as an error.
        /// </summary>
        protected bool SafeValidate(Func<bool> validate)
        {
            // If validate throws, errors added before the throw remain, and the exception message
            // is added under the owner key.
            try
            {
                return DoValidation(validate);
            }
            catch (Exception exception)
            {
                GlobalValidationError(exception.Message, false);
                return false;
            }
        }

        /// <summary>
        ///  Records the message when the value is missing.
        /// </summary>
        protected bool Assert(object value, string errorMessage)
        {
            if (value == null)
            {
                GlobalValidationError(errorMessage, false);
                return false;
            }

            return true;
        }

        /// <summary>
        ///  Returns true while no validation error has been recorded.
        /// </summary>
        protected bool Assert()
        {
            // True when nothing has been recorded since the last clear.
            return _validationErrors == null || _validationErrors.Errors.Count == 0;
        }

        /// <summary>
        ///  Records an error that concerns the validated object as a whole, under the owner's name.
        /// </summary>
        protected void GlobalValidationError(string errorMessage, bool doTranslation)
        {
            // With no owner, the error is stored under an empty key.
            _validationErrors?.Add(_owner ?? String.Empty, errorMessage);
        }

        #endregion

        #region Protected virtual methods

        /// <summary>
        /// Default for subclasses with nothing to check: it clears the errors and passes.
        /// </summary>
        virtual protected bool GetIsValid()
        {
            return DoValidation(() => true);
        }

        /// <summary>
        /// Same result and copying behaviour as Validate(ValidatorBase).
        /// </summary>
        protected bool IsBooleanValid(ValidatorBase validator)
        {
            if (!validator.IsValid)
            {
                CopyValidationErrors(validator.ValidationErrors);
                return false;
            }

            return true;
        }

        #endregion

        #region IValidator interface

        /// <summary>
        ///  Gets a value indicating if alle the properties are valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
               // Each read runs the validation again, with the side effect of clearing and
               // refilling the errors.
               return GetIsValid();
                 
            }
        }

        /// <summary>
        /// Exposes this instance's own collection, which the next validation run clears.
        /// </summary>
        public IValidationErrors ValidationErrors => (_validationErrors);

        public string ToString
        {
            get
            {
                // An absent collection renders as an empty string.
                if (_validationErrors == null)
                {
                    return "";
                }

                StringBuilder buffer = new StringBuilder();

                foreach (IValidationError validationError in _validationErrors.Errors)
                {
                    // Each error becomes one line, for example "Order/STATUS:=>" followed by the
                    // message and a line break.
                    buffer.AppendLine(validationError.Property + ":=>" +
                        validationError.ErrorMessage);
                }

                return buffer.ToString();
            }
        }

        #endregion
    }
}
