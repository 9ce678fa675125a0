using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using nsWinSerial;
using PlcStandIn;
using Xunit;

namespace MasterK.Tests
{
    /// <summary>
    /// Two socat pty pairs: Port talks to the PLC stand-in, Silent has nobody at the far end.
    /// </summary>
    public class LineFixture : IDisposable
    {
        /// <summary>
        /// A fresh GUID folder keeps this run's pty links apart from those of any other run.
        /// </summary>
        private readonly string m_szDir = Path.Combine(Path.GetTempPath(), "masterk-" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> m_Socats = new List<Process>();
        private readonly Plc m_Plc;
        public readonly WinSerial Port, Silent;
        public readonly List<string> Titles = new List<string>();

        public LineFixture()
        {
            Directory.CreateDirectory(m_szDir);
            m_Plc = new Plc(Line("plc", "pc"));
            m_Plc.Start();
            // Nothing ever opens "nobody", so frames sent on Silent get no reply and reads end at
            // WinSerial's 1000 ms timeout.
            Line("nobody", "silent");
            Port = new WinSerial(Path.Combine(m_szDir, "pc"), 9600);
            Silent = new WinSerial(Path.Combine(m_szDir, "silent"), 9600);
            Assert.Equal(0, Port.Open());
            Assert.Equal(0, Silent.Open());
        }

        private string Line(string szFar, string szNear)
        {
            string szA = Path.Combine(m_szDir, szFar), szB = Path.Combine(m_szDir, szNear);
            m_Socats.Add(Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + szA + " pty,raw,echo=0,link=" + szB) { UseShellExecute = false }));
            // Waits up to 50 × 100 ms = 5 s for both links. If they never appear, the later Open
            // asserts fail.
            for (int i = 0; i < 50 && !(File.Exists(szA) && File.Exists(szB)); i++) Thread.Sleep(100);
            return szA;
        }

        /// <summary>
        /// Runs a call while a timer on this thread closes each error box it shows, keeping their
        /// titles in Titles, so that no box waits for a hand.
        /// </summary>
        public int Run(Func<int> call)
        {
            // The Forms timer raises Tick on this thread, so boxes are closed only while a message
            // loop runs here.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the open forms first, so closing one does not alter the
                    // collection being walked.
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    {
                        Titles.Add(box.Text);
                        box.Close();
                    }
                };
                timer.Start();
                // The timer lives only for this call; a box shown after the call returns is not
                // closed by it.
                return call();
            }
        }

        public void Dispose()
        {
            Port.Close();
            Silent.Close();
            m_Plc.Stop();
            foreach (Process socat in m_Socats) socat.Kill();
            Directory.Delete(m_szDir, true);
        }
    }

    /// <summary>
    /// The "Line" name ties LineTests to a single LineFixture instance shared by all of its tests.
    /// </summary>
    [CollectionDefinition("Line")]
    public class LineCollection : ICollectionFixture<LineFixture>
    {
    }
}
