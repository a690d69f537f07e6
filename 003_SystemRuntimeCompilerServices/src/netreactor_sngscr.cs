/*
 * Shows a message box once, with text kept encoded and rebuilt at run time by inverting each
 * character, and offers helpers that read byte arrays or Base64 text as UTF-16; the other classes
 * hold only static fields and empty types.
 */
using System;

internal class netreactor_sngscr
{
    public static void MainX()
    {
        
        
    }
    
    
    private static bool issh = false;
    /// <summary>
    /// Each character becomes 255 minus its low byte, so 'A' (65) turns into char 190, and applying
    /// it twice restores any character below 256.
    /// </summary>
    public static string crypt_string(string s)
    {
        string str = "";
        for (int j = 0; j < s.Length; j++)
        str = str + (char)(255-(byte)s[j]);
        return str;
    }
    
    internal static string crypt_string2(byte[] s)
    {
        return System.Text.Encoding.Unicode.GetString(s,0,s.Length);
    }
    
    public static void show_sngscr()
    {
        // The flag is set before showing, so later calls do nothing even if the box throws.
        if (!issh)
        {
        issh=true;
        try
        {
            System.Windows.Forms.MessageBox.Show(crypt_string("`SMNSPN uQRW@RTMNK  QNRBRPSNMBD`OX@FC@H@PQ@MTMNK@R@SMB@`ODG@PQ@Q1`KBGERNh0MDKRQBDZ ") + " " + crypt_string("oqus" ), crypt_string("NO@RS@ 0SO@OX<fQRYdJ`>O?1dQNRBD2"));
        }
        catch{}
        }
        
        
    }
    private static bool issh2 = false; 
    
}
internal class PrivateImplementationDetailz
{
    private static bool d = false;
    internal class nr_nli2
    {
    }
    
}

internal class NRDummyClass
{
    private static bool nr_bool;
    private static string nr_string;
    private static int nr_int32;
    private static char nr_char;
    /// <summary>
    /// The Base64 bytes are read as UTF-16 little-endian.
    /// </summary>
    internal static string cs2(string s)
    {
        byte[] bb=System.Convert.FromBase64String(s);
        return System.Text.Encoding.Unicode.GetString(bb,0,bb.Length);
    }
}
namespace System.Runtime.CompilerServices
{
   internal class SuppressIldasmAttribute : Attribute
   {
   }
   
}
