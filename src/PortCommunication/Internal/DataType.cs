/*
 * Element types of port data; reordering the members changes the implicit values 0 to 8 that
 * native calls receive.
 */
namespace torneTec.Veos.Components.PortCommunication.Internal
{
    internal enum DataType : sbyte
    {
        Float64,
        Float32,
        UInt32,
        UInt16,
        UInt8,
        Int32,
        Int16,
        Int8,
        Bool
    }
}
