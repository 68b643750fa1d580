/*
 * Keeps named variables as a dictionary from name to CpGlbVarBase, seeded with "0" for each
 * declared name, and reads or writes them by name. The static helpers resolve a name against a
 * global and a local manager, global first. Writing a local variable through them also adds it to
 * the global manager, so later lookups find it there. GetValueInVar also understands an indexed
 * form "Name[index]" that reads one element of a list-valued variable. Missing names are handled
 * differently by method: GetValue throws, GetGvValue and SetGvValue log and return null or false,
 * and the static helpers assert in debug builds.
 */
using System.Collections.Generic;
using CpTesterPlatform.CpCommon;
using System;
using PsCommon;
using PsKGaudi.Common;
using System.Linq;
using CpTesterPlatform.CpApplication.CpApplicationIntrf;
using System.Diagnostics;
using CpCommon;

namespace CpTesterPlatform.CpApplication.Manager
{
    public class CpGvManager : Dictionary<string, CpGlbVarBase>, IGvManager
    {
        #region CTOR
        public CpGvManager(string[] arstrGlbVariables)
        {
            ExceptionHandler.TryAction(() => {
                foreach (string StrVar in arstrGlbVariables)
                {
                    // Every declared variable starts with the value "0"; a duplicate name is
                    // declared once.
                    CpGlbVarBase value = new CpGlbVarBase("0");
                    base[StrVar] = value;
                }

            });
        }
        #endregion

        #region VAR HANDLE INTERFACE 
        public bool IsKeyContained(string strKey)
        {
            return ContainsKey(strKey);
        }

        public void ModifyData(string Key, CpGlbVarBase value)
        {
            // The indexer adds the name when it is absent, so unlike SetGvValue this never fails
            // on an unknown name and replaces the whole entry.
            base[Key] = value;
        }

        public void AddKeyData(string Key, CpGlbVarBase value)
        {
            // Dictionary.Add throws on a name that is already present.
            base.Add(Key, value);
        }

        #endregion         

        #region Local Function
        public bool IsKindOfVariable(string strVariable)
        {
            // when strInput Buffer has '&Global variable' in front of string.
            return strVariable.StartsWith("&");
        }
        public CpGlbVarBase GetValue(string strVariable)
        {
            // Throws KeyNotFoundException for an unknown name; GetGvValue is the variant that
            // returns null instead.
            return base[strVariable];            
        }
        
        public void SetValue(string strVariable,object objValue, CpStringFormat eFormat)
        {
            // equals to exexute '&MEWE=objValue' with 'SET' Keyword in bk. with eFormat 

            SetGvValue(strVariable, objValue, eFormat);
        }
        public void SetValue(string strVariable, string strValue, CpStringFormat eFormat)
        {
            // equals to exexute '&MEWE=~Value' with 'SET' Keyword in bk. with eFormat                         
            SetGvValue(strVariable, strValue, eFormat);
        }
        public CpGlbVarBase GetValueWithGlobalLocalAll(IGvManager gvGlobal, IGvManager gvLocal, string strVariable)
        {
            return GetGvValueWithGlobalLocalAllImpl(gvGlobal, gvLocal, strVariable);            
        }
        public void SetValueWithGlobalLocalAll(IGvManager gvGlobal, IGvManager gvLocal, string strVariable,string strValue, CpStringFormat eFormat)
        {
            SetGvValueWithGlobalLocalAllImpl(gvGlobal, gvLocal, strVariable, strValue, eFormat);
        }
        #endregion

        #region Interface function implementation         

        public static bool IsKindOfVariableImpl(string strVariable)
        {
            var result = ExceptionHandler.TryFunc<bool>(() =>
            {
                // Unlike IsKindOfVariable, an '&' anywhere in the text counts here, and a null
                // string ends in an exception that yields false.
                if (!strVariable.Contains('&')) return false;
                else return true;
            });

            return (result.Succeeded) ? result.Result : false;
        }
        public static CpGlbVarBase GetGvValueWithGlobalLocalAllImpl(IGvManager gvGlobal, IGvManager gvLocal, string strVariable)
        {
            var result = ExceptionHandler.TryFunc<CpGlbVarBase>(() =>
            {
                // Surrounding spaces are removed before both lookups, so " &A " finds "&A".
                strVariable = strVariable.Trim();
                CpGlbVarBase value = null;

                if ((gvGlobal as CpGvManager).ContainsKey(strVariable))
                    value = gvGlobal.GetValue(strVariable);
                else if ((gvLocal as CpGvManager).ContainsKey(strVariable))
                    value = gvLocal.GetValue(strVariable);
                else
                    Debug.Assert(false);
                // A name in neither manager leaves value null after the debug assertion. A manager
                // that is not a CpGvManager fails the cast, which also yields null.
                return value;
            });

            return (result.Succeeded) ? result.Result : null;
        }
        public static void SetGvValueWithGlobalLocalAllImpl(IGvManager gvGlobal, IGvManager gvLocal, string strVariable,string strValue, CpStringFormat eFormat)
        {
            ExceptionHandler.TryAction(() =>
            {
                if (string.IsNullOrEmpty(strVariable)) strVariable = "&MEWE";
                if ((gvGlobal as CpGvManager).ContainsKey(strVariable))
                    gvGlobal.SetValue(strVariable, strValue, eFormat);
                else if ((gvLocal as CpGvManager).ContainsKey(strVariable))
                {
                    // The local value is updated first, and then the same entry is added to the
                    // global manager. Add cannot meet a duplicate here because this branch is
                    // taken only when the global manager lacks the name.
                    gvLocal.SetValue(strVariable, strValue, eFormat);
                    (gvGlobal as CpGvManager).Add(strVariable, gvLocal.GetValue(strVariable));
                }
                else
                    Debug.Assert(false);
                
            });
        }
        public static bool GetGBArrayValue(string strInput, out string strVarArray, out string strVarIndex)
        {
            List<String> lstRet = new List<String>();
            strVarArray = string.Empty;
            strVarIndex = string.Empty;

            //'&CBR.' 까지 처리한 문자열에 대해 추가 처리.
            lstRet = strInput.Split('[').ToList();

            // Example: "A[3]" splits into "A" and "3]", giving array "A" and index "3". Text with
            // no '[' or with a nested index like "A[B[1]]" does not give two parts, and the caller
            // then treats it as a plain variable.
            if (lstRet.Count != 2) return false;

            strVarArray = lstRet[0].Trim(']');
            strVarIndex = lstRet[1].Trim(']');
            return true;
        }
        public bool GetValueInVar(string strGlobalVar, out object objOutputVal)
        {
            string strVarArray = string.Empty, strRetIndex = string.Empty;

            try
            {
                if (GetGBArrayValue(strGlobalVar, out strVarArray, out strRetIndex))
                {
                    // The array is looked for under "Name" and then under "Name[]", and the latter
                    // wins when both exist. An index containing '&' is read as a variable of this
                    // manager; otherwise it is parsed as an integer.
                    object objArrVal = null;
                    int nIndex = -1;
                    objOutputVal = string.Empty;

                    //' 인덱스 접근 시 Array[] ?
                    if (IsKeyContained(strVarArray)) objArrVal = GetValue(strVarArray).RawValue;
                    //' 인덱스 처리식으로 만든 Array[index] (즉, Array 변수가 있는지 찾음)
                    if (IsKeyContained(strVarArray + "[]")) objArrVal = GetValue(strVarArray + "[]").RawValue;

                    //GLB배열이 없을 때 
                    if (objArrVal == null) return false;

                    //'index가 지역변수일 경우
                    if (strRetIndex.Contains("&")) nIndex = Convert.ToInt32(GetValue(strRetIndex).RawValue);
                    else nIndex = Convert.ToInt32(strRetIndex);

                    // The array value must be a List<double>. Any other type leaves temp null, and
                    // the indexing below throws.
                    List<double> temp = objArrVal as List<double>;

                    // An index outside the list throws; like every failure in this try, it is
                    // logged and rethrown to the caller.
                    objOutputVal = temp[nIndex];
                }
                else// '그냥 변수+
                {
                    objOutputVal = GetValue(strGlobalVar).RawValue;
                }
                // False is returned only when neither array name exists or its value is null; a
                // plain name that is missing throws from GetValue.
                return true;

            }
            catch (Exception e)
            {
                UtilTextMessageEdits.UtilTextMsgToConsole("[Module: R_RECHNE] Error during finding Global Var: " + strGlobalVar + " - Detail: " + e.Message, ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.NORMAL);
                throw;
            }
        }        
        #endregion
        #region Right foundamental function
        public CpGlbVarBase GetGvValue(string strVariable)
        {
            var result = ExceptionHandler.TryFunc<CpGlbVarBase>(() =>
            {
                CpGlbVarBase glbVar = null;
                if (TryGetValue(strVariable, out glbVar))
                    return glbVar;
                else
                {
                    UtilTextMessageEdits.UtilTextMsgToConsole("Failed to get value in 'CpGvManager' for " + strVariable, ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DETAIL);
                    return null;
                }
            });

            return (result.Succeeded) ? result.Result : null;
        }
        public bool SetGvValue(string strVariable, object objValue, CpStringFormat eFormat)
        {
            var result = ExceptionHandler.TryFunc<bool>(() =>
            {
                CpGlbVarBase glbVar = null;
                // Only names already present can be set; the existing entry gets the new raw value
                // and format and is stored back under the same name.
                if (TryGetValue(strVariable, out glbVar))
                {                    
                    glbVar.RawValue = objValue;
                    glbVar.Format = eFormat;
                    this[strVariable] = glbVar;
                    return true;
                }
                else
                {
                    UtilTextMessageEdits.UtilTextMsgToConsole("Failed to set value in 'CpGvManager' for " + strVariable, ConsoleColor.Red, CpDefineEnumDebugPrintLogLevel.DETAIL);
                    return false;
                }                    
            });

            return (result.Succeeded) ? result.Result : false;
        }
        
        #endregion
    }
}
