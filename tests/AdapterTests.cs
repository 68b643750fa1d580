/*
 * Tests how the control-block manager reads adapter files and looks entries up. A file is written
 * to a temporary folder, read, and each entry's fields, class and mux type are checked. Lookups by
 * unit, pin and mux type, row numbers, null results for unreadable input, and the value built from
 * WZ wiring entries are then checked.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CpTesterPlatform.CpApplication.Manager;
using CpTesterPlatform.CpCommon;
using PsCommon;
using PsKGaudi.Parser.PsCCSSTDFn;
using Xunit;

namespace CpApplication.Tests
{
    public class AdapterTests
    {
        static string WriteAdapterFile()
        {
            string strPath = Path.Combine(TestFiles.TempDir(), "adapter.cnf");
            // The second entry separates its fields with two spaces and a tab; the comment line,
            // the markers and the blank line are not counted as entries.
            File.WriteAllLines(strPath, new[] { "# adapter of the test board", ":ADAPTER-START", "MSL1 P12 BP.x07",
                "MSL2  P13\tBP.x02", "", "MK1 K3 BP.x03", "SK2 K4 BP.x04", "FGN1 F1+ BP.x05", ":ADAPTER-ENDE" });
            return strPath;
        }

        [Fact]
        public void LoadsAndLooksUpAnAdapterFile()
        {
            var cbMng = new CpCbManager();
            string strPath = WriteAdapterFile();
            Assert.Equal(5, cbMng.readAdapterFile(strPath).Count);
            List<CpAdtCnf> lstAdt = cbMng.readCpConfirationFile(strPath, ControBlockProperty.VCC_EVCC);

            Assert.Equal(new[] { "MSL1", "MSL2", "MK1", "SK2", "FGN1" }, lstAdt.ConvertAll(x => x.AdtMslUnit.RawString));
            // The class follows the prefix: MK and SK lines become mux units, FGN a
            // function-generator unit, and other lines plain entries with mux type NONE.
            Assert.Equal(new[] { typeof(CpAdtCnf), typeof(CpAdtCnf), typeof(CpAdtMuxUnit), typeof(CpAdtMuxUnit), typeof(CpAdtFgnUnit) },
                         lstAdt.ConvertAll(x => x.GetType()));
            Assert.Equal(new[] { "NONE", "NONE", "MK", "SK", "FGN" }, lstAdt.ConvertAll(x => x.AdtMuxType.ToString()));
            Assert.Equal("P13", lstAdt[1].AdtPinName.RawString);
            Assert.Equal("BP.x02", lstAdt[1].AdtBpAddress.RawString);
            Assert.Equal("F1+", lstAdt[4].AdtPinName.RawString);
            Assert.Equal(ControBlockProperty.VCC_EVCC, lstAdt[0].CtrBlockProperty);

            // Lookups read LstLoadedAdapterCnf, not the list just read, so they find nothing until
            // it is assigned.
            Assert.Null(cbMng.getAdapterCnfByMslUnitWithPinNum("MSL2"));
            cbMng.LstLoadedAdapterCnf = lstAdt;
            Assert.Same(lstAdt[1], cbMng.getAdapterCnfByMslUnitWithPinNum("MSL2"));
            Assert.Same(lstAdt[0], cbMng.getAdapterCnfByMslUnitWithPinNum("MSL1", "P12"));
            Assert.Null(cbMng.getAdapterCnfByMslUnitWithPinNum("MSL1", "P13"));
            Assert.Same(lstAdt[3], cbMng.getAdapterCnfByAdtPinName("K4", CpDefineEnumAdtMuxType.SK));
            // The mux type must match too: K4 is on an SK line, so asking for MK gives null.
            Assert.Null(cbMng.getAdapterCnfByAdtPinName("K4", CpDefineEnumAdtMuxType.MK));

            // The row numbers are as asserted, 12 and 2 for the first two entries; an entry not in
            // the loaded list gives -1.
            Assert.Equal(12, cbMng.getRowNumber(lstAdt[0]));
            Assert.Equal(2, cbMng.getRowNumber(lstAdt[1]));
            Assert.Equal(-1, cbMng.getRowNumber(new CpAdtCnf("MSL9 P1 BPX", ControBlockProperty.INI)));
        }

        [Fact]
        public void UnreadableAdapterInputGivesNull()
        {
            var cbMng = new CpCbManager();
            Assert.Null(cbMng.readCpConfirationFile(Path.Combine(TestFiles.TempDir(), "missing.cnf")));
            // A single short line, M1, makes the whole load return null rather than a partial
            // list.
            Assert.Null(cbMng.loadAdapterConfigure(new ArrayList { "MSL1 P12 BP.x07", "M1" }));
        }

        [Fact]
        public void CreatesTheWzValue()
        {
            var cbMng = new CpCbManager();
            var other = new PsCCSStdWiring { PinAlias = "A1", PinPositive = "7" };
            PsCCSStdWiring Wz(string strValue, CpSpecDimension eDim) => new PsCCSStdWiring { PinAlias = "WZ", PinPositive = strValue, ValueType = eDim };

            Assert.Equal(-1, cbMng.CreateWZValue(new List<PsCCSStdWiring> { other }));
            // Only entries aliased WZ count, and the first one is used: 4 with Kilobyte gives
            // 4000, and the later Hex entry is ignored.
            Assert.Equal(4000, cbMng.CreateWZValue(new List<PsCCSStdWiring> { other, Wz("4", CpSpecDimension.Kilobyte), Wz("5", CpSpecDimension.Hex) }));
            Assert.Equal(12, cbMng.CreateWZValue(new List<PsCCSStdWiring> { Wz("12", CpSpecDimension.Hex) }));
            Assert.Equal(0, cbMng.CreateWZValue(new List<PsCCSStdWiring> { Wz("x", CpSpecDimension.Hex) }));
        }
    }
}
