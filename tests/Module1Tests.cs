/*
 * Tests Module1.Main end to end. Each test writes input files into a temporary folder, feeds Main
 * typed answers through Run, and then checks two things: how many message boxes were closed, and
 * the lines of the name_mltool.txt file that Main writes beside the input. xUnit builds a new
 * instance for each test, so the constructor and Dispose give every test its own folder and delete
 * it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Magical_Replacer_V3.Tests
{
    // Console is process-wide, so these tests share one class and never run at once.
    public class Module1Tests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public Module1Tests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        string Write(string name, params string[] lines)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        string[] Output(string name) => File.ReadAllLines(Path.Combine(dir, name + "_mltool.txt"));

        // Runs Main on its own STA thread with the typed answers, closes each message box as it
        // opens, and returns how many there were.
        static int Run(params string[] answers)
        {
            // The trailing newline ensures the last answer is also read as a complete line.
            Console.SetIn(new StringReader(string.Join("\n", answers) + "\n"));
            Console.SetOut(new StringWriter());
            Exception error = null;
            var main = new Thread(() =>
            {
                try { Module1.Main(); }
                catch (Exception ex) { error = ex; }
            });
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            var closed = new HashSet<Form>();
            var deadline = DateTime.Now.AddMinutes(1);
            // Polls every 50 ms. The one-minute deadline turns a Main that keeps waiting for input
            // into a failed test instead of a hang.
            while (!main.Join(50))
            {
                Assert.True(DateTime.Now < deadline, "Main did not return");
                Form[] forms;
                // OpenForms can change while this thread enumerates it, which throws
                // InvalidOperationException, so the poll just tries again.
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                foreach (var form in forms.Where(f => f.IsHandleCreated && !closed.Contains(f)))
                {
                    // The set counts each box once, even if the box is still listed while it
                    // closes. Invoke runs Close on the form's own thread.
                    closed.Add(form);
                    form.Invoke(new Action(form.Close));
                }
            }
            if (error != null) throw new Exception("Main threw", error);
            return closed.Count;
        }

        [Fact]
        public void NumNumbersTheFirstMarkerOfEachLineFromTheStartNumber()
        {
            var input = Write("num.txt", "a # b", "no marker", "#", "x # y #");
            // With start 7, the three marked lines get 7, 8 and 9. The unmarked line uses no
            // number, and the second marker on the last line stays.
            Assert.Equal(1, Run("n", input, "#", "7"));
            Assert.Equal(new[] { "a 7 b", "no marker", "8", "x 9 y #" }, Output("num"));
        }

        [Fact]
        public void StrWithTypedListGivesEntriesInTurnAndWraps()
        {
            var input = Write("str.txt", "one # and #", "", "three #", "#");
            // The list a.b.c is split on dots. The empty line takes no entry, so the fourth line
            // wraps back to a.
            Assert.Equal(1, Run("S", input, "#", "c", "a.b.c"));
            Assert.Equal(new[] { "one a and b", "", "three c", "a" }, Output("str"));
        }

        [Fact]
        public void StrWithListFromFileUsesOnlyItsFirstLine()
        {
            var input = Write("file.txt", "#", "# #");
            var list = Write("list.txt", "x.y", "z.w");
            Assert.Equal(1, Run("str", input, "#", "f", list));
            Assert.Equal(new[] { "x", "y x" }, Output("file"));
        }

        [Fact]
        public void LocTurnsKeysIntoRows()
        {
            var input = Write("loc.txt", "xxmain_menu", "");
            Assert.Equal(1, Run("c", input));
            Assert.Equal(new[] { "xxmain_menu;Main Menu;;;;;;;;;;;x", "" }, Output("loc"));
        }

        [Fact]
        public void MistakesShowABoxAndAskAgain()
        {
            var input = Write("again.txt", "#");
            var list = Write("list.txt", "ok");
            var boxes = Run("l", "s", Path.Combine(dir, "missing.txt"), input, "#",
                "x", "f", Path.Combine(dir, "nolist.txt"), list);
            // The four mistakes ("l", the missing input, "x" and the missing list) each show a
            // box, and success shows the fifth.
            Assert.Equal(5, boxes);
            Assert.Equal(new[] { "ok" }, Output("again"));
        }
    }
}
