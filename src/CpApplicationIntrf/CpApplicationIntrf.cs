/*
 * Declares the contracts the managers are seen through: a step manager gives its step shells as a
 * list and by position, a variable manager reads and writes test variables by name with a format,
 * and the remaining interfaces have no members.
 */
using System.Collections.Generic;
using CpTesterPlatform.CpTStepFncBase.BaseClass;
using PsCommon;
using PsKGaudi.Common;

namespace CpTesterPlatform.CpApplication.CpApplicationIntrf
{
    public interface IStnManager
    {
    }

    public interface ITsManager
    {
        List<CpTsShell> LstTestSteps { get; }
        CpTsShell getTStepByIndex(int nIndexInList);
    }

    public interface ICbManager
    {
    }

    public interface IGvManager
    {
        CpGlbVarBase GetValue(string strVariable);
        void SetValue(string strVariable, string strValue, CpStringFormat eFormat);
    }

    public interface ITsCtrlManager
    {
    }

    public interface ITsRepeatProperty
    {
    }

    public interface ITsWhileLoopProperty
    {
    }

    public interface IStnConfigure
    {
    }

    public interface IStnDevVarMapConfigure
    {
    }
}
