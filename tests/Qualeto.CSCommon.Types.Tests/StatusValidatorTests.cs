/*
 * Checks StatusValidatorBase against a minimal IStatus: an unset Status fails under the path
 * Order/STATUS with the required-type key, and setting it, even to false, makes the same validator
 * pass.
 */
using System.Linq;
using Qualeto.CSCommon.Types;
using Qualeto.CSCommon.Types.Interfaces;
using Qualeto.Types;
using Xunit;

namespace Qualeto.CSCommon.Types.Tests
{
    public class StatusValidatorTests
    {
        private sealed class Switch : IStatus
        {
            public bool? Status { get; set; }
        }

        [Fact]
        public void MissingStatusIsReportedUnderTheOwnerAndASetOnePasses()
        {
            var item = new Switch();
            var validator = new StatusValidatorBase(item, "Order");

            Assert.False(validator.IsValid);
            var error = validator.ValidationErrors.Errors.Single();
            Assert.Equal("Order/STATUS", error.Property);
            Assert.Equal(Constants.RequiredTypeErrorKey, error.ErrorMessage);

            // The validator is not rebuilt, so IsValid and the error list follow the item's
            // current value.
            item.Status = false;
            Assert.True(validator.IsValid);
            Assert.Empty(validator.ValidationErrors.Errors);
        }
    }
}
