/*
 * Models a message with a bindable channel and status byte plus a fixed data buffer. The setters
 * skip equal values and otherwise store through ModelBase.OnPropertyChanged, which names the
 * property after the calling setter.
 */
namespace MediaConverterPCApp.Logic
{
    public class Message : ModelBase, IMessage
    {
        public Channel Channel
        {
            get => channel;
            set
            {
                if (Equals(channel, value))
                    return;
                OnPropertyChanged(ref channel, value);
            }
        }
        
        public byte Status
        {
            get => status;
            set
            {
                if(status == value)
                    return;
                OnPropertyChanged(ref status, value);
            }
        }

        /// <summary>
        /// Hands out the buffer itself, so callers write into the six bytes directly.
        /// </summary>
        public byte[] Data => data;

        private Channel channel;
        private byte[] data;
        private byte status;

        public Message()
        {
            data = new byte[6];
            
        }

        public byte[] GetBytes()
        {
            return null;
        }
    }
}
