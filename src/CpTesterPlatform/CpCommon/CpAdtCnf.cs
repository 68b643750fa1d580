using System;
using System.Linq;

namespace CpTesterPlatform.CpCommon
{
    public enum ControBlockProperty { INI, VCC_EVCC }

    public enum CpDefineEnumAdtMuxType { NONE, MK, SK, FGN }

    /// <summary> One field of an adapter line, kept as written. </summary>
    public class CpAdtCnfItem
    {
        public string RawString { get; set; }

        public CpAdtCnfItem(string strRawString)
        {
            RawString = strRawString;
        }
    }

    public class CpAdtCnfBase
    {
        public CpDefineEnumAdtMuxType AdtMuxType { get; protected set; } = CpDefineEnumAdtMuxType.NONE;
    }

    /// <summary>
    /// One adapter line: whitespace-separated "MslUnit PinName BpAddress", e.g. "MSL1 P12 BP.x07";
    /// a missing field is empty.
    /// </summary>
    public class CpAdtCnf : CpAdtCnfBase
    {
        public ControBlockProperty CtrBlockProperty { get; private set; }
        public CpAdtCnfItem AdtMslUnit { get; private set; }
        public CpAdtCnfItem AdtPinName { get; private set; }
        public CpAdtCnfItem AdtBpAddress { get; private set; }

        public CpAdtCnf(string strLine, ControBlockProperty eCtrBlockProperty)
        {
            var fields = strLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            AdtMslUnit = new CpAdtCnfItem(fields.ElementAtOrDefault(0) ?? string.Empty);
            AdtPinName = new CpAdtCnfItem(fields.ElementAtOrDefault(1) ?? string.Empty);
            AdtBpAddress = new CpAdtCnfItem(fields.ElementAtOrDefault(2) ?? string.Empty);
            CtrBlockProperty = eCtrBlockProperty;
        }
    }

    /// <summary> A multiplexer line; its prefix, MK or SK, gives the mux type. </summary>
    public class CpAdtMuxUnit : CpAdtCnf
    {
        public CpAdtMuxUnit(string strLine) : base(strLine, ControBlockProperty.INI)
        {
            AdtMuxType = strLine.StartsWith("MK") ? CpDefineEnumAdtMuxType.MK : CpDefineEnumAdtMuxType.SK;
        }
    }

    /// <summary> A function-generator line (prefix FGN). </summary>
    public class CpAdtFgnUnit : CpAdtCnf
    {
        public CpAdtFgnUnit(string strLine) : base(strLine, ControBlockProperty.INI)
        {
            AdtMuxType = CpDefineEnumAdtMuxType.FGN;
        }
    }

    /// <summary> A control block that a test step drives; the managers only store it. </summary>
    public class ClsTsCtrBlockBase
    {
    }
}
