/*
 * Checks CRC-32 results and initialization, the MAC address reader against the Linux network
 * folders, and both assembly resolvers through one shared helper. Parallel runs are turned off for
 * the whole test assembly, since these tests touch static CRC state and assembly loading.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    public class ChecksumTests
    {
        [Fact]
        public void Crc32OfKnownInputAndFirstPolynomialWins()
        {
            Checksum.Crc32.InitializeDefault();
            // A second initialization with another value leaves the default polynomial in place,
            // so the first initialization wins.
            Checksum.Crc32.InitializeFromLong(0x104C11DB7L);
            Assert.Equal(Checksum.Crc32.DefaultPolynomial, Checksum.Crc32.Polynomial);
            // The text form is the same four bytes as uppercase hex, so 26 39 F4 CB reads
            // 2639F4CB.
            Assert.Equal(new byte[] { 0x26, 0x39, 0xF4, 0xCB }, Checksum.Crc32.ComputeStringChecksum("123456789"));
            Assert.Equal("2639F4CB", Checksum.Crc32.ComputeStringChecksumText("123456789"));
            // Empty input gives four zero bytes.
            Assert.Equal(new byte[4], Checksum.Crc32.ComputeChecksum(new byte[0]));
        }

        [Fact]
        public void Crc32BeforeInitializeThrows()
        {
            // A new AppDomain starts with uninitialized static CRC state, which the current domain
            // may no longer have after other tests.
            AppDomain fresh = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Assert.Throws<InvalidOperationException>(() => fresh.DoCallBack(ComputeBeforeInitialize));
            }
            finally
            {
                AppDomain.Unload(fresh);
            }
        }

        private static void ComputeBeforeInitialize()
        {
            Checksum.Crc32.ComputeChecksum(new byte[] { 1 });
        }

        [Fact]
        public void MacAddressIsTheFirstNonLoopbackAdapters()
        {
            // Skips interfaces whose type file reads 772, orders the rest by ifindex, and strips
            // colons and uppercases the first address; with none left the expected value is the
            // empty string.
            string expected = Directory.GetDirectories("/sys/class/net")
                .Where(d => File.ReadAllText(Path.Combine(d, "type")).Trim() != "772")
                .OrderBy(d => int.Parse(File.ReadAllText(Path.Combine(d, "ifindex"))))
                .Select(d => File.ReadAllText(Path.Combine(d, "address")).Trim().Replace(":", "").ToUpperInvariant())
                .FirstOrDefault() ?? "";
            Assert.Equal(expected, NetworkInfo.AdapterInfo.GetMacAddress());
        }

        [Fact]
        public void ChecksumAssemblyResolverServesRegisteredNames()
        {
            AssemblyResolution.AssemblyResolver resolver = new AssemblyResolution.AssemblyResolver();
            AssertResolves(resolver.RegisterAssembly, resolver.UnregisterAssembly, "ChecksumAlias");
        }

        [Fact]
        public void AppAssemblyResolverServesRegisteredNames()
        {
            App.AssemblyResolution.AssemblyResolver resolver = new App.AssemblyResolution.AssemblyResolver();
            AssertResolves(resolver.RegisterAssembly, resolver.UnregisterAssembly, "AppAlias");
        }

        /// <summary>
        /// Registers one full display name and one bare name; a request carrying another version
        /// still resolves through the bare registration. An unregistered name fails with
        /// FileNotFoundException, and empty or null names throw ArgumentNullException.
        /// </summary>
        internal static void AssertResolves(Action<string, Assembly> register, Action<string> unregister, string name)
        {
            Assembly target = typeof(Checksum.Crc32).Assembly;
            register(name + "Full, Version=1.2.3.4, Culture=neutral, PublicKeyToken=null", target);
            register(name, target);
            Assert.Same(target, Assembly.Load(name + "Full, Version=1.2.3.4, Culture=neutral, PublicKeyToken=null"));
            Assert.Same(target, Assembly.Load(name + ", Version=1.0.0.0"));
            register(name + "Gone", target);
            unregister(name + "Gone");
            Assert.Throws<FileNotFoundException>(() => Assembly.Load(name + "Gone"));
            Assert.Throws<ArgumentNullException>(() => register("", target));
            Assert.Throws<ArgumentNullException>(() => unregister(null));
        }
    }
}
