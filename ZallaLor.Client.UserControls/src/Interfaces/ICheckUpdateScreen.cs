/*
 * Caliburn.Micro screen holding software update details and whether downloading is allowed.
 */
using Caliburn.Micro;
using Ubunye.Licensing.Types;

namespace ZallaLor.Client.UserControls.Interfaces
{
    public interface ICheckUpdateScreen : IScreen
    {
        SoftwareUpdateInformation UpdateInformation { get; set; }
        bool AllowDownload { get; set; }
    }
}
