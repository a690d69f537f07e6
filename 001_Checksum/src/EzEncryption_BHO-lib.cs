/*
 * Provides a table-driven CRC-32 checksum, a lookup of the first network adapter's hardware
 * address, and an AppDomain assembly-resolve handler. The CRC class keeps one static lookup table
 * shared by all callers. One of the Initialize methods must run before any checksum call, and the
 * first one to run fixes the polynomial for the life of the process. GetMacAddress calls the
 * native adapter API into unmanaged memory and reads a single record from it. AssemblyResolver
 * hooks AssemblyResolve when constructed and then tries registered assemblies first and the
 * runtime's own loaders after them.
 */
namespace Checksum {
    internal sealed class Crc32 {
        public const int TableSize = 256;

        [System.CLSCompliant(false)]
        public const uint DefaultPolynomial = 3988292384u; // using reversed polynomial (0xEDB88320)

        /// <summary>
        /// Holds the 256 precomputed remainders, one for each byte value, used by ComputeChecksum
        /// to process a whole byte per step.
        /// </summary>
        private static uint[] table;
        private static uint currentPolynomial;
        /// <summary>
        /// Stays false until Initialize has filled the table, and is never reset after that.
        /// </summary>
        private static bool tableReady; // flag indicating if the table is initialized

        private Crc32() {
        }

        /// <summary>
        /// Allocates the table and sets the default polynomial, but leaves tableReady false, so the
        /// table is still all zeros until Initialize runs.
        /// </summary>
        static Crc32() {
            table = new uint[TableSize];
            currentPolynomial = DefaultPolynomial;
        }

        public static bool IsTableReady() {
            return tableReady;
        }

        [System.CLSCompliant(false)]
        public static uint Polynomial {
            get {
                return currentPolynomial;
            }
        }

        /// <summary>
        /// Builds the table from the given polynomial only on the first call. Any later call leaves
        /// both the table and the polynomial unchanged, whatever value it passes.
        /// </summary>
        [System.CLSCompliant(false)]
        public static void Initialize(uint polynomial) {
            if (!tableReady) {
                currentPolynomial = polynomial;

                uint index = 0;
                uint bitsLeft = 0;
                uint entry = 0;

                // Each entry is its index run through eight shift-and-conditional-XOR steps. For
                // example, index 0 never has a low bit set, so table[0] stays 0.
                while (index < TableSize) {
                    entry = index;
                    bitsLeft = 8;
                    while (bitsLeft > 0) {
                        if ((entry & 1) != 0) {
                            // A set low bit means the reversed polynomial divides at this
                            // position, so it is XORed in after the shift.
                            entry = (entry >> 1) ^ currentPolynomial;
                        } else {
                            entry >>= 1;
                        }
						bitsLeft = bitsLeft - 1;
                    }
                    table[index] = entry;
					index = index + 1;
                }
                tableReady = true;
            }
        }

        /// <summary>
        /// GetBytes followed by ToUInt32 keeps the same 32 bits and only reinterprets them as
        /// unsigned. For example, -306674912 becomes 3988292384, the default polynomial.
        /// </summary>
        public static void InitializeFromInt(int polynomial) {
            byte[] bytes;
            uint unsignedPolynomial;
            // convert into bytes
            bytes = System.BitConverter.GetBytes(polynomial);

            unsignedPolynomial = System.BitConverter.ToUInt32(bytes, 0);

            // change the polynomal
            Initialize(unsignedPolynomial);
        }

        public static void InitializeFromLong(long polynomial) {
            // Only the low 32 bits are kept. For example, 0x1EDB88320 reduces to 0xEDB88320.
            uint lowBits = (uint) (polynomial & 0xFFFFFFFFL);
            Initialize(lowBits);
        }

        public static void InitializeDefault() {
            Initialize(DefaultPolynomial);
        }

        /// <summary>
        /// Returns the four CRC bytes in BitConverter's byte order for the current platform.
        /// </summary>
        public static byte[] ComputeChecksum(byte[] data) {

            // Without this check, an unbuilt table of zeros would silently yield wrong checksums.
            if (!tableReady) {
                throw new System.InvalidOperationException(Allavan.RuntimeGuard.DecodeString("WQBvAHUAIABtAHUAcwB0ACAAaQBuAGkAdABpAGEAbABpAHoAZQAgAHQAaABlACAAQwBSAEMAIAB0AGEAYgBsAGUAIABiAGUAZgBvAHIAZQAgAGEAdAB0AGUAbQBwAHQAaQBuAGcAIAB0AG8AIABjAGEAbABjAHUAbABhAHQAZQAgAHQAaABlACAAYwBoAGUAYwBrACAAbwBuACAAZABhAHQAYQAuAA=="));
            }

            byte[] checksum;
            uint finalCrc = 0;
            uint length = (uint) data.Length;
            uint index = 0;
            // The register starts at all ones and is inverted at the end. For empty input, the
            // loop never runs and the result is 0xFFFFFFFF ^ 0xFFFFFFFF = 0, returned as four zero
            // bytes.
            uint crc = 0xFFFFFFFF;

            while (index < length) {
                // The low byte of the register XORed with the data byte picks a table entry, which
                // is XORed into the register after shifting it right by 8.
                crc = (crc >> 8) ^ table[((data[index] ^ crc) & 0xFF)];
                index = index + 1;
            }

            finalCrc = crc ^ 0xFFFFFFFF;
            checksum = System.BitConverter.GetBytes(finalCrc);
            return checksum;
        }

        public static byte[] ComputeStringChecksum(string text) {
            // Uses ASCII encoding, so characters outside ASCII do not keep their own values in the
            // checksum.
            return ComputeEncodedChecksum(text, System.Text.Encoding.ASCII);
        }

        public static string ComputeStringChecksumText(string text) {
            string checksumText = "";
            byte[] checksum = ComputeEncodedChecksum(text, System.Text.Encoding.ASCII);

            // Appends each of the four checksum bytes in array order, each formatted with the
            // decoded format string.
            for (int i = 0; i < checksum.Length; i++) {
                checksumText += checksum[i].ToString(Allavan.RuntimeGuard.DecodeString("WAAyAA=="));
            }
            return checksumText;
        }

        public static byte[] ComputeEncodedChecksum(string text, System.Text.Encoding encoding) {
            // The encoding chosen by the caller decides which bytes are hashed, so the same text
            // gives different checksums under different encodings.
            byte[] bytes = encoding.GetBytes(text);
            return ComputeChecksum(bytes);
        }
    }
}
namespace NetworkInfo {
    internal class AdapterInfo {
        [System.Runtime.InteropServices.DllImport("iphlpapi.dll", EntryPoint="GetAdaptersInfo", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GetAdaptersInfo(System.IntPtr buffer, ref long bufferSize);

        /// <summary>
        /// Field order, types and fixed sizes must match the native adapter record exactly, because
        /// PtrToStructure copies fields by position. Changing any one of them shifts every field
        /// after it.
        /// </summary>
        internal struct AdapterInfoRecord {
#pragma warning disable 649

            public System.IntPtr Next;
            public int ComboIndex;

            /// char[260]
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=260)]
            public string AdapterName;

            /// char[132]
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=132)]
            public string Description;

            /// UINT->unsigned int
            public uint AddressLength;

            /// BYTE[8]
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=8)]
            public byte[] Address;

            public int Index;

            /// UINT->unsigned int
            public uint Type;

            /// UINT->unsigned int
            public uint DhcpEnabled;

            /// struct _IP_ADDR_STRING*
            public System.IntPtr CurrentIpAddress;

            /// <summary>
            /// These list entries are embedded by value in the record, not held as pointers.
            /// </summary>
            public AdapterInfo.AddressListEntry IpAddressList;

            public AdapterInfo.AddressListEntry GatewayList;

            public AdapterInfo.AddressListEntry DhcpServer;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
            public bool HaveWins;

            public AdapterInfo.AddressListEntry PrimaryWinsServer;

            public AdapterInfo.AddressListEntry SecondaryWinsServer;

            public int LeaseObtained;

            public int LeaseExpires;

#pragma warning restore 649
        }

        internal struct AddressListEntry {
#pragma warning disable 649

            public System.IntPtr Handle;

            public AdapterInfo.AddressString IpAddress;

            public AdapterInfo.AddressString IpMask;

            public int Context;

#pragma warning restore 649
        }

        internal struct AddressString {
#pragma warning disable 649

            /// char[16]
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst=16)]
            public string Value;

#pragma warning restore 649
        }

        /// <summary>
        /// Returns the hardware address of the first adapter the API reports, as text. It returns
        /// an empty string if the call fails or anything throws.
        /// </summary>
        internal static string GetMacAddress() {
            string macAddress = string.Empty;

            try {
                // The first call passes room for a single record; if that is too small the call
                // reports the needed size through bufferSize.
                long bufferSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(AdapterInfoRecord));
                System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(new System.IntPtr(bufferSize));
                int retVal = GetAdaptersInfo(buffer, ref bufferSize);

                // When the first call returns 111, the buffer is enlarged to the size the call
                // wrote back into bufferSize, and the call is retried once.
                if (retVal == 111) {
                    buffer = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(buffer, new System.IntPtr(bufferSize));
                    retVal = GetAdaptersInfo(buffer, ref bufferSize);
                }

                // Only the first record in the buffer is read, and its Next pointer is not
                // followed. The buffer is freed on both branches.
                if (retVal == 0) {
                    AdapterInfoRecord adapter = (AdapterInfoRecord) System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(AdapterInfoRecord));
                    // AddressLength decides how many of the eight Address bytes are used. Each
                    // byte is appended as text in the decoded format.
                    for (int i = 0; i < adapter.AddressLength; i++) {
                        macAddress += adapter.Address[i].ToString(Allavan.RuntimeGuard.DecodeString("WAAyAA=="));
                    }

                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                } else {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
                }
            }
            catch {}
            return macAddress;
        }
    }
}
namespace AssemblyResolution {
    /// <summary>
    /// Resolves assembly names the runtime cannot find itself. Both fallback flags start false, so
    /// by default only registered assemblies and Assembly.Load are tried.
    /// </summary>
    internal class AssemblyResolver {
        // Assemblies registered by name for resolution
        private System.Collections.Hashtable assemblies = new System.Collections.Hashtable();
        private bool scanLoadedAssemblies;
        private bool allowPartialName;
        private System.Threading.ThreadLocal<bool> resolving = new System.Threading.ThreadLocal<bool>();

        /// <summary>
        /// Initializes a new instance of the AssemblyResolver class.
        /// </summary>
        /// <remarks>
        /// The allowPartialNameReferences flag is set to false.
        /// </remarks>
        public AssemblyResolver() {
            // Subscribing here ties the handler to this instance for as long as the AppDomain
            // keeps the event reference.
            System.AppDomain domain = System.AppDomain.CurrentDomain;
            domain.AssemblyResolve += new System.ResolveEventHandler(OnAssemblyResolve);
        }

        internal System.Reflection.Assembly OnAssemblyResolve(object sender, System.ResolveEventArgs args) {
            // Assembly.Load below can raise AssemblyResolve again on this same handler; the flag
            // makes such nested calls return null at once so they do not recurse. It is kept per
            // thread, so a resolve on another thread at the same moment still runs.
            if (resolving.Value) {
                return null;
            }

            string fullName = "";
            string simpleName = "";
            System.Reflection.Assembly result = null;

            resolving.Value = true;
            try {
                // Lookups go in a fixed order: exact registered full name, registered simple name,
                // Assembly.Load, then the two optional fallbacks. The first match wins.
                fullName = args.Name.Trim();
                simpleName = GetSimpleName(fullName);

                // Hashtable keys match the stored string exactly, so a registration is found only
                // if its name equals the trimmed full name or the simple name.
                result = (System.Reflection.Assembly) assemblies[fullName];

                if (result == null)
                    result = (System.Reflection.Assembly) assemblies[simpleName];

                if (result == null) {
                    try {
                        // Any load failure is swallowed so that the remaining fallbacks still get
                        // a chance.
                        result = System.Reflection.Assembly.Load(fullName);
                    } catch (System.Exception) {
                        result = null;
                    }
                }

                // A loaded assembly matches either by full name or by simple name alone, so a
                // different version with the same simple name can be returned.
                if (result == null && scanLoadedAssemblies) {
                    foreach (System.Reflection.Assembly assy in System.AppDomain.CurrentDomain.GetAssemblies()) {
                        if (fullName == assy.FullName) {
                            result = assy;
                            break;
                        } else {
                            string name = GetSimpleName(assy.FullName);
                            if (simpleName == name) {
                                result = assy;
                                break;
                            }
                        }
                    }
                }

                // Only the simple name is passed here, so version and culture from the request are
                // ignored.
                if (result == null && allowPartialName) {
                    try {
                        result = System.Reflection.Assembly.LoadWithPartialName(simpleName);
                    } catch (System.Exception) {
                        result = null;
                    }
                }
            } finally {
                // Cleared in finally, so an exception cannot leave this thread's resolves
                // disabled.
                resolving.Value = false;
            }

            return result;
        }

        internal static string GetSimpleName(string fullName) {
            string name = fullName.Trim();
            int commaIndex = name.IndexOf(',');
            if (commaIndex >= 0)
                name = name.Substring(0, commaIndex);

            return name;
        }

        public void RegisterAssembly(string name, System.Reflection.Assembly assembly) {
            if (name == null || name == "") {
                throw new System.ArgumentNullException(Allavan.RuntimeGuard.DecodeString("QQBzAHMAZQBtAGIAbAB5ACAAbgBhAG0AZQAgAGMAYQBuACAAbgBvAHQAIABiAGUAIABuAHUAbABsAC4A"));
            }
            // Registering a name that already exists replaces the earlier assembly.
            assemblies[name] = assembly;
        }

        public void UnregisterAssembly(string name) {
            if (name == null || name == "") {
                throw new System.ArgumentNullException(Allavan.RuntimeGuard.DecodeString("QQBzAHMAZQBtAGIAbAB5ACAAbgBhAG0AZQAgAGMAYQBuACAAbgBvAHQAIABiAGUAIABuAHUAbABsAC4A"));
            }
            // Removing a name that was never registered does nothing.
            assemblies.Remove(name);
        }

        public bool GetScanLoadedAssemblies() {
            return scanLoadedAssemblies;
        }

        public void SetScanLoadedAssemblies(bool b) {
            scanLoadedAssemblies = b;
        }

        public bool GetAllowPartialName() {
            return allowPartialName;
        }

        public void SetAllowPartialName(bool b) {
            allowPartialName = b;
        }
    }
}
