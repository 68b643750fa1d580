namespace CpTesterPlatform.CpTStepFncBase.Interface
{
    /// <summary> Carried by the shell of a print-out step. </summary>
    public interface IPRINTOUT
    {
    }

    /// <summary> Carried by the shell of a wait step. </summary>
    public interface IWARTEN
    {
    }
}
