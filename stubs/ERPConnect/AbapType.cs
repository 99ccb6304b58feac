// Stand-in for the SAP connector library ERPConnect, which is not on this machine: only the ABAP types
// that 001_WellanoDistillery names.
namespace ERPConnect
{
    /// <summary>
    /// Data type of an ABAP field as delivered by SAP.
    /// </summary>
    public enum AbapType
    {
        Character,
        CharVarying,
        Date,
        Time,
        PackedNumber,
        SignedInteger,
        FloatingPoint,
        TransOccurVar,
        NullTerminatedString,
        Packedbyte,
        Pinteger,
        Puinteger
    }
}
