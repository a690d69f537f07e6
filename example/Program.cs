/*
 * Runs one command, picked by the first argument, against a part of the Security library:
 * stack-trace name mapping, CRC text, MAC address, key store load, sign and verify, assembly name
 * resolution, a window with its notices, or guard setup. Each known command reads its later
 * arguments by position and returns 0. An unknown or missing command prints the usage line to
 * standard error and returns 1. The three key-file commands share LoadKeyStore, so the first use
 * of a new path creates and saves a key that later commands on that path reuse.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Example
{
    // One command a job of the Security library; each creates the library's classes and prints what they give.
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // With no arguments the switch gets the empty string, which matches no case and falls
            // through to the usage message.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "deobfuscate": // mapping-file trace-file
                    // Renamed type and method names in the trace file are rewritten through the
                    // mapping file, and the result is printed without an added newline.
                    Console.Write(new Allavan.StackTraceDeobfuscator(args[1]).DeobfuscateText(File.ReadAllText(args[2])));
                    return 0;
                case "crc": // text
                    // The CRC class must be initialized before it computes, or it throws
                    // InvalidOperationException.
                    Checksum.Crc32.InitializeDefault();
                    Console.WriteLine(Checksum.Crc32.ComputeStringChecksumText(args[1]));
                    return 0;
                case "mac":
                    Console.WriteLine(NetworkInfo.AdapterInfo.GetMacAddress());
                    return 0;
                case "keystore": // key-file: loads it, or makes and saves a new one
                    Console.WriteLine(LoadKeyStore(args[1]).ToPublicString());
                    return 0;
                case "sign": // key-file data-file signature-file
                    // The signature is made with the RSA key of the loaded or newly saved store,
                    // and its bytes go straight to the third file.
                    File.WriteAllBytes(args[3], Licensing3.KeyStore.SignData(LoadKeyStore(args[1]).Rsa, Licensing3.KeyStore.ReadAllBytes(args[2])));
                    return 0;
                case "verify": // key-file data-file signature-file
                    Console.WriteLine(Licensing3.KeyStore.VerifyData(LoadKeyStore(args[1]).Rsa, Licensing3.KeyStore.ReadAllBytes(args[2]), Licensing3.KeyStore.ReadAllBytes(args[3])));
                    return 0;
                case "resolve": // assembly-file name
                    // LoadFile requires an absolute path, so relative paths from the command line
                    // are made full first.
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(Path.GetFullPath(args[1]));
                    new AssemblyResolution.AssemblyResolver().RegisterAssembly(args[2], assembly);
                    // A load by the bare registered name can only succeed through the resolver, so
                    // the printed full name shows which assembly it returned.
                    Console.WriteLine("Checksum resolver: " + System.Reflection.Assembly.Load(args[2]).FullName);
                    // The App resolver gets its own name ending in .App, so its load cannot be
                    // answered by the first resolver's registration.
                    new App.AssemblyResolution.AssemblyResolver().RegisterAssembly(args[2] + ".App", assembly);
                    Console.WriteLine("App resolver: " + System.Reflection.Assembly.Load(args[2] + ".App").FullName);
                    return 0;
                case "show":
                    Form window = new Form();
                    window.Text = "GradientPanel";
                    Widgets.GradientPanel panel = new Widgets.GradientPanel();
                    panel.Dock = DockStyle.Fill;
                    window.Controls.Add(panel);
                    // The splash and both notices open only after the window is shown, so the
                    // splash has a visible owner.
                    window.Shown += delegate
                    {
                        new Forms.SplashForm().Show(window);
                        netreactor_sngscr.show_sngscr();
                        Allavan.RuntimeGuard.ShowLockMessage();
                    };
                    // Blocks until the window is closed.
                    Application.Run(window);
                    return 0;
                case "guard":
                    Allavan.RuntimeGuard.Initialize();
                    Allavan.RuntimeGuard.LoadNative();
                    Console.WriteLine("Initialize and LoadNative ran for " + typeof(Allavan.RuntimeGuard).Assembly.Location);
                    return 0;
            }
            Console.Error.WriteLine("commands: deobfuscate MAP TRACE | crc TEXT | mac | keystore KEY | sign KEY DATA SIG | verify KEY DATA SIG | resolve DLL NAME | show | guard");
            return 1;
        }

        /// <summary>
        /// Loads keys from an existing file; otherwise it writes the new store's own keys to that
        /// path, so the returned store matches the file in both cases.
        /// </summary>
        private static Licensing3.KeyStore LoadKeyStore(string path)
        {
            Licensing3.KeyStore store = new Licensing3.KeyStore();
            if (File.Exists(path))
            {
                store.LoadFromFile(path);
            }
            else
            {
                store.SaveToFile(path);
            }
            return store;
        }
    }
}
