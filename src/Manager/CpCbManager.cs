/*
 * Holds loaded adapter configuration entries and looks them up by MSL unit, pin name and mux type,
 * each lookup giving the first match in list order or null. Every lookup runs inside
 * ExceptionHandler.TryFunc, so a failure such as an unassigned LstLoadedAdapterCnf also yields
 * null instead of throwing. getRowNumber turns an entry's backplane address into a row index, and
 * the remaining methods pass straight through to the static CpControlBlockAssist helpers.
 */
using CpCommon;
using CpTesterPlatform.CpApplication.Assist;
using CpTesterPlatform.CpApplication.CpApplicationIntrf;
using CpTesterPlatform.CpCommon;
using PsKGaudi.Parser.PsCCSSTDFn;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CpTesterPlatform.CpApplication.Manager
{
    public class CpCbManager : ICbManager
    {
       
        #region Configuration Properties           
        /// <summary>
        /// Must be filled before any lookup; while it is null every lookup fails inside TryFunc and
        /// returns null.
        /// </summary>
        public List<CpAdtCnf> LstLoadedAdapterCnf { get; set; }

        public Dictionary<string, ClsTsCtrBlockBase> DicAnsteuerWithCtrBlock { get; set; } = new Dictionary<string, ClsTsCtrBlockBase>();

        #endregion        
        #region Local variables
        
        /// <summary>
        /// The row field is the two characters that start two positions after the first '.' in the
        /// backplane address.
        /// </summary>
        const int ADTBPADD_ROW_START = 2;
        const int ADTBPADD_ROW_LENGTH = 2;
        /// <summary>
        /// Subtracted from the parsed field so that a field of 1 gives row 0; CONNECTION_PAIR then
        /// scales the result by two.
        /// </summary>
        const int INSTRUMENT_NUM_OFFSET = 0 + 1;
        const int CONNECTION_PAIR = 2;
        #endregion

        public CpCbManager()
        {
            
        }


        public CpAdtCnf getAdapterCnfByMslUnitWithPinNum(string strMsl, string strSgPinNum)
        {
            var result = ExceptionHandler.TryFunc(() =>
            {
                CpAdtCnf adtCnf = LstLoadedAdapterCnf
                                .Where(x => x.AdtMslUnit.RawString == strMsl && x.AdtPinName.RawString == strSgPinNum)
                                .FirstOrDefault();

                return adtCnf;
            });

            return (result.Succeeded) ? result.Result : null;
        }


        /// <summary>
        /// Matches on MSL unit alone, so when one unit has several pins only the first loaded entry
        /// is found.
        /// </summary>
        public CpAdtCnf getAdapterCnfByMslUnitWithPinNum(string strMsl)
        {
            var result = ExceptionHandler.TryFunc(() =>
            {
                CpAdtCnf adtCnf = LstLoadedAdapterCnf
                                .Where(x => x.AdtMslUnit.RawString == strMsl)
                                .FirstOrDefault();

                return adtCnf;
            });

            return (result.Succeeded) ? result.Result : null;
        }

        public CpAdtCnf getAdapterCnfByAdtPinName(string strPin, CpDefineEnumAdtMuxType pinType)
        {
            var result = ExceptionHandler.TryFunc(() =>
            {
                CpAdtCnf adtCnf = LstLoadedAdapterCnf
                                .Where(x => x.AdtPinName.RawString == strPin && x.AdtMuxType == pinType)
                                .FirstOrDefault();

                return adtCnf;
            });

            return (result.Succeeded) ? result.Result : null;
        }
        public int getRowNumber(CpAdtCnfBase adtCnf)
        {
            var result = ExceptionHandler.TryFunc(() =>
            {
                string strAdtBpAddress = ((CpAdtCnf)adtCnf).AdtBpAddress.RawString;
                // Example: for "1.x05" the '.' is at index 1, so the two characters from index 3
                // give "05", and (5 - 1) * 2 = 8. With no '.', IndexOf gives -1 and the field
                // starts at index 1.
                int nRowNumber = (Convert.ToInt16(strAdtBpAddress.Substring(strAdtBpAddress.IndexOf(".") + ADTBPADD_ROW_START, ADTBPADD_ROW_LENGTH)) - INSTRUMENT_NUM_OFFSET) * CONNECTION_PAIR;
                return nRowNumber;
            });

            // A non-numeric or too short field, or an adtCnf that is not a CpAdtCnf, ends in an
            // exception and yields -1.
            return (result.Succeeded) ? result.Result : -1;
        }

        public void initCtrBlockAssist()
        {
            CpControlBlockAssist.initCtrBlockAssist();
        }

        public int CreateWZValue(List<PsCCSStdWiring> lstPsCCSStdWiring)
        {
            return CpControlBlockAssist.CreateWZValue(lstPsCCSStdWiring);
        }

        public List<CpAdtCnf> readCpConfirationFile(string strFileName, ControBlockProperty eCtrBlockProperty = ControBlockProperty.INI)
        {
            return CpControlBlockAssist.readCpConfirationFile(strFileName, eCtrBlockProperty);
        }

        public ArrayList readAdapterFile(string strFileName)
        {
            return CpControlBlockAssist.readAdapterFile(strFileName);
        }

        public List<CpAdtCnf> loadAdapterConfigure(ArrayList arStrReadData, ControBlockProperty eCtrBlockProperty = ControBlockProperty.INI)
        {
            return CpControlBlockAssist.loadAdapterConfigure(arStrReadData, eCtrBlockProperty);
        }
    }
}
