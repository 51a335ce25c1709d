/*
 * Managed declaration of the COM IDispatch interface for late-bound calls on COM objects. Because
 * it is declared as IUnknown-based, these four methods must stay in this order to match the native
 * vtable.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using INVOKEKIND = System.Runtime.InteropServices.ComTypes.INVOKEKIND;
using DISPPARAMS = System.Runtime.InteropServices.ComTypes.DISPPARAMS;

namespace GarneVel.Utilities.COM
{
	[ComImport]
	[SuppressUnmanagedCodeSecurity]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("00020400-0000-0000-C000-000000000046")]
	internal interface IDispatch
	{
		[SecurityCritical]
		void GetTypeInfoCount(out uint pctInfo);

		/// <summary>
		/// The returned IntPtr is a raw ITypeInfo reference, which the caller must release.
		/// </summary>
		[SecurityCritical]
		void GetTypeInfo(uint iTInfo, int lcid, out IntPtr info);

		/// <summary>
		/// names and dispId are both sized by cNames (parameter index 2), so dispId must be
		/// allocated with that many elements before the call.
		/// </summary>
		[SecurityCritical]
		void GetIDsOfNames(ref Guid iid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2)] string[] names, uint cNames, int lcid, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 2)] int[] dispId);

		[SecurityCritical]
		int Invoke(int dispIdMember, ref Guid riid, int lcid, INVOKEKIND flags, ref DISPPARAMS dispParams, IntPtr varResult, IntPtr exceptionInfo, IntPtr argErr);
	}
}
