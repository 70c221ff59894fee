using System.Buffers.Binary;

namespace Component.Mission
{
    /// <summary>
    /// One fly command: its token id and its four parameters.
    /// </summary>
    public class FlyCmdItem
    {
        public FlyCmdItem(byte id, ushort p1, ushort p2, FlyFloat p3, FlyFloat p4)
        {
            Id = id;
            P1 = p1;
            P2 = p2;
            P3 = p3;
            P4 = p4;
        }

        public byte Id { get; }

        public ushort P1 { get; }

        public ushort P2 { get; }

        public FlyFloat P3 { get; }

        public FlyFloat P4 { get; }
    }

    /// <summary>
    /// A decimal parameter, kept as a 32-bit float.
    /// </summary>
    public readonly struct FlyFloat
    {
        private readonly float _value;

        public FlyFloat(float value)
        {
            _value = value;
        }

        /// <summary>
        /// The float's 4 bytes, little-endian.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                byte[] bytes = new byte[4];
                BinaryPrimitives.WriteSingleLittleEndian(bytes, _value);
                return bytes;
            }
        }
    }
}
