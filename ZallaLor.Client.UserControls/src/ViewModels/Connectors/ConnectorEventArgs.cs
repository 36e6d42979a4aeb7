using System;
using System.Windows.Interactivity;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors
{
    /// <summary>
    /// A helper arguments class used to send through any list-box triggered event.
    /// </summary>
    public class ConnectorListBoxEventArgs : EventArgs
    {
        /// <summary>
        /// The connector is set once in the constructor and is read-only from outside.
        /// </summary>
        private ConnectorToExecuteViewModel _connectorToExecuteViewModel;
        public ConnectorToExecuteViewModel ConnectorToExecuteViewModel
        {
            get => _connectorToExecuteViewModel;
            private set
            {
                _connectorToExecuteViewModel = value;
            }
        }

        public ConnectorListBoxEventArgs(ConnectorToExecuteViewModel connector)
        {
            ConnectorToExecuteViewModel = connector;
        }
    }

    // The connector move-list-box item event args class inherits from the connector list box event args class. That way we keep passing through that part
    // of the info, and extend it with the needed information to execute a move. It's just for the sake of organisation. Of course we could just as well combine 
    // the info here because it's just three extra properties to pass through, but for readability's sake I've opted for this approach.
    public class ConnectorMoveListBoxItemEventArgs : ConnectorListBoxEventArgs
    {
        /// <summary>
        /// The direction is fixed by the constructor. The enabled flags stay writable, so handlers
        /// can report back whether each move is still possible.
        /// </summary>
        private ZallaLor.Client.Ui.Common.MoveDirection _direction;
        public ZallaLor.Client.Ui.Common.MoveDirection Direction
        {
            get => _direction;
            private set => _direction = value;
        }

        private bool _moveUpEnabled;
        public bool MoveUpEnabled
        {
            get => _moveUpEnabled;
            set
            {
                _moveUpEnabled = value;
            }
        }

        private bool _moveDownEnabled;
        public bool MoveDownEnabled
        {
            get => _moveDownEnabled;
            set
            {
                _moveDownEnabled = value;
            }
        }

        /// <summary>
        /// Both enable flags start false until a handler sets them.
        /// </summary>
        public ConnectorMoveListBoxItemEventArgs(ConnectorToExecuteViewModel connector, ZallaLor.Client.Ui.Common.MoveDirection direction) : base(connector)
        {
            Direction = direction;
        }
    }
}
