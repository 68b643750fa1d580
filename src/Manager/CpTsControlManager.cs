/*
 * Builds a tree of CONDITION_LINK nodes that mirrors how while, repeat and if steps nest in a
 * test-step list, and finds a node again by its step number. LinkConditionPhrase walks the steps
 * in list order. An opener adds a child under the currently open node and opens it, and an end
 * step closes the innermost open node and returns to its parent. The root ConditionList is a fresh
 * node with step number 0 that only holds the top-level openers. SetEscapeCondition points a chain
 * of linked nodes at a shared escape node.
 */
using CpCommon;
using CpTesterPlatform.CpApplication.CpApplicationIntrf;
using CpTesterPlatform.CpCommon;
using PsCommon.Enum;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CpTesterPlatform.CpApplication.Manager
{
    // Start-End condition(IF-ELSE,REPEAT-ENDREPEAT, WHILE-ENDWHILE) handle 
    public class CpTsControlManager : ITsCtrlManager
    {
        #region Inner Class Definition  
        public class CONDITION_LINK
        {                        
            /// <summary>
            /// Set from the opener's function number by a numeric cast, so its value follows the fn
            /// numbering.
            /// </summary>
            public PsCommon.Enum.eVERZWEIGUNG eCommand = eVERZWEIGUNG.VOID;
            public int StepNum = 0;
            public CONDITION_LINK StartCondition
            {
                get;
                set;
            } = null;
            public CONDITION_LINK EscapeCondition
            {
                get;
                set;
            } = null;
            // embeded condition junstion, chainig two links
            public CONDITION_LINK LinkedCondition
            {
                get;
                set;
            } = null;

            public List<CONDITION_LINK> Children_Links = new List<CONDITION_LINK>();
            public CONDITION_LINK Parent_Link = null;

            // For multiple links on top of one node in case of embeded scenario
            // The links that will be ignored
            public bool LinkTerminated
            {
                get;
                set;
            } = false;
            
            public CONDITION_LINK FindChildrenLink(int nStepNum, CONDITION_LINK parentLink)
            {
                // The direct children of parentLink are compared first; the node the method is
                // called on plays no part.
                CONDITION_LINK foundLink = (parentLink != null) ? parentLink.Children_Links.Where(x => x.StepNum == nStepNum).FirstOrDefault() : null;
              
                CONDITION_LINK result = (foundLink != null) ? foundLink : ((Func<CONDITION_LINK>)(() => {
                    // When no direct child matched, each child's subtree is searched in turn and
                    // the first hit ends the search. Null means no node in the tree has that step
                    // number.
                    foreach (CONDITION_LINK child in parentLink.Children_Links)
                    {
                        CONDITION_LINK childLink = child.FindChildrenLink(nStepNum, child);
                        if (childLink != null)
                        {
                            foundLink = childLink;
                            break;
                        }
                            

                    }
                    return foundLink;
                }))();

                return result;
            }
        }
        #endregion

        #region Local ITsCtrlManager
        public CONDITION_LINK ConditionList { get; set; } = new CONDITION_LINK();
        public CONDITION_LINK Last_Exe_Cond { get; set; } = null;


        #endregion 
        #region Ctor
        public CpTsControlManager()
        {
           
        }
        #endregion

        #region Local Function
        public CONDITION_LINK FindControlLink(int nStepNum)
        {
            return ConditionList.FindChildrenLink(nStepNum, ConditionList);
        }

        public bool LinkConditionPhrase(ITsManager tsMng)
        {            
            // The old tree is dropped before the walk, so even a failed call leaves a new,
            // possibly partial tree.
            ConditionList = new CONDITION_LINK();            

            var result = ExceptionHandler.TryFunc<bool>(() =>
            {                
                CONDITION_LINK current = ConditionList;
                CONDITION_LINK parent = ConditionList;

                for (var i = 0; i < tsMng.LstTestSteps.Count; i += 1)
                {
                    var cTsShell = tsMng.getTStepByIndex(i);
                    // Steps whose function type is not NORMAL_FUNCTION are skipped even when their
                    // number is an opener or end function.
                    if ((cTsShell.TStepPro.nFNo == fn.wh || cTsShell.TStepPro.nFNo == fn.re || cTsShell.TStepPro.nFNo == fn.If)
                        && (cTsShell.TStepPro.eFunctionType == FunctionType.NORMAL_FUNCTION))
                    {
                        // Each opener gets a node of its own under the enclosing one.
                        current = new CONDITION_LINK();
                        current.Parent_Link = parent;
                                                
                        parent.Children_Links.Add(current);
                        parent = current;
                        if(current.StartCondition == null)
                            current.StartCondition = current;
                        
                        current.eCommand = (eVERZWEIGUNG)cTsShell.TStepPro.nFNo;
                        current.StepNum = cTsShell.TStepPro.nStepNum;
                    }
                    else if ((cTsShell.TStepPro.nFNo == fn.endwh || cTsShell.TStepPro.nFNo == fn.endre || cTsShell.TStepPro.nFNo == fn.endif)
                            && (cTsShell.TStepPro.eFunctionType == FunctionType.NORMAL_FUNCTION))
                    {                        
                        // Any of the three end functions closes the innermost open node, whatever
                        // its kind, and marks it as escaping to itself.
                        current.EscapeCondition = current;
                        // if both the IF-ENDIF is not nested
                        if (current.Parent_Link == null)
                        {
                            // For multiple links on top of one node in case of Non-embeded scenario                            
                            ConditionList.LinkTerminated = true;
                            // This is reached when an end step arrives while only the root is
                            // open, that is, with more end steps than openers so far. The root is
                            // flagged and the walk stops, leaving later steps unlinked.
                            return (true);
                        }                        
                        // Example: IF at 10, WHILE at 20, ENDWHILE at 30, ENDIF at 40. IF opens
                        // node 10 under the root and WHILE opens node 20 under it. ENDWHILE closes
                        // 20 and goes back to 10, and ENDIF closes 10 and goes back to the root.
                        parent = current = current.Parent_Link;
                        
                    }
                    else
                    {                                                 
                        continue;
                    }
                }                
                return (true);    
            });

            // Any exception during the walk is logged and reported as false; otherwise the result
            // is true.
            if (result.HasException)
            {
                UtilTextMessageEdits.UtilTextMsgToConsole("Failed to make a link between 'WHILE'-'ENDWHILE' functions.", ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.NORMAL);
                UtilTextMessageEdits.UtilTextMsgToConsole("\t- Reason : " + result.Exception.Message, ConsoleColor.White, CpDefineEnumDebugPrintLogLevel.NORMAL);
                return (false);
            }
            else
                return result.Result;
        }
        
        public void SetEscapeCondition(CONDITION_LINK CurrentCondition, CONDITION_LINK ChildConditionLink)
        {
            // for all nodes to have a common escape node. for multi-scenario -(if-endif, for-endfor, while-endwhile)
            CONDITION_LINK link = CurrentCondition.StartCondition;
            // Starting at the chain's start node, each node is pointed at ChildConditionLink and
            // the walk follows LinkedCondition. It stops at the first node whose escape is already
            // itself, which is what an end step sets in LinkConditionPhrase.
            while (link.EscapeCondition != link)
            {
                link.EscapeCondition = ChildConditionLink;
                link = link.LinkedCondition;
            }
        }


        #endregion 
    }
}
