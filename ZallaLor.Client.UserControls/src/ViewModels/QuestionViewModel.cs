/*
 * Backs one question input as a Caliburn.Micro screen, built from a JSON question, a connector
 * question, a property definition, or only settings XML with the fixed tag FILENAME. Assigning
 * Value stores the answer, checks it against the source's pattern and minimum length, refreshes
 * the required marker, and for dynamic JSON questions restarts a one-second timer that later
 * publishes a delayed value-changed event. The check results feed RegexMatches and
 * MinLengthMatches, and RegexTooltip builds its text from them. Through the event aggregator it
 * answers GetAnsweredQuestionsEvent with its tag and value, and it publishes OCR and barcode
 * requests for controls found in the view that OnViewLoaded stores. Subclasses supply the control
 * to focus through GetFocusChild.
 */
using Qualeto.Question.Models;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Views;
using ZallaLor.WebService.Json.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Telerik.Windows.Controls;
using PropertyDefinition = Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API.PropertyDefinition;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using ZallaLor.Client.Ui.Common;
using ZallaLor.WebService.Json;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public class QuestionViewModel : Screen, IQuestionScreen, IHandle<GetAnsweredQuestionsEvent>
    {
        protected readonly IEventAggregator EventAggregator;
        protected readonly int Index;
        /// <summary>
        /// Set only by OnViewLoaded; Ocr, Barcode and their selection variants search it for their
        /// named controls.
        /// </summary>
        protected DependencyObject View;

        private readonly bool _focused;
        private DispatcherTimer _setFocusTimer;
        private DispatcherTimer _isBusyTimer;
        /// <summary>
        /// Each constructor sets at most one of these three sources, and which one is set decides
        /// how Value validates and how RegexTooltip and RequiredVisible answer.
        /// </summary>
        private readonly PropertyDefinition _propertyDefinition;
        private readonly ConnectorQuestion _connectorQuestion;
        private readonly JsonQuestion _jsonQuestion;
        private readonly string _tagName;
        private readonly bool _isRequired;
        private readonly int _minLength;
        private readonly int _maxLength;
        /// <summary>
        /// Restarted on every non-null assignment to a dynamic JSON question's Value, so bursts of
        /// typing yield one delayed event about a second after the last change.
        /// </summary>
        private readonly Timer _answerValueTimer = new Timer(1000);
        private bool _isBusy;
        private string _question;
        private string _value;

        #region bool RegexMatches;

        private bool _regexMatches;
        private bool _minLengthMatches;

        #endregion

        /// <summary>
        /// Leaves every source and the event aggregator unset and makes no subscription.
        /// </summary>
        protected QuestionViewModel()
        {

        }

        protected QuestionViewModel(IEventAggregator eventAggregator, JsonQuestion jsonQuestion, bool focused, int index)
        {
            _answerValueTimer.Elapsed += _answerValueTimerElapsed;
            EventAggregator = eventAggregator;
            Index = index;
            _focused = focused;


            _jsonQuestion = jsonQuestion;
            _tagName = jsonQuestion.TagName;

            Question = jsonQuestion.Question;

            // Assigning through the property runs validation and UpdateRequired during
            // construction, before the flags are reset below. A saved answer that fails its
            // pattern is kept: the setter's exception is for the view's binding, not for this.
            try
            {
                Value = jsonQuestion?.Default;
            }
            catch (Exception)
            {
            }

            // These are read after Value is assigned, so during that assignment MinLength is still
            // 0 and ValidateLength passes; only the pattern can fail while constructing.
            _isRequired = jsonQuestion.IsMandatory();
            _minLength = jsonQuestion.GetMinLength();
            _maxLength = jsonQuestion.GetMaxLength();

            EventAggregator.Subscribe(this);

            // Resetting both flags to true keeps RegexTooltip free of failure and minimum-length
            // messages when the view first shows.
            RegexMatches = true;
            MinLengthMatches = true;
        }

        protected QuestionViewModel(IEventAggregator eventAggregator, ConnectorQuestion connectorQuestion, bool focused, int index)
        {
            _answerValueTimer.Elapsed += _answerValueTimerElapsed;
            EventAggregator = eventAggregator;
            Index = index;
            _focused = focused;



            _connectorQuestion = connectorQuestion;
            _tagName = connectorQuestion.TagName;

            Question = connectorQuestion.Title;

            try
            {
                Value = connectorQuestion.MetaDataValue;
            }
            catch (Exception)
            {
            }

            // Absent settings become false and 0, and a minimum of 0 turns the length check off.
            _isRequired = connectorQuestion.IsRequired.GetValueOrDefault();
            _minLength = connectorQuestion.MinLength.GetValueOrDefault();
            _maxLength = connectorQuestion.MaxLength.GetValueOrDefault();

            EventAggregator.Subscribe(this);

            RegexMatches = true;
            MinLengthMatches = true;
        }

        protected QuestionViewModel(IEventAggregator eventAggregator, PropertyDefinition propertyDefinition, bool focused, int index, string settings)
        {
            _answerValueTimer = new Timer(1000);
            _answerValueTimer.Elapsed += _answerValueTimerElapsed;
            EventAggregator = eventAggregator;
            Index = index;
            _focused = focused;


            // The substitute keeps _propertyDefinition non-null even for null input, so Value's
            // setter takes the UpdateRequired branch and never validates.
            _propertyDefinition = propertyDefinition ?? new PropertyDefinition();
            _tagName = propertyDefinition?.Name ?? "FILENAME";
            Question = FormatDvFieldTitle(propertyDefinition?.Title ?? "File Name");
            _isRequired = propertyDefinition?.IsMandatory ?? false;

            if (settings != null)
            {
                // Any parse or lookup exception is swallowed, which leaves Value unassigned.
                try
                {
                    XElement xElement = XElement.Parse(settings);
                    if (propertyDefinition != null)
                    {
                        // Finds QuestionProperties, then its first child whose GetValue text
                        // contains the property name as a substring, then that child's
                        // DefaultValue; a miss at any level gives an empty string.
                        Value =
                            xElement.Elements().FirstOrDefault(x => x.Name == "QuestionProperties")
                                ?.Elements().FirstOrDefault(x => x.GetValue().Contains(propertyDefinition?.Name))
                                ?.Elements().FirstOrDefault(x => x.Name == "DefaultValue")?.Value ??
                            string.Empty;
                    }
                    else
                    {
                        // Without a property definition the default comes from a top-level
                        // FILENAMEDefaultValue element, and Value is left unassigned when that
                        // element is missing.
                        var defaultValueElement =
                            xElement.Elements().FirstOrDefault(x => x.Name == "FILENAMEDefaultValue");
                        if (defaultValueElement != null)
                        {
                            Value = defaultValueElement.Value;
                        }
                    }
                }
                catch { }
            }

            // A property-based question has no pattern or minimum length to fail; RegexTooltip
            // ignores both flags because _propertyDefinition is never null.
            EventAggregator.Subscribe(this);

            RegexMatches = true;
            MinLengthMatches = true;
        }

        /// <summary>
        /// No source object is set here, so when Value is assigned the setter finds no pattern and
        /// a minimum of 0 and always passes.
        /// </summary>
        protected QuestionViewModel(IEventAggregator eventAggregator, bool focused, int index, string settings)
        {
            _answerValueTimer.Elapsed += _answerValueTimerElapsed;
            EventAggregator = eventAggregator;
            Index = index;
            _focused = focused;
            _tagName = "FILENAME";
            Question = "FILENAME";

            if (settings != null)
            {
                try
                {
                    XElement xElement = XElement.Parse(settings);
                    var defaultValueElement =
                        xElement.Elements().FirstOrDefault(x => x.Name == "FILENAMEDefaultValue");
                    var val = defaultValueElement?.GetValue();
                    Value = val ?? string.Empty;
                }
                catch { }
            }
            EventAggregator.Subscribe(this);

        }

        protected override void OnViewLoaded(object view)
        {
            if (!(view is DependencyObject view1)) return;

            View = view1;
            if (!_focused)
            {
                return;
            }

            // One-shot focus after 200 ms at Background priority, so the attempt waits until
            // higher-priority dispatcher work such as layout has been processed.
            _setFocusTimer = new DispatcherTimer(TimeSpan.FromMilliseconds((int)TimeSpan.FromMilliseconds(200).TotalMilliseconds), DispatcherPriority.Background, OnSetFocusTimoutElapsed, Dispatcher.CurrentDispatcher);
            _setFocusTimer.Start();
        }

        /// <summary>
        /// Adds this question's tag and value unless it has no JSON source, depends on the picklist
        /// named in the message (compared case-insensitively), or has a blank value.
        /// </summary>
        public void Handle(GetAnsweredQuestionsEvent message)
        {
            if (JsonQuestion == null)
            {
                return;
            }

            if (JsonQuestion.DependsOn != null &&
                string.Compare(JsonQuestion.DependsOnTagName, message.PicklistGuid, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(Value))
            {
                return;
            }

            message.AddAnswer(JsonQuestion.TagName, Value);
        }

        public void Ocr()
        {

            // Publishes the found text box with false for OCR; Barcode sends true.
            var textBox = UiHelper.FindChild<TextBox>(View, "OcrTextBox");
            EventAggregator.Publish(new ImageProcessingEvent(textBox, false));
        }

        public void Barcode()
        {
            var textBox = UiHelper.FindChild<TextBox>(View, "BarcodeTextBox");
            EventAggregator.Publish(new ImageProcessingEvent(textBox, true));
        }

        public void OcrS()
        {
            var comboBox = UiHelper.FindChild<RadComboBox>(View, "OcrComboBox");
            EventAggregator.Publish(new ImageProcessingEventSelect(comboBox, false));
        }

        public void BarcodeS()
        {
            var comboBox = UiHelper.FindChild<RadComboBox>(View, "BarcodeComboBox");
            EventAggregator.Publish(new ImageProcessingEventSelect(comboBox, true));
        }

        /// <summary>
        /// Stopping first makes the tick fire once; a focus failure is ignored.
        /// </summary>
        private void OnSetFocusTimoutElapsed(object sender, EventArgs e)
        {
            _setFocusTimer.Stop();

            try
            {
                var focusChild = GetFocusChild();
                focusChild?.Focus();
            }
            catch { }
        }

        /// <summary>
        /// Drops everything up to and including the first dot: "Invoice.Number" becomes "Number",
        /// while "Total." leaves nothing after the dot and is returned unchanged.
        /// </summary>
        private string FormatDvFieldTitle(string title)
        {
            var alteredTitle = "";
            if (!string.IsNullOrEmpty(title) && title.Contains("."))
            {
                var indexOfDot = title.IndexOf('.');
                alteredTitle = title.Substring(indexOfDot + 1);
            }
            if (!string.IsNullOrEmpty(alteredTitle))
            {
                return alteredTitle;
            }

            return title;
        }

        /// <summary>
        /// Returns null here, so the focus timer does nothing unless a subclass names a control.
        /// </summary>
        protected virtual FrameworkElement GetFocusChild()
        {
            return null;
        }

        /// <summary>
        /// Replaces any pending timer; if IsBusy is set false before the delay (500 ms by default)
        /// passes, the timer is stopped and the busy state never shows.
        /// </summary>
        protected void SetIsBusy(int delay = 500)
        {
            if (_isBusyTimer != null)
            {
                _isBusyTimer.Stop();
            }

            _isBusyTimer = new DispatcherTimer(TimeSpan.FromMilliseconds((int)TimeSpan.FromMilliseconds(delay).TotalMilliseconds), DispatcherPriority.Input, IsBusyTimerElapsed, Dispatcher.CurrentDispatcher);
            _isBusyTimer.Start();
        }

        /// <summary>
        /// Publishes AnyUserControlEvent after refreshing RequiredVisible so listeners can
        /// re-evaluate the whole form.
        /// </summary>
        public void UpdateRequired()
        {
            NotifyOfPropertyChange(() => RequiredVisible);
            EventAggregator.Publish(new AnyUserControlEvent());
        }

        public ConnectorQuestion ConnectorQuestion => _connectorQuestion;

        public JsonQuestion JsonQuestion => _jsonQuestion;

        public string TagName => _tagName;

        public bool IsRequired => _isRequired;

        public int MinLength => _minLength;

        public int MaxLength => _maxLength;

        public bool IsBusy
        {
            get => _isBusy;
            // Clearing the flag stops a pending or repeating busy timer so it cannot set the flag
            // back to true.
            set
            {
                if (!value)
                {
                    _isBusyTimer?.Stop();
                }
                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        public string Question
        {
            get => _question;
            set
            {
                _question = value;
                NotifyOfPropertyChange(() => Question);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; stopping makes the timer one-shot, and Index tells
        /// listeners which question changed.
        /// </summary>
        private void _answerValueTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _answerValueTimer.Stop();
            EventAggregator.Publish(new QuestionValueChangedDelayedEvent(Index));
        }

        /// <summary>
        /// The value is stored and announced before validation, so a failing answer stays in _value
        /// while the thrown exception reaches the caller.
        /// </summary>
        public string Value
        {
            get => _value;
            set
            {
                // Remembers whether the caller passed a real value, because a null is replaced by
                // the source's default and such a replacement does not start the delayed-event
                // timer.
                var valor = value != null;

                if (value == null)
                {
                    value = JsonQuestion != null ? JsonQuestion.Default : ConnectorQuestion.MetaDataValue;
                }
                _value = value;
                NotifyOfPropertyChange(() => Value);

                try
                {
                    // ValidateRegex runs first, so when it throws ValidateLength is skipped and
                    // MinLengthMatches keeps its previous value.
                    if (_propertyDefinition == null)
                    {
                        ValidateRegex(value);
                        ValidateLength(value);
                    }
                    else
                    {
                        UpdateRequired();
                    }
                }
                finally
                {
                    UpdateRequired();
                    // Runs even after a validation exception, so the required marker and delayed
                    // event follow invalid input too.
                    if (_jsonQuestion?.Dynamic == true && valor)
                    {
                        _answerValueTimer.Stop();
                        _answerValueTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Passes when the value is blank, when neither source has a pattern, or when the present
        /// pattern matches; Regex.IsMatch finds a match anywhere unless the pattern is anchored.
        /// </summary>
        private void ValidateRegex(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || string.IsNullOrWhiteSpace(_jsonQuestion?.Regex) &&
                string.IsNullOrWhiteSpace(_connectorQuestion?.RegExp) ||
                !string.IsNullOrWhiteSpace(_jsonQuestion?.Regex) && Regex.IsMatch(value, _jsonQuestion.Regex) ||
                !string.IsNullOrWhiteSpace(_connectorQuestion?.RegExp) && Regex.IsMatch(value, _connectorQuestion.RegExp))
            {
                RegexMatches = true;
                return;
            }

            RegexMatches = false;
            throw new Exception(TagName);
        }

        /// <summary>
        /// Only the minimum is enforced: with MinLength 5, "abc" has length 3 and fails, while
        /// blank or whitespace-only text and a minimum of 0 always pass.
        /// </summary>
        private void ValidateLength(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || MinLength == 0)
            {
                MinLengthMatches = true;
                return;
            }

            if (value.Length < MinLength)
            {
                MinLengthMatches = false;
                throw new Exception(TagName);
            }

            MinLengthMatches = true;
        }

        public void UnsubscribeEvent()
        {
            EventAggregator.Unsubscribe(this);
        }

        /// <summary>
        /// The answer is sent under the question's tag.
        /// </summary>
        public string ResolvedValue => TagName;

        /// <summary>
        /// Stops the question's timers and its event subscription when the question is dropped.
        /// </summary>
        public void Dispose()
        {
            _answerValueTimer.Dispose();
            _setFocusTimer?.Stop();
            _isBusyTimer?.Stop();
            EventAggregator?.Unsubscribe(this);
        }

        /// <summary>
        /// Also announces RegexTooltip because its text depends on this flag.
        /// </summary>
        public bool RegexMatches
        {
            get => _regexMatches;
            set
            {
                _regexMatches = value;
                NotifyOfPropertyChange(() => RegexMatches);
                NotifyOfPropertyChange(() => RegexTooltip);
            }
        }

        public bool MinLengthMatches
        {
            get => _minLengthMatches;
            set
            {
                _minLengthMatches = value;
                NotifyOfPropertyChange(() => MinLengthMatches);
                NotifyOfPropertyChange(() => RegexTooltip);
            }
        }

        public string RegexTooltip
        {
            get
            {
                if (_propertyDefinition != null)
                {
                    return null;
                }

                return GenerateToolTip();
            }
        }

        /// <summary>
        /// Joins up to five parts, each on its own line: the pattern failure, the minimum-length
        /// failure, the pattern hint shown when the pattern passes, and each source's input mask.
        /// </summary>
        private string GenerateToolTip()
        {
            string regexTooltip = string.Empty;


            if (!RegexMatches)
            {
                // A JSON pattern is shown as written, a connector pattern through
                // GetRegexErrorText, and with no pattern at all the generic invalid-entry text is
                // used.
                var result = !string.IsNullOrWhiteSpace(_jsonQuestion?.Regex)
                    ? string.Format(Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_RegexDoesntMatch, _jsonQuestion.Regex)
                    : string.IsNullOrWhiteSpace(_connectorQuestion?.RegExp)
                        ? Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_EntryInvalid
                        : string.Format(Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_RegexDoesntMatch, _connectorQuestion.GetRegexErrorText());

                regexTooltip += result;
            }

            if (!MinLengthMatches)
            {
                // With MinLength 5 and no earlier text this yields Tooltip_MinLengh, then "5",
                // then Tooltip_Characters, with no leading line break.
                string[] parts =
                {
                    regexTooltip,
                    NewLine(regexTooltip),
                    Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_MinLengh,
                    MinLength.ToString(),
                    Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_Characters
                };

                regexTooltip = string.Concat(parts);
            }

            // When the pattern passes, its text is still appended through the same resource, so a
            // patterned question always has a tooltip.
            if (RegexMatches && !string.IsNullOrWhiteSpace(_jsonQuestion?.Regex))
            {
                regexTooltip = string.Concat(regexTooltip, NewLine(regexTooltip), string.Format(Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_RegexDoesntMatch, _jsonQuestion.Regex));
            }
            else if (RegexMatches && !string.IsNullOrWhiteSpace(_connectorQuestion?.RegExp))
            {
                regexTooltip = string.Concat(regexTooltip, NewLine(regexTooltip), string.Format(Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_RegexDoesntMatch, _connectorQuestion.GetRegexErrorText()));
            }

            var value = _jsonQuestion?.InputMask;
            if (!String.IsNullOrEmpty(value))
            {
                regexTooltip = string.Concat(regexTooltip, NewLine(regexTooltip),
                    Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_InputMask + _jsonQuestion.InputMask);
            }
            var value1 = _connectorQuestion?.InputMask;
            if (!String.IsNullOrEmpty(value1))
            {
                regexTooltip = string.Concat(regexTooltip, NewLine(regexTooltip),
                    Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_InputMask + _connectorQuestion.InputMask);
            }

            // Empty text becomes null, which leaves the control with no tooltip.
            return regexTooltip.IsNotNullOrEmpty() ? regexTooltip : null;
        }

        /// <summary>
        /// Gives a separator only after existing text, so the first part never starts with a line
        /// break.
        /// </summary>
        private static string NewLine(string value)
        {
            return value.Length <= 0 ? string.Empty : Environment.NewLine;
        }

        /// <summary>
        /// Checks the property definition, then the JSON question, then the connector question; an
        /// optional question gives true, and a required one follows Value.IsNullOrEmpty(), so ""
        /// gives true and "x" gives false.
        /// </summary>
        public bool RequiredVisible
        {
            get
            {
                if (_propertyDefinition != null)
                {
                    return _propertyDefinition.IsMandatory ? Value.IsNullOrEmpty() : true;
                }

                if (_jsonQuestion != null)
                {
                    return _jsonQuestion.IsMandatory() ? Value.IsNullOrEmpty() : true;
                }

                if (_connectorQuestion != null)
                {
                    return _connectorQuestion.IsRequired.GetValueOrDefault() ? Value.IsNullOrEmpty() : true;
                }

                return true;
            }
        }

        public string OcrTooltip => Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_OcrButton;

        public string BarcodeTooltip => Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_BarcodeButton;

        public string RequiredQuestionTooltip => Pelreno.ZallaLor.Client.UserControls.Resources.Tooltips.Tooltip_Required_Question;

        /// <summary>
        /// Left running, so it keeps setting IsBusy to true on every interval until IsBusy is set
        /// false or SetIsBusy replaces it.
        /// </summary>
        private void IsBusyTimerElapsed(object c, EventArgs d)
        {
            IsBusy = true;
        }
    }
}
