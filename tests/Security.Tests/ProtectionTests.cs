/*
 * Checks that each notice shows once per run, that renamed stack-trace names map back to real
 * ones, and that Initialize registers the guard's assembly with both native checks.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Security.Tests
{
    public class ProtectionTests
    {
        [Fact]
        public void EachNoticeShowsOncePerRun()
        {
            int closed = 0;
            // The timer fires while a notice call pumps messages, closing the first open form on
            // each tick and counting it, so a returned count of 1 means one form was shown and
            // closed.
            using (Timer closer = new Timer())
            {
                closer.Interval = 200;
                closer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        form.Close();
                        closed++;
                        return;
                    }
                };
                closer.Start();
                netreactor_sngscr.show_sngscr();
                Assert.Equal(1, closed);
                Allavan.RuntimeGuard.ShowLockMessage();
                Assert.Equal(2, closed);
                // Repeat calls show nothing, so the count stays at 2.
                netreactor_sngscr.show_sngscr();
                Allavan.RuntimeGuard.ShowLockMessage();
                Assert.Equal(2, closed);
            }
        }

        [Fact]
        public void StackTraceIsDeobfuscatedAsTextAndLines()
        {
            string mapping = Path.GetTempFileName();
            // Each block is a marker line, a renamed type and its real name, then pairs of renamed
            // and real member names, so Q9z.m1 maps to Demo.Worker.Compute.
            File.WriteAllLines(mapping, new[] { "<<type>>", "Q9z", "Demo.Worker", "k3", "Start", "m1", "Compute", "<<type>>", "R2x", "Demo.Program", "p7", "Begin", "n5", "Main" });
            Allavan.StackTraceDeobfuscator deobfuscator = new Allavan.StackTraceDeobfuscator(mapping);
            // The mapping is read in the constructor, so deleting the file afterwards is harmless,
            // and a later construction throws FileNotFoundException.
            File.Delete(mapping);

            string[] lines = { "   at Q9z.m1() in Worker.cs", "   at R2x.n5(String[] args)" };
            string[] expected = { "   at Demo.Worker.Compute() in Worker.cs", "   at Demo.Program.Main(String[] args)" };
            Assert.Equal(expected, deobfuscator.DeobfuscateText(lines));
            // Text input is split on newlines and rejoined with Environment.NewLine, including a
            // trailing one.
            Assert.Equal(string.Join(System.Environment.NewLine, expected) + System.Environment.NewLine, deobfuscator.DeobfuscateText(string.Join("\n", lines)));
            Assert.Throws<FileNotFoundException>(() => new Allavan.StackTraceDeobfuscator(mapping));
        }

        [Fact]
        public void InitializeRegistersTheAssemblyWithTheNativeLibrary()
        {
            string location = typeof(Allavan.RuntimeGuard).Assembly.Location;
            Allavan.RuntimeGuard.Initialize();
            // After Initialize, both native checks accept the assembly's own path with 0.
            Assert.True(Allavan.RuntimeGuard.NativeValidate(location, 0));
            Assert.True(Allavan.RuntimeGuard.NativeValidateFallback(location, 0));
        }
    }
}
