/*
 * Holds the last known link state of a device for data binding: signal quality, cable state,
 * master/slave role, link status, polarity, speed, two receiver error counters, OUI and serial
 * number. Each property raises PropertyChanged through ModelBase only when its value actually
 * changes, so repeated writes of the same value stay silent. Reset returns every property to its
 * unknown state: null for the nullable values, an empty OUI and a dash as serial number.
 */
using System;

namespace MediaConverterPCApp.Logic
{
    public class DeviceStatus : ModelBase
    {
        /// <summary>
        /// The nullable fields use null to mean not yet known; they start null and Reset puts them
        /// back there.
        /// </summary>
        private SignalQuality? signalQuality;
        private CableStatus? cableStatus;
        private MasterSlave? masterSlave;
        private LinkStatus? linkStatus;
        private PolarityInversion? polarityInversion;
        private Speed? speed;
        private int? localRecieverErrCnt;
        private int? remoteRecieverErrCnt;
        private string oui = string.Empty;
        /// <summary>
        /// The dash shows as the serial number until a real one is set.
        /// </summary>
        private string serialNumber = "-";

        public SignalQuality? SignalQuality
        {
            get => signalQuality; 
            set
            {
                // Lifted == on nullables treats two nulls as equal and null as unequal to any
                // value, so clearing an already-null property raises nothing.
                if (signalQuality == value)
                    return;
                signalQuality = value;
                this.InvokePropertyChanged(nameof(SignalQuality));
            }
        }

        public CableStatus? CableStatus
        {
            get => cableStatus;
            set
            {
                if (cableStatus == value)
                    return;
                cableStatus = value;
                this.InvokePropertyChanged(nameof(CableStatus));
            }
        }

        public MasterSlave? MasterSlave
        {
            get => masterSlave;
            set
            {
                if (masterSlave == value)
                    return;
                masterSlave = value;
                this.InvokePropertyChanged(nameof(MasterSlave));
            }
        }

        public LinkStatus? LinkStatus
        {
            get => linkStatus; 
            set
            {
                if (linkStatus == value)
                    return;
                linkStatus = value;
                this.InvokePropertyChanged(nameof(LinkStatus));
            }
        }

        public PolarityInversion? PolarityInversion
        {
            get => polarityInversion; 
            set
            {
                if (polarityInversion == value)
                    return;
                polarityInversion = value;
                this.InvokePropertyChanged(nameof(PolarityInversion));
            }
        }

        public Speed? Speed
        {
            get => speed; 
            set
            {
                if (speed == value)
                    return;
                speed = value;
                this.InvokePropertyChanged(nameof(Speed));
            }
        }

        public int? LocalRecieverErrCnt
        {
            get => localRecieverErrCnt; 
            set
            {
                if (localRecieverErrCnt == value)
                    return;
                localRecieverErrCnt = value;
                this.InvokePropertyChanged(nameof(LocalRecieverErrCnt));
            }
        }

        public int? RemoteRecieverErrCnt
        {
            get => remoteRecieverErrCnt;
            set
            {
                if (remoteRecieverErrCnt == value)
                    return;
                remoteRecieverErrCnt = value;
                this.InvokePropertyChanged(nameof(RemoteRecieverErrCnt));
            }
        }

        public string OUI
        {
            get => oui;
            set
            {
                // The static string.Equals accepts null on either side, so assigning null to OUI
                // does not throw here and notifies only if the stored text was not already null.
                if (string.Equals(oui, value))
                    return;
                oui = value;
                this.InvokePropertyChanged(nameof(OUI));
            }
        }

        public string SerialNumber
        {
            get => serialNumber;
            set
            {
                if (string.Equals(serialNumber, value))
                    return;
                serialNumber = value;
                this.InvokePropertyChanged(nameof(SerialNumber));
            }
        }

        /// <summary>
        /// Goes through the public setters rather than the fields, so subscribers hear about each
        /// property that really changed and nothing about those already at their reset value.
        /// </summary>
        public void Reset()
        {
            this.LinkStatus = null;
            this.PolarityInversion = null;
            this.SignalQuality = null;
            this.CableStatus = null;
            this.MasterSlave = null;
            this.LocalRecieverErrCnt = null;
            this.RemoteRecieverErrCnt = null;
            this.Speed = null;
            this.OUI = string.Empty;
            SerialNumber = "-";
        }
    }
}
