using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Bit, array, enum attribute and queue helpers used by the models and the main window.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Whether the given bit (0 is the lowest) is set.
        /// </summary>
        public static bool GetBit(this byte value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }

        /// <summary>
        /// Bits startBit to endBit inclusive, shifted down; (0, 7) is the whole byte.
        /// </summary>
        public static int GetIntSubsetFromByte(this byte value, int startBit, int endBit)
        {
            return (value >> startBit) & ((1 << (endBit - startBit + 1)) - 1);
        }

        /// <summary>
        /// A copy of length items starting at index.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// The enum member's first attribute of type T, or null when it has none.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum value) where T : Attribute
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttributes<T>(false).FirstOrDefault();
        }

        /// <summary>
        /// Takes out every item.
        /// </summary>
        public static void Clear<T>(this BlockingCollection<T> collection)
        {
            while (collection.TryTake(out _))
            {
            }
        }
    }
}
