/*
 * Models one device channel's configuration and sends its commands over an IPort. The constructor
 * picks five command bytes by channel id. Read, Write, Start, Stop and SendFrame each pass one of
 * those bytes with a payload to port.Send. FromBytes unpacks a six-byte configuration (two control
 * registers, a 16-bit unit time and a 16-bit pulse-pause frame period) through the property
 * setters, which track changes and raise notifications. GetBytes packs the same fields back in the
 * same layout, and WriteConfiguration sends that packed form and then calls AcceptChanges.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Notifications;

namespace MediaConverterPCApp.Logic
{
    [Serializable]
    public class Channel : ModelBase
    {
        #region data

        /// <summary>
        /// Command ids for this channel, assigned once in the constructor from the MessageID group
        /// that matches the channel id.
        /// </summary>
        private readonly byte readChannelCfgCommand;
        private readonly byte writeChannelCfgCommand;
        private readonly byte startChannelCommand;
        private readonly byte stopChannelCommand;
        private readonly byte xferChannelDataCommand;

        private bool started;

        /// <summary>
        /// Becomes true once FromBytes has parsed a configuration; the setter is private, so only
        /// FromBytes sets it.
        /// </summary>
        private bool isset;

        /// <summary>
        /// Bit positions and masks for the two control registers. The *Bit values are bit indexes
        /// passed to GetBit, and the *Mask values are ANDed with the register byte and then shifted
        /// down. CRCMask and SlwSyncMask both cover bits 3-4, but they apply to different
        /// registers.
        /// </summary>
        private static readonly byte AutoStartBit = 0x00;
        private static readonly byte XferRecvMask = 0x01;
        private static readonly byte NCountMask = 0xE0;
        private static readonly byte PulsePauseBit = 0x00;
        private static readonly byte SlwEchoBit = 0x05;
        private static readonly byte SpcEnableBit = 0x07;
        private static readonly byte CRCMask = 0x18;
        private static readonly byte FwdEchoMask = 0x06;
        private static readonly byte SlwSyncMask = 0x18;

        private bool autoStart;

        /// <summary>
        /// Three bits on the wire (bits 5-7 of register 1), so only values 0..7 survive a round
        /// trip through GetBytes and FromBytes.
        /// </summary>
        private byte nibbleCount;

        private bool pulsePause;

        private bool spcEnabled;

        /// <summary>
        /// Holds the wire value divided by 100: FromBytes divides by 100 and GetBytes multiplies by
        /// 100.
        /// </summary>
        private uint unitTime;

        private ushort pulsePauseFramePeriod;

        private Direction direction;

        private CrcMode crcMode;

        private ForwardEchoMode fwdEchoMode;

        private SlowChannelMode slowChannelMode;

        private int _id;
        private bool _showBindingWarning;

        #endregion

        #region getter / setters

        /// <summary>
        /// Boolean if the channel has been started.
        /// </summary>
        public bool Started
        {
            get { return started; }
            set
            {
                if (started == value)
                {
                    return;
                }
                OnPropertyChanged(ref started, value);
            }
        }

        public bool IsTX
        {
            get
            {
                // Any direction other than Tx reads as false.
                return direction == Direction.Tx;
            }
        }

        public int ChannelID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(PropertyChangedArgs.ChannelID);
                }
            }
        }

        public bool ShowBindingWarning
        {
            get { return _showBindingWarning; }
            set
            {
                if (_showBindingWarning != value)
                {
                    _showBindingWarning = value;
                    RaisePropertyChanged(PropertyChangedArgs.ShowBindingWarning);
                }
            }
        }

        public SlowChannelMode SlowChannelMode
        {
            get { return slowChannelMode; }
            set
            {
                if (slowChannelMode == value)
                {
                    return;
                }
                // The configuration setters go through OnTrackedPropertyChanged, whereas Started
                // and IsSet use OnPropertyChanged.
                OnTrackedPropertyChanged(ref slowChannelMode, value, true);
                RaisePropertyChanged(PropertyChangedArgs.SlowChannelMode);
            }
        }

        public bool AutoStart
        {
            get { return autoStart; }
            set
            {
                if (autoStart == value)
                {
                    return;
                }
                OnTrackedPropertyChanged(ref autoStart, value, true);
                RaisePropertyChanged(PropertyChangedArgs.AutoStart);
            }
        }

        public Direction Direction
        {
            get { return direction; }
            set
            {
                if (direction == value)
                {
                    return;
                }
                // IsTX is derived from direction, so its change is announced together with
                // Direction's.
                OnTrackedPropertyChanged(ref direction, value, true);
                InvokePropertyChanged(nameof(IsTX));
                RaisePropertyChanged(PropertyChangedArgs.IsTX);
                RaisePropertyChanged(PropertyChangedArgs.Direction);
            }
        }

        public CrcMode CrcMode
        {
            get { return crcMode; }
            set
            {
                if (crcMode == value)
                {
                    return;
                }
                OnTrackedPropertyChanged(ref crcMode, value, true);
                RaisePropertyChanged(PropertyChangedArgs.CrcMode);
            }
        }

        public byte NibbleCount
        {
            get { return nibbleCount; }
            set
            {
                if (nibbleCount == value)
                {
                    return;
                }
                // FrameTimeMin and FrameTimeMax are computed from nibbleCount, unitTime and
                // PulsePause, so each of those setters re-announces both.
                OnTrackedPropertyChanged(ref nibbleCount, value, true);
                InvokePropertyChanged(nameof(FrameTimeMax));
                InvokePropertyChanged(nameof(FrameTimeMin));
                RaisePropertyChanged(PropertyChangedArgs.FrameTimeMax);
                RaisePropertyChanged(PropertyChangedArgs.FrameTimeMin);
                RaisePropertyChanged(PropertyChangedArgs.NibbleCount);
            }
        }

        public bool PulsePause
        {
            get { return pulsePause; }
            set
            {
                if (pulsePause == value)
                {
                    return;
                }
                OnTrackedPropertyChanged(ref pulsePause, value, true);
                InvokePropertyChanged(nameof(FrameTimeMin));
                InvokePropertyChanged(nameof(FrameTimeMax));
                RaisePropertyChanged(PropertyChangedArgs.FrameTimeMax);
                RaisePropertyChanged(PropertyChangedArgs.FrameTimeMin);
                RaisePropertyChanged(PropertyChangedArgs.PulsePause);
            }
        }

        public bool SPCEnabled
        {
            get { return spcEnabled; }
            set
            {
                if (spcEnabled == value)
                {
                    return;
                }
                OnTrackedPropertyChanged(ref spcEnabled, value, true);
                RaisePropertyChanged(PropertyChangedArgs.SPCEnabled);
            }
        }

        public uint UnitTime
        {
            get { return unitTime; }
            set
            {
                if (unitTime == value)
                {
                    return;
                }
                OnTrackedPropertyChanged(ref unitTime, value, true);
                InvokePropertyChanged(nameof(FrameTimeMax));
                InvokePropertyChanged(nameof(FrameTimeMin));
                RaisePropertyChanged(PropertyChangedArgs.FrameTimeMax);
                RaisePropertyChanged(PropertyChangedArgs.FrameTimeMin);
                RaisePropertyChanged(PropertyChangedArgs.UnitTime);
            }
        }

        public ushort PulsePauseFramePeriod
        {
            get { return pulsePauseFramePeriod; }
            set
            {
                if (pulsePauseFramePeriod == value)
                {
                    return;
                }
                OnTrackedPropertyChanged(ref pulsePauseFramePeriod, value, true);
                RaisePropertyChanged(PropertyChangedArgs.PulsePauseFramePeriod);
            }
        }

        public ForwardEchoMode FwEchoMode
        {
            get { return fwdEchoMode; }
            set
            {
                if (fwdEchoMode == value)
                {
                    return;
                }
                OnTrackedPropertyChanged(ref fwdEchoMode, value, true);
                RaisePropertyChanged(PropertyChangedArgs.FwEchoMode);
            }
        }

        public bool IsSet
        {
            get { return isset; }
            private set
            {
                if (isset == value)
                {
                    return;
                }
                OnPropertyChanged(ref isset, value);
            }
        }

        public ushort FrameTimeMin
        {
            get
            {
                // Without pulse pause the frame-time window is unbounded: the minimum is 0 here
                // and the maximum is 65535 in FrameTimeMax.
                if (!PulsePause)
                    return 0;

                // Example: with nibbleCount 6 and unitTime 3, the result is (120 + 27*6) * 3 =
                // 846. Larger products are clamped to 65535 before the cast.
                return (ushort)Math.Min((120 + 27 * nibbleCount) * unitTime, ushort.MaxValue);
            }
        }

        public ushort FrameTimeMax
        {
            get
            {
                if (!PulsePause)
                    return ushort.MaxValue;

                // The int term times the uint unitTime is evaluated as long, so the product can't
                // wrap before the clamp. Example: nibbleCount 6 and unitTime 3 give (848 + 72) * 3
                // = 2760.
                return (ushort)Math.Min((848 + 12 * nibbleCount) * unitTime, ushort.MaxValue);
            }
        }

        #endregion getter / setters

        #region ctor

        public Channel(byte id)
        {
            // ChannelID is assigned and announced before the id is checked.
            ChannelID = id;
            // Only ids 1 and 2 map to a MessageID command group, and any other id throws, so a
            // constructed Channel always has all five command bytes assigned.
            switch (id)
            {
                case 1:
                    {
                        readChannelCfgCommand = MessageID.Channel1.ReadConfig;
                        writeChannelCfgCommand = MessageID.Channel1.WriteConfig;
                        startChannelCommand = MessageID.Channel1.Start;
                        stopChannelCommand = MessageID.Channel1.Stop;
                        xferChannelDataCommand = MessageID.Channel1.Send;
                        break;
                    }

                case 2:
                    {
                        readChannelCfgCommand = MessageID.Channel2.ReadConfig;
                        writeChannelCfgCommand = MessageID.Channel2.WriteConfig;
                        startChannelCommand = MessageID.Channel2.Start;
                        stopChannelCommand = MessageID.Channel2.Stop;
                        xferChannelDataCommand = MessageID.Channel2.Send;
                        break;
                    }

                default:
                    throw new Exception($"Channel ID {id} not supported.");
            }
        }

        #endregion ctor

        #region methods

        /// <summary>
        /// Reads the configuration of this channel of attached device to <see cref="ModelBase"/>.
        /// </summary>
        /// <param name="port"><see cref="IPort"/> interface.</param>
        public void ReadConfiguration(IPort port)
        {
            // A null port turns this and the other send methods into silent no-ops.
            if (port == null)
            {
                return;
            }

            // Sends the read request with an empty payload; this method neither waits for nor
            // parses a reply.
            port.Send(readChannelCfgCommand, new byte[0]);
        }

        /// <summary>
        /// Writes the configuration of <see cref="ModelBase"/> to attached device.
        /// </summary>
        /// <param name="port"><see cref="IPort"/> interface.</param>
        public void WriteConfiguration(IPort port)
        {
            // Unlike the other send methods, a null port doesn't skip the rest here: AcceptChanges
            // still runs even though nothing was sent.
            if (port != null)
            {
                port.Send(writeChannelCfgCommand, GetBytes());
            }

            AcceptChanges();
        }

        /// <summary>
        /// Sends a command to start the channel communication.
        /// </summary>
        /// <param name="port"><see cref="IPort"/> interface.</param>
        public void StartChannel(IPort port)
        {
            if (port == null)
            {
                return;
            }

            port.Send(startChannelCommand, new byte[0]);
        }

        /// <summary>
        /// Sends a command to stop the channel communication.
        /// </summary>
        /// <param name="port"><see cref="IPort"/> interface.</param>
        public void StopChannel(IPort port)
        {
            if (port == null)
            {
                return;
            }

            port.Send(stopChannelCommand, new byte[0]);
        }

        /// <summary>
        /// Transmits a arbitrary <see cref="byte"/> array on the remote channel according to the configuration.
        /// </summary>
        /// <param name="port"><see cref="IPort"/> interface.</param>
        /// <param name="data"><see cref="byte"/> array.</param>
        public void SendFrame(IPort port, byte[] data)
        {
            if (port == null)
            {
                return;
            }

            port.Send(xferChannelDataCommand, data);
        }

        /// <summary>
        /// Expects at least six bytes in the layout GetBytes produces; a shorter array throws
        /// IndexOutOfRangeException when indexed. Each field is set through its property, so any
        /// value that changes is tracked and announced.
        /// </summary>
        public void FromBytes(byte[] data)
        {
            ParseControlRegister1(data[0]);

            ParseControlRegister2(data[1]);

            // The raw 16-bit value is divided by 100 with integer division, which drops the
            // remainder. For example, raw 350 gives UnitTime 3, and GetBytes later writes 300. The
            // two bytes are combined in BitConverter's host byte order.
            UnitTime = BitConverter.ToUInt16(new byte[] { data[2], data[3] }, 0) / 100u;

            PulsePauseFramePeriod = BitConverter.ToUInt16(new byte[] { data[4], data[5] }, 0);

            GetBytes();

            // IsSet turns true only after every field has been parsed.
            IsSet = true;
        }

        /// <summary>
        /// Gets the byte[] of configured channel.
        /// </summary>
        /// <returns><see cref="byte[]"/>Configured frame.</returns>
        public byte[] GetBytes()
        {
            // unitTime * 100 is cast to ushort, so it wraps above 655: 700 * 100 = 70000 becomes
            // 4464.
            byte[] _unitTime = BitConverter.GetBytes((ushort)(unitTime * 100));
            byte[] _pulsePauseFramePeriod = BitConverter.GetBytes(pulsePauseFramePeriod);
            // Layout: [0] register 1, [1] register 2, [2..3] unit time times 100, [4..5]
            // pulse-pause frame period. Each 16-bit value is in BitConverter's host byte order.
            return new byte[] { BuildRegister1(), BuildRegister2(), _unitTime[0], _unitTime[1], _pulsePauseFramePeriod[0], _pulsePauseFramePeriod[1] };
        }

        /// <summary>
        /// Parses the control register 1 into internal variables.
        /// </summary>
        /// <param name="b">Register byte.</param>
        private void ParseControlRegister1(byte b)
        {
            AutoStart = b.GetBit(AutoStartBit);
            // Bit 2 set means Rx; bit 2 clear means Tx.
            Direction = b.GetBit(2) ? Direction.Rx : Direction.Tx;
            // Example: register 0xD5 (1101 0101) gives AutoStart true, Rx because bit 2 is set,
            // CrcMode (0x10 >> 3) = 2 and NibbleCount (0xC0 >> 5) = 6.
            CrcMode = (CrcMode)((b & CRCMask) >> 3);
            NibbleCount = (byte)((b & NCountMask) >> 5);
        }

        /// <summary>
        /// Parses the control register 2 into internal variables.
        /// </summary>
        /// <param name="b">Register byte.</param>
        private void ParseControlRegister2(byte b)
        {
            // Reads the same layout BuildRegister2 writes, and bits 5 and 6 are ignored. Example:
            // 0x8B (1000 1011) gives FwEchoMode 1, PulsePause true, SPCEnabled true and
            // SlowChannelMode 1.
            FwEchoMode = (ForwardEchoMode)((b & FwdEchoMask) >> 1);
            PulsePause = b.GetBit(PulsePauseBit);
            SPCEnabled = b.GetBit(SpcEnableBit);
            SlowChannelMode = (SlowChannelMode)((b & SlwSyncMask) >> 3);
        }

        /// <summary>
        /// Builds the register byte from current internal variables for control register 1.
        /// </summary>
        /// <returns>Control register 1 as <see cref="byte"/>.</returns>
        private byte BuildRegister1()
        {
            byte b = 0;

            if (autoStart)
                b |= 1;

            // Direction's numeric value is ORed in unshifted, so FromBytes, which tests bit 2,
            // reads it back as written only if Rx's value sets bit 2 and Tx's value is zero.
            b |= (byte)direction;

            // The shift binds tighter than |, so crcMode lands in bits 3-4; a value above 3 would
            // spill into the nibble-count bits.
            b = (byte)(b | (byte)crcMode << 3);

            // Bits 5-7. The byte cast drops any nibbleCount bits above 7: 9 << 5 = 288 becomes 32,
            // which reads back as 1.
            b = (byte)(b | (nibbleCount << 5));

            return b;
        }

        /// <summary>
        /// Builds the register byte from current internal variables for control register 2.
        /// </summary>
        /// <returns>Control register 2 as <see cref="byte"/>.</returns>
        private byte BuildRegister2()
        {
            //Bit 0 Individual control flow (0) or pulse pause control flow (1)
            //Bit 1-2 Forward echo
            //Bit 3-4 slow channel mode
            //Bit 7 SPC enable
            byte b = 0;

            if (pulsePause)
                b |= 1;

            // fwdEchoMode is shifted into bits 1-2 and slowChannelMode into bits 3-4; a value
            // above 3 would overlap the next field.
            b = (byte)(b | (byte)fwdEchoMode << 1);

            b = (byte)(b | (byte)slowChannelMode << 3);

            if (spcEnabled)
                b |= 0x80;

            return b;
        }

        public override string ToString()
        {
            // Reports only ModelBase's IsChanged flag, not the field values.
            return $"Configuration is modified: {IsChanged}";
        }

        #endregion methods
    }
}
