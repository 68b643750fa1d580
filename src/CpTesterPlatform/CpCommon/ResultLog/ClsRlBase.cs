using System.Collections.Generic;

namespace CpTesterPlatform.CpCommon.ResultLog
{
    public class ClsRlCoreLog
    {
        /// <summary> True marks a step that ended in error. </summary>
        public bool TsResult { get; set; } = false;
    }

    /// <summary> The result of one test step. </summary>
    public class ClsRlBase
    {
        public ClsRlCoreLog coreLog { get; } = new ClsRlCoreLog();
        public long SpendTime { get; set; } = 0;

        public void InitResult()
        {
            coreLog.TsResult = false;
            SpendTime = 0;
        }
    }

    /// <summary> The result of a measuring step: the value and the sampled data around the trigger. </summary>
    public class ClsRlMeasuring : ClsRlBase
    {
        public string MeasuredValue { get; set; } = string.Empty;
        public TsResult TsMeasuringResult { get; set; } = TsResult.RESULT_NONE_TEST;
        public List<double> MeasuredDataArray { get; set; } = new List<double>();
        public long TrgStartIndex { get; set; } = 0;
        public long TrgEndIndex { get; set; } = 0;
        public double SamplingRate { get; set; } = 0;
        public double TrgValue { get; set; } = 0;
        public string XAxisUnit { get; set; } = string.Empty;
        public string YAxisUnit { get; set; } = string.Empty;
    }
}
