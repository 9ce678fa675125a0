/*
 * Checks that a form implementing IFormInterface receives through cmSetParameters exactly the
 * Params it was given, with one value per code.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using nsEpParams;
using nsIFormInterface;
using Xunit;

namespace MasterK.Tests
{
    /// <summary>
    /// A caller's form takes the shared parameters through IFormInterface.
    /// </summary>
    public class FormTests
    {
        /// <summary>
        /// This is the least a form needs to satisfy the interface; only cmSetParameters keeps
        /// anything.
        /// </summary>
        private class CallerForm : Form, IFormInterface
        {
            public Params Prms;
            public void cmSetParameters(Params prms, object obj) { Prms = prms; }
            public void cmSetCalledParentForm(IFormInterface ctrl) { }
            public string cmGetTitle() { return Text; }
            public void cmShowDialog() { ShowDialog(); }
            public void cmShow() { Show(); }
            public void cmDispose() { Dispose(); }
        }

        [Fact]
        public void Form_gets_one_value_per_param_code()
        {
            // NOTHING is left out because Params sizes its array as (int)NOTHING, so indexing with
            // NOTHING itself would be out of range.
            ParamCodeType[] codes = Enum.GetValues(typeof(ParamCodeType)).Cast<ParamCodeType>().Where(c => c != ParamCodeType.NOTHING).ToArray();
            Params prms = new Params();
            // Each slot holds its own code's name, so two codes sharing or swapping a slot would
            // make the comparison fail.
            foreach (ParamCodeType code in codes) prms[code] = code.ToString();

            CallerForm form = new CallerForm();
            ((IFormInterface)form).cmSetParameters(prms, null);
            Assert.Equal(codes.Select(c => c.ToString()), codes.Select(c => form.Prms[c]));
            form.cmDispose();
        }
    }
}
