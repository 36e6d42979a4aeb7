using Telerik.Windows.Controls;
using ZallaLor.Client.UserControls.Helpers;
using Xunit;

namespace ZallaLor.Client.UserControls.Tests
{
    public class CustomLocalizationManagerTests
    {
        /// <summary>
        /// Installed as Telerik's manager, it names the grid's parts from the product's strings, matches the
        /// delete confirmation only under the joined key, and leaves every other key to Telerik (which gives the key back).
        /// </summary>
        [Fact]
        public void GridTextsComeFromTheProductStringsAndTheRestFromTelerik()
        {
            var previous = LocalizationManager.Manager;
            LocalizationManager.Manager = new CustomLocalizationManager();
            try
            {
                Assert.Equal(Strings.nameNewRow, LocalizationManager.GetString(nameof(RadGridViewLocalizationResources.GridViewNewRowText)));
                Assert.Equal(Strings.nameConfirmDeleteRow, LocalizationManager.GetString(
                    nameof(RadGridViewLocalizationResources.GridViewDeleteRow) + nameof(RadGridViewLocalizationResources.GridViewDeleteRowConfirmation)));
                Assert.Equal("GridViewUnknownText", LocalizationManager.GetString("GridViewUnknownText"));
            }
            finally
            {
                LocalizationManager.Manager = previous;
            }
        }
    }
}
