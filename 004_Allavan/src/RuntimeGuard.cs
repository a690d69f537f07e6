using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Allavan
{
	internal class RuntimeGuard
	{
		[DllImport("StackTraceDeobfuscator_nat.dll", EntryPoint = "e")]
		internal static extern bool NativeValidateFallback(string A_0, int A_1);

		[DllImport("StackTraceDeobfuscator_nat.dll", EntryPoint = "ABXFp")]
		internal static extern bool NativeValidate(string A_0, int A_1);

		[DllImport("StackTraceDeobfuscator_nat.dll", EntryPoint = "AC2bYQU9l")]
		internal static extern void NativeRegister(string A_0);

		internal static void Initialize()
		{
			// The flag is set before the native call, so a call that throws is not retried later.
			if (!initialized)
			{
				initialized = true;
				RuntimeGuard.NativeRegister(typeof(RuntimeGuard).Assembly.Location);
			}
		}

		internal static void SetEnabled(bool A_0)
		{
		}

		/// <summary>
		/// Subtracts each character's low byte from 255, so 'A' (65) becomes char 190; characters
		/// above 255 lose their high byte first.
		/// </summary>
		internal static string InvertString(string value)
		{
			string text = "";
			for (int i = 0; i < value.Length; i++)
			{
				text += (char)(255 - (byte)value[i]);
			}
			return text;
		}

		/// <summary>
		/// Reads the Base64 bytes as UTF-16 little-endian text, two bytes per character; invalid
		/// Base64 throws FormatException.
		/// </summary>
		internal static string DecodeString(string value)
		{
			byte[] bytes = Convert.FromBase64String(value);
			return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
		}

		private static bool messageShown = false;

		private static bool initialized = false;

		private static bool nativeLoaded = false;

		internal static void ShowLockMessage()
		{
			if (!messageShown)
			{
				RuntimeGuard.messageShown = true;
				try
				{
					MessageBox.Show("", "Lock System");
				}
				catch
				{
				}
			}
		}

		internal static int GetStatus()
		{
			return 0;
		}

		internal static object GetState()
		{
			return null;
		}

		internal static void Reset()
		{
		}

		internal static void LoadNative()
		{
			if (!RuntimeGuard.nativeLoaded)
			{
				RuntimeGuard.nativeLoaded = true;
				string text = typeof(RuntimeGuard).Assembly.Location.ToString();
				int A_ = 0;
				Process currentProcess = Process.GetCurrentProcess();
				// Only the module whose full file name equals this assembly's location is
				// validated, and the loop stops there; if none matches, no validation runs.
				for (int i = 0; i < currentProcess.Modules.Count; i++)
				{
					try
					{
						if (currentProcess.Modules[i].FileName.ToString() == text.ToString())
						{
							A_ = currentProcess.Modules[i].BaseAddress.ToInt32();
							try
							{
								RuntimeGuard.NativeValidate(text, A_);
							}
							catch (DllNotFoundException)
							{
								try
								{
									RuntimeGuard.NativeValidateFallback(text, A_);
								}
								catch (DllNotFoundException)
								{
									try
									{
										MessageBox.Show("Can't find native library!  Please install the  native library to your local directory or to your system(32) directory.", "'StackTraceDeobfuscator_nat.dll' not found!");
										Application.Exit();
										Application.DoEvents();
									}
									catch
									{
									}
								}
							}
							break;
						}
					}
					catch (DllNotFoundException)
					{
					}
				}
			}
		}
	}
}
