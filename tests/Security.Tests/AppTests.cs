/*
 * Checks the splash form, the key store and the gradient panel through what they show or store.
 * The key store test walks a single loaded store through a round trip, a bare 32-byte legacy file,
 * a numeric text parse and a malformed parse. The signing test changes one byte and swaps keys to
 * show where verification fails. The panel test draws into a bitmap and compares edge pixels for
 * each direction.
 */
using System.Drawing;
using System.Linq;
using System.IO;
using Xunit;

namespace Security.Tests
{
    public class AppTests
    {
        [Fact]
        public void SplashFormShowsItsProgressBar()
        {
            using (Forms.SplashForm splash = new Forms.SplashForm())
            {
                splash.Show();
                Assert.True(splash.Visible && splash.TopMost);
                Assert.Contains(splash.progressBar, splash.Controls.Cast<System.Windows.Forms.Control>());
                // The bar is expected to start at 65.
                Assert.Equal(65, splash.progressBar.Value);
            }
        }

        [Fact]
        public void KeyStoreSavesLoadsAndParses()
        {
            // GetTempFileName creates an empty file, which SaveToFile then overwrites.
            string path = Path.GetTempFileName();
            Licensing3.KeyStore saved = new Licensing3.KeyStore();
            saved.SaveToFile(path);
            Licensing3.KeyStore loaded = new Licensing3.KeyStore();
            loaded.LoadFromFile(path);
            Assert.Equal(saved.ToString(), loaded.ToString());
            Assert.Equal(saved.ToPublicString(), loaded.ToPublicString());
            Assert.False(loaded.IsLegacyFormat);

            // A raw 32-byte file with nothing else in it loads as the legacy format, and its bytes
            // become Key unchanged.
            byte[] legacy = new byte[32];
            legacy[0] = 7;
            File.WriteAllBytes(path, legacy);
            loaded.LoadFromFile(path);
            Assert.True(loaded.IsLegacyFormat);
            Assert.Equal(legacy, loaded.Key);
            File.Delete(path);

            // The text is 96 digits; read three at a time it gives 32 values, the first two 255
            // and 001, hence a 32-byte key starting 255, 1.
            loaded.Parse("255001" + new string('0', 90));
            Assert.Equal(new byte[] { 255, 1 }, loaded.Key.Take(2));
            Assert.Equal(32, loaded.Key.Length);

            // A string the parser cannot read still leaves a 32-byte key and an RSA key section,
            // and the store's text no longer matches the saved store.
            loaded.Parse("not|a key");
            Assert.Equal(32, loaded.Key.Length);
            Assert.NotEqual(saved.ToString(), loaded.ToString());
            Assert.Contains("|<RSAKeyValue>", loaded.ToString());
        }

        [Fact]
        public void SignedDataVerifiesUntilAByteChanges()
        {
            Licensing3.KeyStore store = new Licensing3.KeyStore();
            byte[] data = { 1, 2, 3, 4 };
            byte[] signature = Licensing3.KeyStore.SignData(store.Rsa, data);
            Assert.True(Licensing3.KeyStore.VerifyData(store.Rsa, data, signature));
            data[2] = 9;
            Assert.False(Licensing3.KeyStore.VerifyData(store.Rsa, data, signature));
            // A signature made under one store's key fails against a different store's key, even
            // over the original bytes.
            Assert.False(Licensing3.KeyStore.VerifyData(new Licensing3.KeyStore().Rsa, new byte[] { 1, 2, 3, 4 }, signature));
            // A missing file reads as an empty array rather than throwing.
            Assert.Empty(Licensing3.KeyStore.ReadAllBytes("/nonexistent/file"));
        }

        [Fact]
        public void GradientPanelPaintsItsColorsInEitherDirection()
        {
            using (Widgets.GradientPanel panel = new Widgets.GradientPanel())
            using (Bitmap bitmap = new Bitmap(100, 20))
            {
                panel.Size = new Size(100, 20);
                panel.StartColor = Color.Red;
                panel.EndColor = Color.Blue;
                panel.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 20));
                AssertEnds(bitmap, Color.Red, Color.Blue);

                // Reversing the direction swaps which colour sits at each end.
                panel.IsForward = false;
                panel.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 20));
                AssertEnds(bitmap, Color.Blue, Color.Red);

                // In vertical mode every pixel in a row matches, while the top and bottom rows
                // differ.
                panel.IsHorizontal = false;
                panel.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 20));
                Assert.Equal(bitmap.GetPixel(0, 0), bitmap.GetPixel(99, 0));
                Assert.NotEqual(bitmap.GetPixel(0, 0), bitmap.GetPixel(0, 19));
            }
        }

        /// <summary>
        /// Compares the end pixels of the middle row on red and blue only, allowing a summed
        /// difference under 10 for blending at the edges.
        /// </summary>
        private static void AssertEnds(Bitmap bitmap, Color left, Color right)
        {
            Color first = bitmap.GetPixel(0, 10), last = bitmap.GetPixel(99, 10);
            Assert.True(System.Math.Abs(first.R - left.R) + System.Math.Abs(first.B - left.B) < 10, first.ToString());
            Assert.True(System.Math.Abs(last.R - right.R) + System.Math.Abs(last.B - right.B) < 10, last.ToString());
        }
    }
}
