namespace Checksum {
    internal sealed class Crc32 {
        public const int TableSize = 256;

        [System.CLSCompliant(false)]
        public const uint DefaultPolynomial = 3988292384u; // using reversed polynomial (0xEDB88320)

        private static uint[] table;
        private static uint currentPolynomial;
        private static bool tableReady; // flag indicating if the table is initialized

        private Crc32() {
        }

        static Crc32() {
            table = new uint[256];
            currentPolynomial = 3988292384u;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static bool IsTableReady() {
            return tableReady;
        }

        [System.CLSCompliant(false)]
        public static uint Polynomial {
            [System.Runtime.CompilerServices.SpecialName]
            get {
                return currentPolynomial;
            }
        }

        [System.CLSCompliant(false)]
        public static void Initialize(uint polynomial) {
            // Only the first call builds the table; later calls with a different polynomial are
            // ignored, so Polynomial keeps the value of that first call.
            if (!tableReady) {
                currentPolynomial = polynomial;

                uint temp1 = 0;
                uint temp2 = 0;
                uint temp3 = 0;

                temp1 = 0;
                // Table entry for each byte value 0..255, built by shifting right eight times and
                // XOR-ing the polynomial in whenever the low bit is set (LSB-first, reflected
                // CRC).
                while (temp1 < 256) {
                    temp3 = temp1;
                    temp2 = 8;
                    while (temp2 > 0) {
                        if ((temp3 & 1) != 0) {
                            temp3 = (temp3 >> 1) ^ currentPolynomial;
                        } else {
                            temp3 >>= 1;
                        }
						temp2 = temp2 - 1;
                    }
                    table[temp1] = temp3;
					temp1 = temp1 + 1;
                }
                tableReady = true;
            }
        }

        public static void InitializeFromInt(int polynomial) {
            byte[] temp1;
            uint temp2;
            // convert into bytes
            temp1 = System.BitConverter.GetBytes(polynomial);

            // Reinterprets the int's bits as unsigned, so a negative int such as -306674912
            // becomes 3988292384.
            temp2 = System.BitConverter.ToUInt32(temp1, 0);

            // change the polynomal
            Initialize(temp2);
        }

        public static void InitializeFromLong(long polynomial) {
            // Keeps only the low 32 bits; higher bits of the long are dropped.
            uint temp1 = (uint) (polynomial & 0xFFFFFFFFL);
            Initialize(temp1);
        }

        public static void InitializeDefault() {
            Initialize(3988292384u/*0xEDB88320*/);
        }

        public static byte[] ComputeChecksum(byte[] data) {

            // Callers must run one of the Initialize methods first; before that the table is all
            // zeros.
            if (!tableReady) {
                throw new System.InvalidOperationException(Allavan.RuntimeGuard.DecodeString("WQBvAHUAIABtAHUAcwB0ACAAaQBuAGkAdABpAGEAbABpAHoAZQAgAHQAaABlACAAQwBSAEMAIAB0AGEAYgBsAGUAIABiAGUAZgBvAHIAZQAgAGEAdAB0AGUAbQBwAHQAaQBuAGcAIAB0AG8AIABjAGEAbABjAHUAbABhAHQAZQAgAHQAaABlACAAYwBoAGUAYwBrACAAbwBuACAAZABhAHQAYQAuAA=="));
            }

            byte[] temp1;
            uint temp2 = 0;
            // A null array throws here; the length is taken as unsigned so the index loop compares
            // unsigned values.
            uint temp3 = (uint) data.Length;
            uint temp4 = 0;
            // The CRC starts at all ones and is inverted at the end, so an empty array gives a
            // checksum of 0.
            uint temp5 = (uint)0xFFFFFFFF;

            temp4 = 0;

            while (temp4 < temp3) {
                // One table lookup per byte: the low byte of the running CRC XOR the data byte
                // picks the entry, and the CRC shifts right by 8.
                temp5 = (temp5 >> 8) ^ table[((data[temp4] ^ temp5) & 0xFF)];
                temp4 = temp4 + 1;
            }

            temp2 = temp5 ^ ((uint)0xFFFFFFFF);
            // BitConverter uses machine byte order, so on little-endian hardware the least
            // significant CRC byte comes first in the returned array.
            temp1 = System.BitConverter.GetBytes(temp2);
            return temp1;
        }

        public static byte[] ComputeStringChecksum(string text) {
            // ASCII encoding turns characters outside 0..127 into '?', so different non-ASCII
            // strings can produce the same checksum.
            return ComputeEncodedChecksum(text, System.Text.Encoding.ASCII);
        }

        public static string ComputeStringChecksumText(string text) {
            string temp1 = "";
            byte[] temp2 = ComputeEncodedChecksum(text, System.Text.Encoding.ASCII);

            // The string is built from each byte of the checksum in array order, so it follows the
            // same byte order as ComputeChecksum.
            for (int i = 0; i < temp2.Length; i++) {
                temp1 += temp2[i].ToString(Allavan.RuntimeGuard.DecodeString("WAAyAA=="));
            }
            return temp1;
        }

        public static byte[] ComputeEncodedChecksum(string asc, System.Text.Encoding encoding) {
            byte[] temp1 = encoding.GetBytes(asc);
            return ComputeChecksum(temp1);
        }
    }
}
namespace NetworkInfo {
    internal class AdapterInfo {
        [System.Runtime.InteropServices.DllImport("iphlpapi.dll", EntryPoint="GetAdaptersInfo", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int GetAdaptersInfo(System.IntPtr p0, ref long p1);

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

        internal static string GetMacAddress() {
            string temp1 = string.Empty;

            try {
                // The first call passes room for a single record; if that is too small the call
                // reports the needed size through temp2.
                long temp2 = System.Runtime.InteropServices.Marshal.SizeOf(typeof(AdapterInfoRecord));
                System.IntPtr temp3 = System.Runtime.InteropServices.Marshal.AllocHGlobal(new System.IntPtr(temp2));
                int retVal = GetAdaptersInfo(temp3, ref temp2);

                // 111 is the buffer-overflow result; the buffer is regrown to the size the first
                // call reported and the call is made again.
                if (retVal == 111) {
                    temp3 = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(temp3, new System.IntPtr(temp2));
                    retVal = GetAdaptersInfo(temp3, ref temp2);
                }

                if (retVal == 0) {
                    System.IntPtr temp4 = temp3;
                    // Only the first record in the list is read; the Next chain is never followed.
                    AdapterInfoRecord temp5 = (AdapterInfoRecord) System.Runtime.InteropServices.Marshal.PtrToStructure(temp4, typeof(AdapterInfoRecord));
                    // AddressLength bounds the loop, and Address holds 8 bytes, so a length above
                    // 8 would throw and be swallowed below.
                    for (int i = 0; i < temp5.AddressLength; i++) {
                        temp1 += temp5.Address[i].ToString(Allavan.RuntimeGuard.DecodeString("WAAyAA=="));
                    }

                    System.Runtime.InteropServices.Marshal.FreeHGlobal(temp3);
                } else {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(temp3);
                }
            }
            catch {}
            if (temp1 == string.Empty)
                temp1 = "";
            return temp1;
        }
    }
}
namespace AssemblyResolution {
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
            // The handler is attached for the life of the AppDomain; nothing here detaches it.
            System.AppDomain temp1 = System.AppDomain.CurrentDomain;
            temp1.AssemblyResolve += new System.ResolveEventHandler(OnAssemblyResolve);
        }

        static AssemblyResolver() {
        }

        internal System.Reflection.Assembly OnAssemblyResolve(object sender, System.ResolveEventArgs args) {
            // Assembly.Load below can raise AssemblyResolve again on this same handler; the flag
            // makes such nested calls return null at once so they do not recurse. It is kept per
            // thread, so a resolve on another thread at the same moment still runs.
            if (resolving.Value) {
                return null;
            }

            string temp1 = "";
            string temp2 = "";
            System.Reflection.Assembly temp3 = null;

            resolving.Value = true;
            try {
                temp1 = args.Name.Trim();
                temp2 = GetSimpleName(temp1);

                // Lookup order: exact registered name, registered simple name, normal load, loaded
                // assemblies if enabled, then partial-name load if enabled. The first non-null
                // result wins.
                temp3 = (System.Reflection.Assembly) assemblies[temp1];

                if (temp3 == null)
                    temp3 = (System.Reflection.Assembly) assemblies[temp2];

                if (temp3 == null) {
                    try {
                        temp3 = System.Reflection.Assembly.Load(temp1);
                    } catch (System.Exception) {
                        temp3 = null;
                    }
                }

                if (temp3 == null && scanLoadedAssemblies) {
                    foreach (System.Reflection.Assembly assy in System.AppDomain.CurrentDomain.GetAssemblies()) {
                        // A loaded assembly matches on full name or on simple name alone, so a
                        // different version or key with the same simple name can be returned.
                        if (temp1 == assy.FullName) {
                            temp3 = assy;
                            break;
                        } else {
                            string name = GetSimpleName(assy.FullName);
                            if (temp2 == name) {
                                temp3 = assy;
                                break;
                            }
                        }
                    }
                }

                if (temp3 == null && allowPartialName) {
                    try {
                        temp3 = System.Reflection.Assembly.LoadWithPartialName(temp2);
                    } catch (System.Exception) {
                        temp3 = null;
                    }
                }
            } finally {
                // Cleared in finally so a throw cannot leave the resolver refusing all later
                // requests.
                resolving.Value = false;
            }

            return temp3;
        }

        internal static string GetSimpleName(string fullName) {
            // Everything before the first comma, trimmed; a name with no comma is returned as is.
            string temp1 = fullName.Trim();
            int temp2 = temp1.IndexOf(',');
            if (temp2 >= 0)
                temp1 = temp1.Substring(0, temp2);

            return temp1;
        }

        public void RegisterAssembly(string name, System.Reflection.Assembly asmbly) {
            // Empty names are rejected as well as null. Registering an existing name replaces its
            // entry.
            if (name == null || name == "") {
                throw new System.ArgumentNullException(Allavan.RuntimeGuard.DecodeString("QQBzAHMAZQBtAGIAbAB5ACAAbgBhAG0AZQAgAGMAYQBuACAAbgBvAHQAIABiAGUAIABuAHUAbABsAC4A"));
            }
            // Keys are matched exactly against the trimmed requested name or its simple name, so a
            // key with extra spaces is never found.
            assemblies[name] = asmbly;
        }

        public void UnregisterAssembly(string name) {
            if (name == null || name == "") {
                throw new System.ArgumentNullException(Allavan.RuntimeGuard.DecodeString("QQBzAHMAZQBtAGIAbAB5ACAAbgBhAG0AZQAgAGMAYQBuACAAbgBvAHQAIABiAGUAIABuAHUAbABsAC4A"));
            }
            assemblies.Remove(name);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetScanLoadedAssemblies() {
            return scanLoadedAssemblies;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetScanLoadedAssemblies(bool b) {
            scanLoadedAssemblies = b;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool GetAllowPartialName() {
            return allowPartialName;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetAllowPartialName(bool b) {
            allowPartialName = b;
        }
    }
}
