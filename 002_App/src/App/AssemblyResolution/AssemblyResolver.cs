namespace App.AssemblyResolution {
    internal class AssemblyResolver {
        System.Collections.Hashtable assemblies = new System.Collections.Hashtable();
        bool searchLoadedAssemblies = false;
        bool allowPartialNameLoad = false;
        System.Threading.ThreadLocal<bool> resolving = new System.Threading.ThreadLocal<bool>();

        public AssemblyResolver() {
            System.AppDomain domain = System.AppDomain.CurrentDomain;
            domain.AssemblyResolve += (new System.ResolveEventHandler(this.ResolveAssembly));
        }

        internal System.Reflection.Assembly ResolveAssembly(object sender, System.ResolveEventArgs args) {
            // The flag blocks re-entry: the Assembly.Load calls below can raise AssemblyResolve
            // again on this thread, and without it that would recurse. It is kept per thread, so a
            // resolve on another thread at the same moment still runs.
            if (resolving.Value) return null;

            string fullName = "";
            string simpleName = "";
            System.Reflection.Assembly result = null;

            resolving.Value = true;

            try {
                fullName = args.Name.Trim();

                // We don't care when the args specify format like Version, PublicKey, and/or
                // Language, so strip off all format information.
                simpleName = GetSimpleName(fullName);

                // Look for match first on complete name, then on simple name
                result = (System.Reflection.Assembly)(assemblies[fullName]);
                if (result == null) {
                    result = (System.Reflection.Assembly)(assemblies[simpleName]);
                }
                if (result == null) {
                    try {
                        // Assembly.Load throws when the name cannot be found; that is treated as a
                        // miss so the later fallbacks still run.
                        result = System.Reflection.Assembly.Load(fullName);
                    } catch (System.Exception) {
                        result = null;
                    }
                }

                if (result == null && searchLoadedAssemblies) {
                    // Look through the assemblies already loaded in the
                    // appdomain for a match on the full name, or else on
                    // the simple name.
                    System.Reflection.Assembly[] loadedAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();
                    foreach (System.Reflection.Assembly loaded in loadedAssemblies) {
                        // One pass checks the full name first, then the simple name, so the first
                        // loaded assembly matching either way wins, in the order GetAssemblies
                        // returns them.
                        if (fullName == loaded.FullName) {
                            result = loaded;
                            break;
                        }
                        string loadedSimpleName = GetSimpleName(loaded.FullName);
                        if (simpleName == loadedSimpleName) {
                            result = loaded;
                            break;
                        }
                    }
                }

                if (result == null && allowPartialNameLoad) {
                    // The assembly hasn't been loaded and we are
                    // being forgiving of version number mismatches
                    // so try loading it by its simple name.
                    try {
                        result = System.Reflection.Assembly.LoadWithPartialName(simpleName);
                    } catch (System.Exception) {
                        result = null;
                    }
                }
            } finally {
                // Cleared in finally so that a thrown exception cannot leave every later resolve
                // returning null.
                resolving.Value = false;
            }
            return result;
        }

        internal static string GetSimpleName(string assemblyName) {
            string name = assemblyName.Trim();
            int commaIndex = name.IndexOf(',');

            if (commaIndex >= 0) {
                name = name.Substring(0, commaIndex);
            }
            return name;
        }

        public void RegisterAssembly(string name, System.Reflection.Assembly assembly) {
            if (name == null || name == "") {
                throw (new System.ArgumentNullException(Allavan.RuntimeGuard.DecodeString("QQBzAHMAZQBtAGIAbAB5ACAAbgBhAG0AZQAgAGMAYQBuACAAbgBvAHQAIABiAGUAIABuAHUAbABsAC4A")));
            }
            // A second registration under the same key replaces the first. Keys match exactly and
            // are case-sensitive, so register both full and simple names if either may be asked
            // for.
            assemblies[name] = assembly;
        }

        public void UnregisterAssembly(string name) {
            if (name == null || name == "") {
                throw (new System.ArgumentNullException(Allavan.RuntimeGuard.DecodeString("QQBzAHMAZQBtAGIAbAB5ACAAbgBhAG0AZQAgAGMAYQBuACAAbgBvAHQAIABiAGUAIABuAHUAbABsAC4A")));
            }
            // Removing a name that was never registered does nothing.
            assemblies.Remove(name);
        }

        public bool SearchLoadedAssemblies {
            get {
                return searchLoadedAssemblies;
            }
            set {
                searchLoadedAssemblies = value;
            }
        }

        public bool AllowPartialNameLoad {
            get {
                return allowPartialNameLoad;
            }
            set {
                allowPartialNameLoad = value;
            }
        }
    }
}
