/*
 * Thin static wrappers that forward calls to entry points linked into the app binary itself, plus
 * one helper that raises a Unity plugin event.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace WELVANO
{
	public class NativeProxy
	{
		/// <summary>
		/// "__Internal" binds to symbols statically linked into the executable rather than to a
		/// separate library.
		/// </summary>
		private const string nativePlugin = "__Internal";
		[DllImport(nativePlugin)] static private extern void _S(int a, int b, int c, int d, int e, string f);
		[DllImport(nativePlugin)] static private extern void _N();
		[DllImport(nativePlugin)] static private extern void _B();
		[DllImport(nativePlugin)] static private extern void _E();
		[DllImport(nativePlugin)] static private extern void _D(string a);
		[DllImport(nativePlugin)] static private extern void _I(string a);
		[DllImport(nativePlugin)] static private extern void _ST(long a);
		[DllImport(nativePlugin)] static private extern bool _SF(string a);
		[DllImport(nativePlugin)] static private extern bool _LT(int a);

		public static void Sfunc(int a, int b, int c, int d, int e, string f)
		{
			_S(a, b, c, d, e, f);
		}

		/// <summary>
		/// Unity hands the flag to native plugins as a render-thread event, not as an immediate
		/// call.
		/// </summary>
		public static void SendPluginEvent(int flag)
		{
			GL.IssuePluginEvent(flag);
		}

		public static void Nfunc()
		{
			_N();
		}

		public static void Bfunc()
		{
			_B();
		}

		public static void Efunc()
		{
			_E();
		}

		public static void Dfunc(string a)
		{
			_D(a);
		}

		public static void Ifunc(string a)
		{
			_I(a);
		}

		public static void STfunc(long a)
		{
			_ST(a);
		}

		/// <summary>
		/// The bool result comes back straight from the native side.
		/// </summary>
		public static bool SFfunc(string a)
		{
			return _SF(a);
		}

		/// <summary>
		/// The native result is returned unchanged.
		/// </summary>
		public static bool LTfunc(int a)
		{
			return _LT(a);
		}
	}
}
