/*
 * A Caliburn.Micro screen carrying a settable capture-pack update response object.
 */
using Caliburn.Micro;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.UserControls.Interfaces
{
    public interface IUpdateAvailableScreen : IScreen
    {
        JsonCapturePackUpdateResponse UpdateInformation { get; set; }
    }
}
