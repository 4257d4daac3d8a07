/*
 * Main window that acts as its own binding source and drives a serial device through a Connector.
 * Connect opens the chosen port at 115200 baud, asks for the serial number and starts a polling
 * chain. Each reply handled in DataReceived sends the next request, stepping from signal quality
 * through several register reads, and after the error counts a delayed task restarts the chain.
 * LastRegister is the only state linking a register request to its reply. Requests are dropped
 * while disconnected, which is what ends the chain after Disconnect.
 */
using MediaConverterPCApp.Logic;
using MediaConverterPCApp.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static MediaConverterPCApp.Logic.Extensions;

namespace MediaConverterPCApp
{
    /// <summary>
    /// MainWindow.xaml için etkileşim mantığı
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Register number of the most recent register read. Each read helper sets it just after
        /// sending its request, and DataReceived checks it to decode the reply.
        /// </summary>
        private int LastRegister;

        private string selectedInterfaceName;

        public string SelectedInterfaceName
        {
            get { return selectedInterfaceName; }
            set
            {
                // Ordinal, null-safe comparison; equal values return early so PropertyChanged is
                // raised only on a real change.
                if (String.Equals(selectedInterfaceName, value)) return;

                selectedInterfaceName = value;
                OnPropertyChanged();
            }
        }


        private ObservableCollection<IPort> availableConnections;

        public ObservableCollection<IPort> AvailableConnections
        {
            get { return availableConnections; }
            set
            {
                if (Equals(availableConnections, value)) return;

                availableConnections = value;
                OnPropertyChanged();
            }
        }

        private Connector connector_;

        public Connector connector
        {
            get { return connector_; }
            set
            {
                if (Equals(connector_, value)) return;

                connector_ = value;
                OnPropertyChanged();
            }
        }

        private DeviceStatus deviceStatus_;

        public DeviceStatus deviceStatus
        {
            get { return deviceStatus_; }
            set
            {
                if (Equals(deviceStatus_, value)) return;

                deviceStatus_ = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Builds a fresh list of every enum value on each read.
        /// </summary>
        public IList<MasterSlaveForcing> MasterSlaveForcings => Enum.GetValues(typeof(MasterSlaveForcing)).Cast<MasterSlaveForcing>().ToList();

        private MasterSlaveForcing t1MasterSlaveForcing;

        public MasterSlaveForcing T1MasterSlaveForcing
        {
            get { return t1MasterSlaveForcing; }
            set
            {
                // Only a real change reaches the device; assigning the current forcing again sends
                // nothing.
                if (t1MasterSlaveForcing == value) return;

                t1MasterSlaveForcing = value;
                OnPropertyChanged();

                WriteMasterSlave(t1MasterSlaveForcing);
            }
        }


        public MainWindow()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this window, and
            // connector and deviceStatus already exist when they do.
            this.DataContext = this;
            connector = new Connector();
            deviceStatus = new DeviceStatus();
            this.InitializeComponent();
            // The list shown comes from this first Connector; ConnectButton_Click builds a new one
            // and matches the port by PortName, not by object.
            AvailableConnections = connector.AvailableConnections;
            if (connector.AvailableConnections.Count > 0)
                SelectedInterfaceName = connector.AvailableConnections[0].PortName;
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected, the as cast yields null, and the resulting exception ends
                // in the message box below.
                SelectedInterfaceName = (COMSelectComboBox.SelectedItem as IPort).PortName;
                connector = new Connector();
                // First throws when the new Connector lists no port with that name; the catch
                // reports it.
                connector.SelectedConnection = connector.AvailableConnections.First(b => b.PortName == SelectedInterfaceName);
                // A connection is attempted only when the baud list holds exactly the pair
                // "115200" / RS232_115200; otherwise the click does nothing.
                if (connector.AvailableBaudRate.Contains(new KeyValuePair<string, BaudRate>("115200", BaudRate.RS232_115200)))
                {
                    connector.BaudRate = BaudRate.RS232_115200;
                    if (!connector.IsConnected)
                    {
                        connector.Connect();
                        // The handler is attached before the first request so that its reply is
                        // handled. This Send goes straight to the port, while Read_SQI uses the
                        // guarded Send helper.
                        connector.SelectedConnection.DataReceived += DataReceived;
                        connector.SelectedConnection.Send((byte)MessageIDs.Read_SN_Info, new byte[] { });
                        // Starts the polling chain; every later request comes from DataReceived or
                        // RepeatMsg.
                        Read_SQI();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DisconnectButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (connector.IsConnected)
                {
                    connector.Disconnect();
                    deviceStatus.Reset();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void StatusLabel_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // The cable-test reply only sets CableStatus and sends nothing further, so clicking
            // adds no second chain.
            Read_CableStatus();
        }

        private void Read_SQI() => Send(MessageIDs.Read_SQI, new byte[] { });


        private void Read_CableStatus() => Send(MessageIDs.Do_CableTest, new byte[] { });


        private void MasterSlave()
        {
            // Register reads send {register, 0}. Register 0x12 is read after an SQI reply, and its
            // reply leads on to LinkStatus.
            Send(MessageIDs.Read_T1REG, new byte[] { 0x12, 0 });
            LastRegister = 0x12;
        }


        private void LinkStatus()
        {
            Send(MessageIDs.Read_T1REG, new byte[] { 0x01, 0 });
            LastRegister = 0x01;
        }


        private void PolarityInversion()
        {
            Send(MessageIDs.Read_T1REG, new byte[] { 0x19, 0 });
            LastRegister = 0x19;
        }


        private void WriteMasterSlave(MasterSlaveForcing forcing)
        {
            // Maps the forcing to a one-byte payload: NoForce 0, Slave 1, Master 2, and any other
            // value 0. For example, choosing Master sends {2}.
            byte b = 0;
            switch (forcing)
            {
                case MasterSlaveForcing.NoForce:
                    b = 0;
                    break;
                case MasterSlaveForcing.Slave:
                    b = 1;
                    break;
                case MasterSlaveForcing.Master:
                    b = 2;
                    break;
                default:
                    b = 0;
                    break;
            }
            Send(MessageIDs.WriteMasterSlave, new byte[] { b });
        }


        private void ErrorsCount()
        {
            Send(MessageIDs.Read_T1REG, new byte[] { 0x1a, 0 });
            LastRegister = 0x1a;
        }


        private void LocalErrorsCount()
        {
            Send(MessageIDs.Read_T1REG, new byte[] { 0x0f, 0 });
            LastRegister = 0x0f;
        }


        private void DataReceived(object sender, DataEventArgs data)
        {
            // Chain order: an SQI reply, then registers 0x12, 0x01, 0x19, 0x1a and 0x0f in turn.
            switch (data.ID)
            {
                case (byte)MessageIDs.Read_SQI:
                    deviceStatus.SignalQuality = (SignalQuality)data.Data[0];
                    MasterSlave();
                    break;
                case (byte)MessageIDs.Do_CableTest:
                    deviceStatus.CableStatus = (CableStatus)data.Data[0];
                    break;
                case (byte)MessageIDs.Read_SN_Info:
                    // Bytes are reversed and each is written as two uppercase hex digits, so Data
                    // {0x01, 0xAB} gives "AB01".
                    deviceStatus.SerialNumber = string.Join("", data.Data.Reverse().Select(b => $"{b:X2}"));
                    break;
                // All register reads share one message ID and the reply does not say which
                // register it holds. The branch is chosen only by LastRegister, so that field
                // must name the register whose reply comes next.
                case (byte)MessageIDs.Read_T1REG:
                    if (LastRegister == 0x12)
                    {
                        // Bit 7 of the second reply byte decides MasterSlave; the next two links
                        // read bit 2 and bit 6 of the first byte.
                        deviceStatus.MasterSlave = (Logic.MasterSlave)Convert.ToInt32(data.Data[1].GetBit(7));
                        LinkStatus();
                    }
                    else if (LastRegister == 0x01)
                    {
                        deviceStatus.LinkStatus = (Logic.LinkStatus)Convert.ToInt32(data.Data[0].GetBit(2));
                        PolarityInversion();
                    }
                    else if (LastRegister == 0x19)
                    {
                        deviceStatus.PolarityInversion = (Logic.PolarityInversion)Convert.ToInt32(data.Data[0].GetBit(6));
                        ErrorsCount();
                    }
                    else if (LastRegister == 0x1a)
                    {
                        // Both counts use the same bit range of different bytes: local from
                        // Data[1], remote from Data[0].
                        deviceStatus.LocalRecieverErrCnt = data.Data[1].GetIntSubsetFromByte(0, 7);
                        deviceStatus.RemoteRecieverErrCnt = data.Data[0].GetIntSubsetFromByte(0, 7);
                        LocalErrorsCount();
                        // The 0x0f reply matches no branch above, so the chain resumes only
                        // through RepeatMsg. That method waits 250 ms and sends Read_SQI again.
                        // StartNew is not awaited, so DataReceived returns at once.
                        Task.Factory.StartNew(RepeatMsg);
                    }
                    break;
                default:
                    break;

            }
        }

        private async Task RepeatMsg()
        {
            // Errors from the delay are swallowed rather than shown; Send already reports its own
            // failures.
            try
            {
                await Task.Delay(250);
                Read_SQI();
            }
            catch { }
        }


        private void Send(MessageIDs id, byte[] data)
        {
            try
            {
                // Requests made while disconnected are dropped without notice; this gate is what
                // stops polling after Disconnect.
                if (connector.IsConnected) connector.SelectedConnection.Send((byte)id, data);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // CallerMemberName fills in the calling property's name, so the setters pass no
            // argument.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void AboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Show opens About without blocking, so the main window stays usable.
            new About().Show();
        }
    }
}
