/*
 * Carries an integer ID, a byte payload and an optional time value together, all set through the
 * constructor and left writable.
 */
using System;

namespace MediaConverterPCApp.Logic
{
    public class DataEventArgs
    {
        public int ID { get; set; }
        public byte[] Data { get; set; }
        public long? TimeSpan { get; set; }

        public DataEventArgs(int id, byte[] data, long? timeSpan = null)
        {
            ID = id;
            Data = data;
            TimeSpan = timeSpan;
        }
    }
}
