using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace Allavan
{
    public class StackTraceDeobfuscator
    {
        Class[] Classes = new Class[0];

        public StackTraceDeobfuscator(string mapping_filename)
        {
            Classes = new Class[0];

            FileStream fs = new FileStream(mapping_filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);

            Class Old; //class that was being parsed and will be added to the class list

            Old = new Class ();

            ArrayList methods = new ArrayList ();
            ArrayList obfuscated_methods = new ArrayList ();

            ArrayList new_classes = new ArrayList ();

            for (; ; )
            {
                string s = sr.ReadLine ();
                
                // A marker stores the class being parsed, but only once a class has been started;
                // pairs read before the first marker are cleared and never stored.
                if (s == "<<type>>")
                {
                    //if the older class hasn't been added
                    if (Old.Name != null)
                    {
                        Old.Obfuscated_Methods = new string[methods.Count]; //set obfuscated names
                        Old.Methods = new string[methods.Count]; //set methods
                        obfuscated_methods.CopyTo(Old.Obfuscated_Methods);
                        methods.CopyTo(Old.Methods);

                        new_classes.Add (Old);
                    }

                    methods.Clear ();
                    obfuscated_methods.Clear ();
                    Old = new Class();
                    Old.Obfuscated_Name = sr.ReadLine ();
                    Old.Name = sr.ReadLine ();
                    Old.Method_End = sr.ReadLine ();
                    Old.Methods_Start = sr.ReadLine ();
                }
                else
                {
                    obfuscated_methods.Add (s);
                    methods.Add (sr.ReadLine ());


                    if (s == null)
                    {
                        Old.Obfuscated_Methods = new string[methods.Count]; //set obfuscated names
                        Old.Methods = new string[methods.Count]; //set methods
                        obfuscated_methods.CopyTo(Old.Obfuscated_Methods);
                        methods.CopyTo(Old.Methods);

                        new_classes.Add (Old);


                        Classes = new Class[new_classes.Count];
                        new_classes.CopyTo(Classes);
                        new_classes.Clear ();
                        break;
                    }
                }
            }
        }

        //Main functionnality
        public string[] DeobfuscateText (string[] lines)
        {
            // Returns a new array with one rewritten line per input line, in the same order.
            ArrayList new_text = new ArrayList();

            for (int j = 0; j < lines.Length; j++) // text lines
            {
                string str = lines [j]; // element
                for (int i = 0; i < Classes.Length; i++) // classes
                {
                    if (Classes[i].Obfuscated_Name.Length > 0
                        && str.IndexOf(Classes[i].Obfuscated_Name) >= 0)
                    {
                      
                        // Replace swaps every ordinal occurrence, even inside longer words. With
                        // the class above, "a.c()" becomes "Foo.c()", and then "Foo.Run()" in the
                        // method loop.
                        str = str.Replace(Classes[i].Obfuscated_Name, Classes[i].Name);
                        str = str.Replace(Classes[i].Method_End, Classes[i].Methods_Start);

                        for (int a = 0; a < Classes[i].Obfuscated_Methods.Length; a++) // methods in current class
                        {
                            // Pairs are tried in file order against the already renamed line, so
                            // one rewrite can create or hide a later match.
                            if (Classes[i].Obfuscated_Methods[a] != null &&
                               Classes[i].Obfuscated_Methods[a].Length > 0 &&
                               str.IndexOf(Classes[i].Obfuscated_Methods[a]) >= 0)
                            {
                                str = str.Replace(Classes[i].Obfuscated_Methods[a], Classes[i].Methods[a]);
                            }
                        }
                    }
                }

                for (int i = 0; i < Classes.Length; i++) // classes
                {
                    // Runs for every class, not only those matched in the first pass; a Method_End
                    // of one character, or one equal to the decoded string, is skipped.
                    if (Classes[i].Method_End.Length > 1 && Classes[i].Method_End != RuntimeGuard.DecodeString("YQB0AA=="))
                    {
                        if (str.IndexOf(Classes[i].Method_End) >= 0)
                        {
                            // The checks are independent: one occurrence must be followed by one
                            // of two decoded strings, and one, not necessarily the same, preceded
                            // by one of two others. When both hold, every occurrence is replaced.
                            if (str.IndexOf(Classes[i].Method_End + RuntimeGuard.DecodeString("IAA=")) >= 0 || str.IndexOf(Classes[i].Method_End + RuntimeGuard.DecodeString("LAA=")) >= 0)
                            {
                                if (str.IndexOf(RuntimeGuard.DecodeString("IAA=") + Classes[i].Method_End) >= 0 || str.IndexOf(RuntimeGuard.DecodeString("KAA=") + Classes[i].Method_End) >= 0)
                                {
                                    str = str.Replace(Classes[i].Method_End, Classes[i].Methods_Start);
                                }
                            }
                        }
                    }
                }
                new_text.Add (str);
            }

            string[] nl = new string[new_text.Count];
            new_text.CopyTo(nl);
            new_text.Clear();
            return nl; //return the fixed lines
        }

        /// <summary>
        /// Gives the same per-line result as the array overload. It appends Environment.NewLine
        /// after every line, the last included, so input line endings are normalized and empty
        /// input returns an empty string.
        /// </summary>
        public string DeobfuscateText (string text)
        {
            string new_text = "";

            TextReader text_reader = new StringReader (text);
            string str = null;

            while ((str = text_reader.ReadLine ()) != null)
            {
                for (int i = 0; i < Classes.Length; i++)
                {
                    if (Classes[i].Obfuscated_Name.Length > 0 
                        && str.IndexOf(Classes[i].Obfuscated_Name) >= 0)
                    {
                      
                        str = str.Replace(Classes[i].Obfuscated_Name, Classes[i].Name);
                        str = str.Replace(Classes[i].Method_End, Classes[i].Methods_Start);

                        for (int a = 0; a < Classes[i].Obfuscated_Methods.Length; a++)
                        {
                            if (Classes[i].Obfuscated_Methods[a] != null &&
                               Classes[i].Obfuscated_Methods[a].Length > 0 && 
                               str.IndexOf(Classes[i].Obfuscated_Methods[a]) >= 0)
                            {
                                str = str.Replace(Classes[i].Obfuscated_Methods[a], Classes[i].Methods[a]);
                            }
                        }
                    }
                }

                for (int i = 0; i < Classes.Length; i++)
                {
                    if (Classes[i].Method_End.Length > 1 && Classes[i].Method_End != RuntimeGuard.DecodeString("YQB0AA=="))
                    {
                        if (str.IndexOf(Classes[i].Method_End) >= 0)
                        {
                            if (str.IndexOf(Classes[i].Method_End + RuntimeGuard.DecodeString("IAA=")) >= 0 || str.IndexOf(Classes[i].Method_End + RuntimeGuard.DecodeString("LAA=")) >= 0)
                            {
                                if (str.IndexOf(RuntimeGuard.DecodeString("IAA=") + Classes[i].Method_End) >= 0 || str.IndexOf(RuntimeGuard.DecodeString("KAA=") + Classes[i].Method_End) >= 0)
                                {
                                    str = str.Replace(Classes[i].Method_End, Classes[i].Methods_Start);
                                }
                            }
                        }
                    }
                }

                new_text += str + Environment.NewLine;
            }
            try
            {
                text_reader.Close ();
            }
            catch
            {
            }
            return new_text; //return the fixed lines
        }



    }
}
