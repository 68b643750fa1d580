// Stand-in for the test-list parser library (PsKGaudi, the ParserApiDll of the configuration), which is
// not served here: the plain data holders of a parsed test list that a caller hands in. No parser.
using System.Collections.Generic;
using PsCommon;
using PsCommon.Enum;
using PsKGaudi.Parser.PsCCSSTDFn;

namespace PsKGaudi.Common
{
    /// <summary> A test variable: its value and the format it is kept in. </summary>
    public class CpGlbVarBase
    {
        public object RawValue { get; set; }
        public CpStringFormat Format { get; set; } = CpStringFormat.PsCommon_CpStringFormat_STRING;

        public CpGlbVarBase(string strValue)
        {
            RawValue = strValue;
        }
    }
}

namespace PsKGaudi.Parser.PsCCSSTDFn
{
    /// <summary> One wiring entry of a step: pin alias, its positive pin and the dimension of the value. </summary>
    public class PsCCSStdWiring
    {
        public string PinAlias { get; set; } = string.Empty;
        public string PinPositive { get; set; } = string.Empty;
        public CpSpecDimension ValueType { get; set; }
    }

    /// <summary> One parsed test step; a macro step holds its modules. </summary>
    public class PsCCSStdStep
    {
        public int StepNum { get; set; }
        public string STDIxdalinName { get; set; } = string.Empty;
        public fn FunctionNo { get; set; }
        public FunctionType FunctionType { get; set; } = FunctionType.NORMAL_FUNCTION;
        public string MO { get; set; } = string.Empty;
        public string LowerLimit { get; set; } = string.Empty;
        public string UpperLimit { get; set; } = string.Empty;
        public string[] MacroGlobalVariables { get; set; } = new string[0];
        public List<PsCCSStdStep> Modules { get; set; } = new List<PsCCSStdStep>();

        public string GetMO() { return MO; }
        public List<PsCCSStdStep> GetModuleList() { return Modules; }
    }
}

namespace PsKGaudi.Parser.PsCCS
{
    public class PsCCSTestListInfo
    {
        public string Variant { get; set; } = string.Empty;
    }

    /// <summary> A parsed test list: its steps in file order and its header information. </summary>
    public class PsCCSGaudiFile
    {
        public List<PsCCSStdStep> ListTestStep { get; set; } = new List<PsCCSStdStep>();
        public PsCCSTestListInfo TestListInfo { get; set; } = new PsCCSTestListInfo();
    }
}
