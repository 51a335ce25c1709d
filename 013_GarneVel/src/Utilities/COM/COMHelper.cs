using System;
using System.Runtime.InteropServices;
using INVOKEKIND = System.Runtime.InteropServices.ComTypes.INVOKEKIND;
using DISPPARAMS = System.Runtime.InteropServices.ComTypes.DISPPARAMS;

namespace GarneVel.Utilities.COM
{
    /// <summary>
    /// Calls a callback the web app handed to a host object. WebView2 hands a JavaScript function
    /// over as an IDispatch whose default member (DISPID 0) calls it; a .NET caller may hand a
    /// delegate instead. Returns 0 when the call went through, else an error code.
    /// </summary>
    public static class COMHelper
    {
        private const int DispIdValue = 0;
        private const int EFail = unchecked((int)0x80004005);
        private static readonly int VariantSize = IntPtr.Size == 8 ? 24 : 16;

        public static int InvokeJsCallBack(object callback, params object[] args)
        {
            args ??= new object[] { null };
            try
            {
                switch (callback)
                {
                    case null:
                        return EFail;
                    case Delegate function:
                        function.DynamicInvoke(args);
                        return 0;
                    case IDispatch dispatch:
                        return Invoke(dispatch, args);
                    default:
                        LogUtil.Logger.Warn($"InvokeJsCallBack: {callback.GetType().FullName} is not callable.");
                        return EFail;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"Exception while InvokeJsCallBack. ErrMsg: {e.Message}");
                return e.HResult != 0 ? e.HResult : EFail;
            }
        }

        private static int Invoke(IDispatch dispatch, object[] args)
        {
            // IDispatch takes its arguments in reverse order.
            var variants = Marshal.AllocCoTaskMem(VariantSize * Math.Max(args.Length, 1));
            try
            {
                for (var i = 0; i < args.Length; i++)
                {
                    Marshal.GetNativeVariantForObject(args[args.Length - 1 - i], variants + i * VariantSize);
                }

                var dispParams = new DISPPARAMS { cArgs = args.Length, rgvarg = variants };
                var iid = Guid.Empty;
                return dispatch.Invoke(DispIdValue, ref iid, 0, INVOKEKIND.INVOKE_FUNC, ref dispParams, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            }
            finally
            {
                Marshal.FreeCoTaskMem(variants);
            }
        }
    }
}
