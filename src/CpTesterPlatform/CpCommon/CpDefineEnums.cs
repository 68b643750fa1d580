namespace CpTesterPlatform.CpCommon
{
    public enum CpSystemStatus { NONE, INI, STANDBY, PASS, FAIL }

    public enum CpStationStatus { READY, STANDBY, INITIALIZED, SETUP, RUNNING, PAUSED, STOPPED }

    public enum StationEnableState { Disable, ENABLE }

    public enum TcType { MMXX, SIEH }

    public enum TcEFList { e, f }

    public enum TcGate { H, R, S, T, Q, X }

    public enum TsResult { RESULT_NO_ERROR, RESULT_ERROR, RESULT_EXCEPTION, RESULT_NONE_TEST }

    public enum TsActivate { ACT, NOTACT }

    /// <summary> Columns of the step table, in the order CpTsShell.GetTStepSgRowValues fills them. </summary>
    public enum UiCpDefineEnumGridViewTestStep { STEP_NUM, FUNCTION, MO, LIM_L, LIM_U }

    /// <summary> Columns of the measuring log, in the order CpTsShell.CreateMeasuringLogString fills them. </summary>
    public enum UiCpDefineEnumGridViewTStepMeasuringLog { STEP_NUM, FUNCTION, MO, LIM_L, VAL, LIM_U, RESULT, SPENT_TIME }

    /// <summary> The header rows of a measuring log, named as the properties of CpLogHeader. </summary>
    public enum UiCpDefineEnumTsCsvLogHeader
    {
        PART_ID, ST_TIME, DURATION, RESULT, ERROR_CODE, TESTER, WORK_POSITION, CHANNEL, CP_VERSION, PATH,
        HW_NUMBER, SW_NUMBER, CUSTOMER_NUMBER, PHASE, ENGINE, TYPE, TEMP, HUM, CONTROL, COMMENT
    }
}
