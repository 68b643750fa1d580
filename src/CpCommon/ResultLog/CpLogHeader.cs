/*
 * Holds the header values of a measuring log as strings, named after the header rows, and pairs a
 * header with the step shells whose results belong to it.
 */
using System.Collections.Generic;
using CpTesterPlatform.CpTStepFncBase.BaseClass;

namespace CpCommon.ResultLog
{
    /// <summary>
    /// The header block of a measuring log; each property is one row of UiCpDefineEnumTsCsvLogHeader.
    /// </summary>
    public class CpLogHeader
    {
        /// <summary>
        /// Every header value starts empty, so a header with only PART_ID set, as the example
        /// builds it, has empty strings in all other rows.
        /// </summary>
        public string PART_ID { get; set; } = string.Empty;
        public string ST_TIME { get; set; } = string.Empty;
        public string DURATION { get; set; } = string.Empty;
        public string RESULT { get; set; } = string.Empty;
        public string ERROR_CODE { get; set; } = string.Empty;
        public string TESTER { get; set; } = string.Empty;
        public string WORK_POSITION { get; set; } = string.Empty;
        public string CHANNEL { get; set; } = string.Empty;
        public string CP_VERSION { get; set; } = string.Empty;
        public string PATH { get; set; } = string.Empty;
        public string HW_NUMBER { get; set; } = string.Empty;
        public string SW_NUMBER { get; set; } = string.Empty;
        public string CUSTOMER_NUMBER { get; set; } = string.Empty;
        public string PHASE { get; set; } = string.Empty;
        public string ENGINE { get; set; } = string.Empty;
        public string TYPE { get; set; } = string.Empty;
        public string TEMP { get; set; } = string.Empty;
        public string HUM { get; set; } = string.Empty;
        public string CONTROL { get; set; } = string.Empty;
        public string COMMENT { get; set; } = string.Empty;
    }

    public class CpLogData
    {
        /// <summary>
        /// Both properties of CpLogData have no initializer and stay null until set.
        /// </summary>
        public CpLogHeader LogHeader { get; set; }
        public List<CpTsShell> ResultData { get; set; }
    }
}
