/*
 * Lets the user drag connectors from the LbConnectors list onto the LbConnectorsToExecute list.
 * The drag-start handler packs the current selection into a payload under the "draggedItems" key.
 * The drop handler reads the payload back under that key and hands each wrapper to the view model.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Qualeto.Connectors;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.ViewModels.Connectors;
using Telerik.Windows.DragDrop;

namespace ZallaLor.Client.UserControls.Views;

public partial class ConnectorSettings : UserControl
{
    private readonly ConnectorSettingsViewModel _viewModel;

    /// <summary>
    /// This constructor sets no view model, no DataContext and no drag-and-drop handlers, so
    /// _viewModel stays null here.
    /// </summary>
    public ConnectorSettings()
    {
        InitializeComponent();
    }

    public ConnectorSettings(IOutputSettings outputSettings)
    {
        InitializeComponent();
        _viewModel = new ConnectorSettingsViewModel(outputSettings);
        DataContext = _viewModel;

        // Passing true means the handler still runs when the list box has already marked the event
        // handled.
        DragDropManager.AddDragInitializeHandler(LbConnectors,
                                                 new DragInitializeEventHandler(OnDragInitialised), true);

        DragDropManager.AddDropHandler(LbConnectorsToExecute, new DragEventHandler(OnDrop), true);
    }

    private void OnDragInitialised(object sender, DragInitializeEventArgs args)
    {
        args.AllowedEffects = System.Windows.DragDropEffects.Copy;

        var dragPayload = DragDropPayloadManager.GeneratePayload(null);
        // The key must match the one OnDrop reads, or drops are ignored.
        dragPayload.SetData("draggedItems", LbConnectors.SelectedItems);
        args.Data = dragPayload;

        args.Handled = true;
    }

    private void OnDrop(object sender, DragEventArgs args)
    {
        if (DragDropPayloadManager.GetDataFromObject(args.Data, "draggedItems") is not IList payload)
        {
            return;
        }

        // BeginInvoke queues the additions to run after the drop handler returns.
        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        // Entries that are not IQualetoConnectorWrapper are skipped.
                        foreach (var connector in payload.OfType<IQualetoConnectorWrapper>())
                        {
                            _viewModel.AddConnector(connector);
                        }
                    }));
    }
}
