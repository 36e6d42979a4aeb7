/*
 * Handles startup for the desktop client's main view model: signing the user in, restoring the
 * docking layout and saved selections, and opening the camera window. checkToShowLogin signs in
 * either with the concurrent session's settings and id or with the credentials typed on the
 * authentication screen. It retries until a login succeeds or validation or an empty password
 * stops it, and it always publishes an event when it ends. BootstrapDesktopClientMainViewModel
 * prepares the view and its layout, then either loads questions and calls FinishQuestions or, if
 * the view is not ready, publishes a wait event.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Qualeto.ConcurrentLicense.Dto;
using Caliburn.Micro;
using Braravik.Engine.Standard;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// Returns true once a login response reports success. Returns false when the
        /// authentication check fails or the password is empty. Which path runs depends on whether
        /// the concurrent session settings and id are both present.
        /// </summary>
        private async Task<bool> checkToShowLogin()
        {
            try
            {
                // Settings are refreshed when there is no session yet or the current one is still
                // valid under the info settings; a session that exists but is invalid leaves them
                // as they are.
                if (string.IsNullOrEmpty(SessionContext.GetSession())
                    || BooleanAnd.IsSessionValid(SessionContext.GetSession(), SettingsReader.GetSettingsValue(InfoSettingsSource.GetInfoSettings(_infoSettings))))
                    SettingsUpdater.UpdateSettings(SettingsReader.GetSettingsValue(InfoSettingsSource.GetInfoSettings(_infoSettings)));

                LoginResponse responseResult;

                // If either the concurrent session settings or its id is missing, only username
                // and password login is used.
                if (string.IsNullOrEmpty(ConcurrentSessionAccessor.GetConcurrentSessionSettings(_concurrentSessionSettings))
                    || string.IsNullOrEmpty(ConcurrentSessionChecker.GetConcurrentSessionId(_concurrentSessionSettings)))
                {
                    // With a username, a non-empty converted password and no pending login, the
                    // credentials already on the screen are sent first, without validating them.
                    if (!string.IsNullOrEmpty(_authenticationScreen.UserName)
                        && !string.IsNullOrEmpty(PasswordConverter.ConvertPassword(_authenticationScreen.Password))
                        && !LoginStateReader.IsLoginPending((LoginViewModel)_authenticationScreen))
                    {
                        responseResult = await LoginTaskFactory.StartLogin(LoginRequestBuilder.BuildLoginRequest(_authenticationScreen.UserName, PasswordConverter.ConvertPassword(_authenticationScreen.Password)));

                        // On each failure the error is logged, though a null response is not, and
                        // the authentication screen is validated again before the new credentials
                        // are sent. The loop exits only on success or by returning false.
                        while (responseResult == null || !LoginResponseChecker.IsSuccessful(responseResult))
                        {
                            if (responseResult != null)
                                Logger2.LogError("Login Error", ExceptionFormatter.FormatException(responseResult), null, null);

                            if (!AuthenticationValidator.ValidateAuthentication(_authenticationScreen, false, true, false))
                                return false;

                            if (string.IsNullOrEmpty(_authenticationScreen.Password.AsPlainText()))
                                return false;

                            responseResult = await LoginTaskFactory.StartLogin(LoginRequestBuilder.BuildLoginRequest(_authenticationScreen.UserName, PasswordConverter.ConvertPassword(_authenticationScreen.Password)));
                        }

                        return true;
                    }

                    // With no usable credentials on screen, validation runs before the first
                    // attempt.
                    if (!AuthenticationValidator.ValidateAuthentication(_authenticationScreen, false, true, false))
                        return false;

                    if (string.IsNullOrEmpty(_authenticationScreen.Password?.AsPlainText()))
                        return false;

                    responseResult = await LoginTaskFactory.StartLogin(LoginRequestBuilder.BuildLoginRequest(_authenticationScreen.UserName, PasswordConverter.ConvertPassword(_authenticationScreen.Password)));

                    while (responseResult == null || !LoginResponseChecker.IsSuccessful(responseResult))
                    {
                        if (responseResult != null)
                            Logger2.LogError("Login Error", ExceptionFormatter.FormatException(responseResult), null, null);

                        if (!AuthenticationValidator.ValidateAuthentication(_authenticationScreen, false, true, false))
                            return false;

                        responseResult = await LoginTaskFactory.StartLogin(LoginRequestBuilder.BuildLoginRequest(_authenticationScreen.UserName, PasswordConverter.ConvertPassword(_authenticationScreen.Password)));
                    }

                    return true;
                }

                // With a concurrent session, its settings and id are sent as the login pair when
                // the screen has no username, no password or a pending login; otherwise the typed
                // credentials are sent.
                if (string.IsNullOrEmpty(_authenticationScreen.UserName)
                    || _authenticationScreen.Password == null
                    || LoginStateReader.IsLoginPending((LoginViewModel)_authenticationScreen))
                    responseResult = await LoginTaskFactory.StartLogin(LoginRequestBuilder.BuildLoginRequest(ConcurrentSessionAccessor.GetConcurrentSessionSettings(_concurrentSessionSettings), ConcurrentSessionChecker.GetConcurrentSessionId(_concurrentSessionSettings)));
                else
                    responseResult = await LoginTaskFactory.StartLogin(LoginRequestBuilder.BuildLoginRequest(_authenticationScreen.UserName, PasswordConverter.ConvertPassword(_authenticationScreen.Password)));

                while (responseResult == null || !LoginResponseChecker.IsSuccessful(responseResult))
                {
                    if (responseResult != null)
                        Logger2.LogError("Login Error", ExceptionFormatter.FormatException(responseResult), null, null);

                    if (!AuthenticationValidator.ValidateAuthentication(_authenticationScreen, false, true, false))
                        return false;

                    // In this loop a null password also returns false, not only an empty one.
                    if (_authenticationScreen.Password == null || string.IsNullOrEmpty(_authenticationScreen.Password.AsPlainText()))
                        return false;

                    responseResult = await LoginTaskFactory.StartLogin(LoginRequestBuilder.BuildLoginRequest(_authenticationScreen.UserName, PasswordConverter.ConvertPassword(_authenticationScreen.Password)));
                }

                return true;
            }
            finally
            {
                // Runs on every exit, including returns from inside the loops and thrown
                // exceptions, so listeners always receive the event built with false.
                await EventPublisherFactory.CreatePublishAction(_eventAggregator, EventArgsFactory.CreateEventArgs(false));
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and the preview display may finish
        /// after control has returned to them.
        /// </summary>
        private async void InitializeDock()
        {
            // Assigns a static field, so the thread count reaches every user of DocumentProcessor,
            // not only this view model.
            DocumentProcessor.noOfThreads = _qualetoTemplatesSettings.NoOfThreads;

            // Falls back to the first configured profile; with no profiles at all, the selection
            // becomes null.
            SelectedQualetoProfile =
                GetCurrentProfile()
                ?? _profilesSettings.QualetoProfiles.FirstOrDefault();

            // Fills in a template only when none is selected. string.Equals is ordinal and
            // case-sensitive, so "Default" does not match "default", and when nothing matches the
            // selection stays null.
            if (!string.IsNullOrEmpty(_selectedTemplateName)
                        && SelectedQualetoTemplate == null
                        && _userFilesForDefaultTemplate.Any())
                SelectedQualetoTemplate =
                    _userFilesForDefaultTemplate.FirstOrDefault(
                        x =>
                            string.Equals(x.TemplateName, _selectedTemplateName));

            // Thumbnails are refreshed only after the preview image has been displayed.
            if (_lastPreviewImageVm != null)
            {
                await DisplayImageViewAsync(_lastPreviewImageVm);
                RefreshCompositionThumbnails();
            }
        }

        /// <summary>
        /// Any view that is not a FrameworkElement ends setup before anything is done.
        /// </summary>
        private async void BootstrapDesktopClientMainViewModel(object view)
        {
            var helpers = view as FrameworkElement;
            if (helpers == null)
            {
                return;
            }

            ElementLayoutInitializer.InitializeElement(helpers);
            // The layout is loaded from the path GetLayoutPath returns and then saved back to it.
            LoadDock(GetLayoutPath());
            SaveLayout(GetLayoutPath());
            DocumentManagerBinder2.BindDocumentManager(_documentManager, view as UserControl);
            // Set to null if the view has no element named MainDock or that element is not a
            // RadDocking.
            _dock = helpers.FindName("MainDock") as Telerik.Windows.Controls.RadDocking;

            if (!System.IO.File.Exists(ExecutionContextProvider.GetLayoutPath()))
            {
                // The flag is true only while the default layout loads, and the finally block
                // clears it even if loading throws.
                _savingDefaultLayout = true;
                try
                {
                    LoadDefaultLayout(ExecutionContextProvider.GetLayoutPath());
                }
                finally
                {
                    _savingDefaultLayout = false;
                }
            }

            // When the view is not ready, a wait event is published, and questions are neither
            // loaded nor finished.
            if (!IsViewReady())
            {
                await EventPublisherFactory.CreatePublishAction(_eventAggregator, ViewAwaitArgsFactory.CreateArgs());
                return;
            }

            if (_questions != null)
                await QuestionsLoader.LoadQuestions(_questions);

            // Called whether or not any questions were loaded.
            FinishQuestions();
        }

        private async Task ShowNewCameraView()
        {
            if (await BoolTaskFactory.CheckCameraAsync(GetCameraSettings()))
            {
                if (_cameraViewModel == null)
                {
                    // The camera view model is resolved once and then reused; Deactivated is
                    // subscribed only at creation, so the handler is attached once per instance.
                    _cameraViewModel = IoC.Get<ICameraScreen>() as CameraViewModel;

                    if (_cameraViewModel != null)
                    {
                        _cameraViewModel.Deactivated += CameraView_Deactivated;
                    }
                }

                _windowManager.ShowWindow(_cameraViewModel);
            }
        }
    }
}
