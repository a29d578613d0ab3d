/*
 * Converts between System.Guid and a 16-byte UUID held in big-endian field order, which NodeState
 * embeds in its sequential layout. Guid.ToByteArray gives the first three Guid fields
 * little-endian, so the constructor reverses those byte groups and ToGuid reassembles them; the
 * two implicit conversions therefore round-trip.
 */
using System;

namespace torneTec.Veos.Components.PortCommunication.Internal
{
    // The boost uuid binary structure is described in
    // [UUID representation](https://en.wikipedia.org/wiki/Universally_unique_identifier#Binary_Encoding) .
    internal struct BoostUuid
    {
        private readonly byte b0, b1, b2, b3, b4, b5, b6, b7, b8, b9, b10, b11, b12, b13, b14, b15;

        public BoostUuid(Guid mg)
        {
            var ba = mg.ToByteArray();
            // Example: for 00112233-4455-6677-8899-aabbccddeeff, ToByteArray yields 33 22 11 00 55
            // 44 77 66 88 99 …, so b0 to b7 become 00 11 22 33 44 55 66 77.
            b0 = ba[3];
            b1 = ba[2];
            b2 = ba[1];
            b3 = ba[0];
            b4 = ba[5];
            b5 = ba[4];
            b6 = ba[7];
            b7 = ba[6];
            b8 = ba[8];
            b9 = ba[9];
            b10 = ba[10];
            b11 = ba[11];
            b12 = ba[12];
            b13 = ba[13];
            b14 = ba[14];
            b15 = ba[15];
        }

        public static implicit operator Guid(BoostUuid bu)
        {
            return bu.ToGuid();
        }

        public static implicit operator BoostUuid(Guid mg)
        {
            return new BoostUuid(mg);
        }

        public Guid ToGuid()
        {
            var a = b0 << 24 | b1 << 16 | b2 << 8 | b3;
            // Example: bytes AB and CD give 0xABCD, which wraps to the short -21555; the Guid
            // constructor keeps the bit pattern.
            var b = (short)(b4 << 8 | b5);
            var c = (short)(b6 << 8 | b7);

            return new Guid(a, b, c, b8, b9, b10, b11, b12, b13, b14, b15);
        }

        public override string ToString()
        {
            return $@"{b0:x2}{b1:x2}{b2:x2}{b3:x2}-{b4:x2}{b5:x2}-{b6:x2}{b7:x2}-{b8:x2}{b9:x2}-{b10:x2}{b11:x2}{b12:x2}{b13:x2}{b14:x2}{b15:x2}";
        }
    }
}
