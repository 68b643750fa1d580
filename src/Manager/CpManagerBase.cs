/*
 * Base for step managers. Its four virtual step accessors return null or false unless a subclass
 * overrides them, so a manager that does not override them yields no steps and never reports being
 * finished.
 */
using CpTesterPlatform.CpTStepFncBase.BaseClass;

namespace CpTesterPlatform.CpApplication.Manager
{
     public class CpManagerBase
    {
        public CpManagerBase()
        {
            
        }        
                
        public virtual CpTsShell getTStepInitNum()
        {
            return null;
        }
        public virtual CpTsShell getTStepByNum(int nStepNum)
        {
            return null;
        }
        public virtual CpTsShell getTStepByIndex(int nOrderInList)
        {
            return null;
        }
        public virtual bool isFinished(int nCrtOrder)
        {
            return false;
        }
    }
}
