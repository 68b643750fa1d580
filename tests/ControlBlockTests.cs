/*
 * Checks how CpTsControlManager.LinkConditionPhrase turns a flat step list into a tree of control
 * blocks. Each test builds its step list through Manager, links it, then walks the resulting
 * CONDITION_LINK nodes. The walk starts at the ConditionList root and follows Children_Links,
 * Parent_Link and EscapeCondition, or looks a step up through FindControlLink. Step and fn come
 * from the static import of TestLists.
 */
using System.Linq;
using CpTesterPlatform.CpApplication.Manager;
using PsCommon.Enum;
using PsKGaudi.Parser.PsCCS;
using Xunit;
using static CpApplication.Tests.TestLists;

namespace CpApplication.Tests
{
    public class ControlBlockTests
    {
        /// <summary>
        /// Wraps the given steps, in order, as the ListTestStep of a new PsCCSGaudiFile, so each
        /// test links a list of its own.
        /// </summary>
        static CpTsManager Manager(params PsKGaudi.Parser.PsCCSSTDFn.PsCCSStdStep[] steps)
        {
            return new CpTsManager(new PsCCSGaudiFile { ListTestStep = steps.ToList() });
        }

        [Fact]
        public void LinksNestedBlocks()
        {
            var ctrlMng = new CpTsControlManager();
            // Step 1020 is a WHILE but is marked MACRO_FUNCTION; the FindControlLink(1020) check
            // below expects it to stay out of the link tree.
            var macroWhile = Step(1020, "WHILE", "", fn.wh);
            macroWhile.FunctionType = FunctionType.MACRO_FUNCTION;
            var tsMng = Manager(Step(1000, "WHILE", "", fn.wh), Step(1010, "IF", "", fn.If), macroWhile,
                Step(1030, "ENDIF", "", fn.endif), Step(1040, "REPEAT", "", fn.re), Step(1050, "ENDREPEAT", "", fn.endre),
                Step(1060, "ENDWHILE", "", fn.endwh), Step(1070, "IF", "", fn.If), Step(1080, "ENDIF", "", fn.endif));
            Assert.True(ctrlMng.LinkConditionPhrase(tsMng));

            var root = ctrlMng.ConditionList;
            // Only the two outermost openers hang off the root, and closing steps such as ENDIF
            // never appear as children.
            Assert.Equal(new[] { 1000, 1070 }, root.Children_Links.Select(x => x.StepNum));
            var whileLink = root.Children_Links[0];
            Assert.Equal(eVERZWEIGUNG.WHILE, whileLink.eCommand);
            Assert.Same(root, whileLink.Parent_Link);
            // The WHILE holds only its direct openers, IF 1010 and REPEAT 1040, and not the
            // closers between them.
            Assert.Equal(new[] { "1010 IF", "1040 REPEAT" }, whileLink.Children_Links.Select(x => x.StepNum + " " + x.eCommand));
            Assert.Same(whileLink.Children_Links[1], ctrlMng.FindControlLink(1040));
            Assert.Same(whileLink, ctrlMng.FindControlLink(1040).Parent_Link);
            // A WHILE link is expected to use itself as its escape target.
            Assert.Same(whileLink, whileLink.EscapeCondition);
            Assert.Null(ctrlMng.FindControlLink(1020));
            Assert.False(root.LinkTerminated);
        }

        [Fact]
        public void CloseWithoutOpenTerminatesTheLinks()
        {
            var ctrlMng = new CpTsControlManager();
            // An ENDWHILE with no open block still makes the call return true, but it marks the
            // root as terminated. The WHILE after it is then not linked either.
            Assert.True(ctrlMng.LinkConditionPhrase(Manager(Step(1000, "ENDWHILE", "", fn.endwh), Step(1010, "WHILE", "", fn.wh))));
            Assert.True(ctrlMng.ConditionList.LinkTerminated);
            Assert.Empty(ctrlMng.ConditionList.Children_Links);
        }

        [Fact]
        public void SetsACommonEscape()
        {
            var ctrlMng = new CpTsControlManager();
            ctrlMng.LinkConditionPhrase(Manager(Step(1000, "IF", "", fn.If), Step(1010, "IF", "", fn.If),
                Step(1020, "ENDIF", "", fn.endif), Step(1030, "ENDIF", "", fn.endif)));
            var outer = ctrlMng.FindControlLink(1000);
            var inner = ctrlMng.FindControlLink(1010);
            // The escape to set is a bare link whose only value is step 1040.
            var escape = new CpTsControlManager.CONDITION_LINK { StepNum = 1040 };
            outer.EscapeCondition = null;
            // Chains outer to inner and clears outer's escape, while inner escapes to itself. The
            // call below must replace only outer's escape and leave inner's self-escape untouched.
            outer.LinkedCondition = inner;
            inner.EscapeCondition = inner;

            ctrlMng.SetEscapeCondition(outer, escape);
            Assert.Same(escape, outer.EscapeCondition);
            Assert.Same(inner, inner.EscapeCondition);
        }
    }
}
