/*
 * Holds the connection choices the UI binds to and runs one port's connect and disconnect
 * lifecycle. Choosing an interface re-announces the port and baud-rate lists, and reading
 * AvailableConnections rescans the serial ports and updates Available as a side effect. Connect
 * opens SelectedConnection at the chosen baud rate, hooks its TransmittingFailed event to
 * Disconnect and raises Connected; Disconnect undoes this and clears ChannelsReady and Connecting.
 * SetReady ends the connecting phase and marks channels ready only if the port reports a
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.IO.Ports;
using Notifications;

namespace MediaConverterPCApp.Logic
{
    public class Connector : ModelBase
    {
        #region getter / setters

        public InterfaceType SelectedInterface
        {
            get
            {
                return _selectedInterface;
            }
            set
            {
                if (_selectedInterface == value)
                {
                    return;
                }
                // Changing the interface changes which ports and baud rates are offered, so both
                // lists and the properties derived from them are re-announced.
                _selectedInterface = value;
                RaisePropertyChanged(PropertyChangedArgs.AvailableConnections);
                RaisePropertyChanged(PropertyChangedArgs.AvailableBaudRate);
                RaisePropertyChanged(PropertyChangedArgs.SelectedInterface);
                InvokePropertyChanged(nameof(Available));
                InvokePropertyChanged(nameof(BaudRate));
                InvokePropertyChanged(nameof(IsConnected));
            }
        }

        public ObservableCollection<IPort> AvailableConnections
        {
            get
            {
                // A new collection is built on every read, with a fresh RS232 object for each port
                // name; any other interface type yields an empty list.
                ObservableCollection<IPort> ports = new ObservableCollection<IPort>();
                if (_selectedInterface == InterfaceType.RS232)
                {
                    foreach (string portName in SerialPort.GetPortNames())
                    {
                        ports.Add(new RS232(portName));
                    }
                }
                // Reading this getter updates Available, so availability follows the most recent
                // scan.
                if (ports.Count > 0)
                {
                    Available = true;
                }
                else
                {
                    Available = false;
                }
                return ports;
            }
        }

        public ObservableCollection<KeyValuePair<string, BaudRate>> AvailableBaudRate
        {
            get
            {
                // Rebuilt on every read; each entry pairs the Display attribute's Name with its
                // enum value.
                var available = new ObservableCollection<KeyValuePair<string, BaudRate>>();
                foreach (BaudRate val in Enum.GetValues(typeof(BaudRate)))
                {
                    var attribute = val.GetAttributeOfType<DisplayAttribute>();
                    // A rate is listed only when its Display attribute's resource type is
                    // RS232 and the RS232 interface is selected.
                    if (_selectedInterface == InterfaceType.RS232 &&
                        attribute.ResourceType == typeof(RS232))
                    {
                        available.Add(new KeyValuePair<string, BaudRate>(attribute.Name, val));
                    }
                }
                return available;
            }
        }

        public BaudRate? BaudRate
        {
            get => _baudRate;
            set
            {
                // Assigning null stores RS232_115200 instead. There is no equality check, so every
                // assignment raises notifications.
                _baudRate = value ?? Logic.BaudRate.RS232_115200;
                RaisePropertyChanged(PropertyChangedArgs.Available);
                RaisePropertyChanged(PropertyChangedArgs.BaudRate);
                InvokePropertyChanged(nameof(IsConnected));
                InvokePropertyChanged(nameof(Available));
            }
        }

        public bool Available
        {
            // True only when the last port scan found a port, BaudRate is non-null and a
            // connection is selected.
            get => _available && BaudRate != null && SelectedConnection != null;
            private set
            {
                if (_available == value)
                {
                    return;
                }
                _available = value;
                RaisePropertyChanged(PropertyChangedArgs.Available);
                InvokePropertyChanged(nameof(Available));
            }
        }

        public IPort SelectedConnection
        {
            get => _selectedConnection;
            set
            {
                // The static object.Equals handles nulls and otherwise defers to the IPort
                // implementation's Equals.
                if (Equals(_selectedConnection, value))
                {
                    return;
                }
                _selectedConnection = value;
                RaisePropertyChanged(PropertyChangedArgs.Available);
                RaisePropertyChanged(PropertyChangedArgs.IsConnected);
                RaisePropertyChanged(PropertyChangedArgs.SelectedConnection);
                InvokePropertyChanged(nameof(IsConnected));
                InvokePropertyChanged(nameof(Available));
            }
        }

        /// <summary>
        /// No selection counts as not connected; otherwise the port's own state is reported.
        /// </summary>
        public bool IsConnected => SelectedConnection == null ? false : SelectedConnection.IsConnected;

        public bool ChannelsReady
        {
            get => _channelsReady;
            set
            {
                if (_channelsReady == value)
                {
                    return;
                }
                OnPropertyChanged(ref _channelsReady, value);
            }
        }

        public bool Connecting
        {
            get => _connecting;
            set
            {
                if (_connecting == value)
                {
                    return;
                }
                OnPropertyChanged(ref _connecting, value);
            }
        }

        #endregion

        #region fields

        /// <summary>
        /// Invoked with this Connector as sender; Connected carries the port that was just opened.
        /// </summary>
        public EventHandler<DataModel> DataReceived;

        public EventHandler<IPort> Connected;

        public EventHandler Disconnected;

        private InterfaceType _selectedInterface;

        private bool _available;

        private BaudRate _baudRate;

        private IPort _selectedConnection;

        private bool _channelsReady;

        private bool _connecting;

        #endregion fields

        #region ctor

        public Connector()
        {
        }

        #endregion ctor

        #region methods

        /// <summary>
        /// SelectedConnection must be set before calling this. Connecting stays true until SetReady
        /// or Disconnect clears it.
        /// </summary>
        public void Connect()
        {
            Connecting = true;
            _selectedConnection.Connect(_baudRate);
            // Subscribed after Connect, so a transmit failure on this port tears the connection
            // down through Disconnect.
            _selectedConnection.TransmittingFailed += _selectedConnection_TransmittingFailed;

            Connected?.Invoke(this, _selectedConnection);

            InvokePropertyChanged(nameof(IsConnected));
        }

        private void _selectedConnection_TransmittingFailed(object sender, EventArgs e)
        {
            Disconnect();
        }

        public void Disconnect()
        {
            // Detaches the failure handler before closing, so each Connect and Disconnect pair
            // adds and removes exactly one subscription.
            _selectedConnection.TransmittingFailed -= _selectedConnection_TransmittingFailed;
            _selectedConnection.Disconnect();

            Disconnected?.Invoke(this, EventArgs.Empty);

            InvokePropertyChanged(nameof(IsConnected));

            // After the next Connect, channels must be marked ready again through SetReady.
            ChannelsReady = false;

            Connecting = false;
        }

        public void SetReady()
        {
            // If the port isn't connected, ChannelsReady is left as it is, but Connecting is still
            // cleared, which ends the connect attempt.
            if (IsConnected)
            {
                ChannelsReady = true;
            }
            Connecting = false;
        }

        #endregion
    }
}
