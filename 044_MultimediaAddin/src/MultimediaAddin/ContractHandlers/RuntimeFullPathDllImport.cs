/*
 * Builds P/Invoke delegates whose native library is chosen at run time. Each CreatePInvokeMethod
 * call emits a new in-memory assembly that holds one public static extern method with a generated
 * DllImportAttribute, then binds delegate type T to that method. One overload copies the signature
 * and DllImport settings from an existing extern method and replaces the library with a full path.
 * The other takes the signature from T's Invoke method and the settings from a supplied
 * DllImportAttribute. Nothing is cached, so every call defines another dynamic assembly.
 */
using Evritra.VantageService.Utilities.LogUtil;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

namespace MultimediaAddin.ContractHandlers
{
    /// <summary>
    /// Invoke native (unmanaged) methods at runtime using a <see cref="DllImportAttribute"/> with <see langword="delegate"/>.
    /// </summary>
    /// <typeparam name="T">Managed delegate with .NET representative types</typeparam>
    public class RuntimeFullPathDllImport<T> where T : class
    {
        /// <summary>
        /// The source method's parameter types and attributes, return type and implementation flags
        /// are copied, and only the library name is replaced by fullPath.
        /// </summary>
        private RuntimeFullPathDllImport(string fullPath, T method)
        {
            // Delegate types derive from Delegate through MulticastDelegate, so any delegate type
            // passes. Delegate itself and non-delegate types fail.
            if (!typeof(T).IsSubclassOf(typeof(Delegate))) throw new InvalidOperationException(typeof(T).Name + " is not a delegate type");
            if (string.IsNullOrWhiteSpace(fullPath)) throw new ArgumentNullException("fullPath cannot be null or empty");
            if (method == null) throw new ArgumentNullException("method cannot be null");

            var m = (method as Delegate).GetMethodInfo();
            // Both flags must be set, meaning the method must be a static extern declaration.
            // Ordinary managed methods and instance methods are rejected.
            if ((m.Attributes & MethodAttributes.Static) != MethodAttributes.Static || (m.Attributes & MethodAttributes.PinvokeImpl) != MethodAttributes.PinvokeImpl) throw new ArgumentException("method is not Static or PinvokeImpl");

            CustomAttributeData dllImportCustomAttribute = null;
            if (m.CustomAttributes == null) throw new ArgumentException("method doesn't have a " + typeof(DllImportAttribute).Name + " attribute"); ;
            // The attribute is matched on its exact type. Its constructor argument, the original
            // library name, is never read, because fullPath replaces it.
            dllImportCustomAttribute = m.CustomAttributes.FirstOrDefault(x => x.AttributeType == typeof(DllImportAttribute));
            if (dllImportCustomAttribute == null) throw new ArgumentException("method doesn't have a " + typeof(DllImportAttribute).Name + " attribute");

            var asmName = Guid.NewGuid().ToString();
            var an = new AssemblyName();
            an.Name = asmName + "Assembly";
            var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);
            var mb = ab.DefineDynamicModule(asmName + "Module");
            var tb = mb.DefineType(asmName + "Type", TypeAttributes.NotPublic);

            var methodParameters = m.GetParameters();
            var methodParametersLength = methodParameters.GetLength(0);

            var arrParTypes = new Type[methodParametersLength];
            var arrParAttr = new ParameterAttributes[methodParametersLength];
            for (int i = 0; i < methodParametersLength; i++)
            {
                arrParTypes[i] = methodParameters[i].ParameterType;
                arrParAttr[i] = methodParameters[i].Attributes;
            }

            // These start values stand for what a declaration gets when the named argument is
            // absent: Winapi, Ansi, the method's own name and no last-error capture.
            CallingConvention conv = CallingConvention.Winapi;
            CharSet charSet = CharSet.Ansi;
            string entryPoint = m.Name;
            bool setLastError = false;
            if (dllImportCustomAttribute.NamedArguments != null)
            {
                var namedSetLastError = dllImportCustomAttribute.NamedArguments.FirstOrDefault(x => string.Equals(x.MemberName, "SetLastError"));
                // FirstOrDefault over this struct sequence yields
                // default(CustomAttributeNamedArgument) when nothing matches, so comparing against
                // it detects an absent argument.
                if (namedSetLastError != default(CustomAttributeNamedArgument))
                {
                    setLastError = (bool)namedSetLastError.TypedValue.Value;
                }
                var namedCallingConvention = dllImportCustomAttribute.NamedArguments.FirstOrDefault(x => string.Equals(x.MemberName, "CallingConvention"));
                if (namedCallingConvention != default(CustomAttributeNamedArgument))
                {
                    conv = (CallingConvention)namedCallingConvention.TypedValue.Value;
                }
                var namedCharSet = dllImportCustomAttribute.NamedArguments.FirstOrDefault(x => string.Equals(x.MemberName, "CharSet"));
                if (namedCharSet != default(CustomAttributeNamedArgument))
                {
                    charSet = (CharSet)namedCharSet.TypedValue.Value;
                }
                var namedEntryPoint = dllImportCustomAttribute.NamedArguments.FirstOrDefault(x => string.Equals(x.MemberName, "EntryPoint"));
                if (namedEntryPoint != default(CustomAttributeNamedArgument))
                {
                    // An explicit EntryPoint wins over the method name, so an extern method named
                    // differently from its native export still binds to that export.
                    entryPoint = (string)namedEntryPoint.TypedValue.Value;
                }
            }

            // The access bits are cleared and replaced with Public so that GetMethod(m.Name),
            // which searches public members, can find the method. Static and the other bits are
            // kept, and PinvokeImpl is ensured.
            MethodBuilder mbDLLImport = tb.DefineMethod(m.Name, m.Attributes & ~MethodAttributes.MemberAccessMask | MethodAttributes.Public | MethodAttributes.PinvokeImpl, m.CallingConvention, m.ReturnType, arrParTypes);
            mbDLLImport.SetCustomAttribute(BuildDllImportAttribute(fullPath, entryPoint, conv, charSet, setLastError));

            for (int i = 0; i < methodParametersLength; i++)
            {
                // Position 0 is the return value, so parameters are numbered from 1. The copied
                // attributes keep in, out and optional flags for marshaling.
                mbDLLImport.DefineParameter(i + 1, arrParAttr[i], methodParameters[i].Name);
            }

            // Copying the implementation flags keeps settings such as PreserveSig, so return
            // values are handled as in the source declaration.
            mbDLLImport.SetImplementationFlags(m.GetMethodImplementationFlags());

            _dynamicType = tb.CreateType();
            if (_dynamicType != null)
            {
                // The generated type holds a single method, so looking it up by name cannot be
                // ambiguous.
                NativeMethod = Delegate.CreateDelegate(typeof(T), _dynamicType?.GetMethod(m.Name)) as T;
            }

            if (this.NativeMethod == null) throw new InvalidOperationException("Cannot create delegate instance of " + typeof(T).Name + ", are the native method signature compatible with the delegate type?");
        }

        /// <summary>
        /// Builds from an attribute instance alone: the library comes from Value, the export from
        /// EntryPoint and the signature from T's Invoke. EntryPoint is required because there is no
        /// source method name to fall back on.
        /// </summary>
        private RuntimeFullPathDllImport(DllImportAttribute dllImport)
        {
            if (!typeof(T).IsSubclassOf(typeof(Delegate))) throw new InvalidOperationException(typeof(T).Name + " is not a delegate type");
            if (dllImport == null) throw new ArgumentNullException("dllImport cannot be null");
            if (string.IsNullOrWhiteSpace(dllImport.Value)) throw new ArgumentException("Value cannot be null or empty");
            if (string.IsNullOrWhiteSpace(dllImport.EntryPoint)) throw new ArgumentException("EntryPoint cannot be null or empty");

            var methodInfo = typeof(T).GetMethod("Invoke");
            var asmName = Guid.NewGuid().ToString();
            var an = new AssemblyName();
            an.Name = asmName + "Assembly";
            var ab = AppDomain.CurrentDomain.DefineDynamicAssembly(an, AssemblyBuilderAccess.Run);
            var mb = ab.DefineDynamicModule(asmName + "Module");
            var tb = mb.DefineType(asmName + "Type", TypeAttributes.NotPublic);

            var methodParameters = methodInfo.GetParameters();
            var methodParametersLength = methodParameters.GetLength(0);

            var arrParTypes = new Type[methodParametersLength];
            var arrParAttr = new ParameterAttributes[methodParametersLength];
            for (int i = 0; i < methodParametersLength; i++)
            {
                arrParTypes[i] = methodParameters[i].ParameterType;
                arrParAttr[i] = methodParameters[i].Attributes;
            }

            // Invoke is an instance method, so HasThis and ExplicitThis are stripped from its
            // calling convention to fit a static method. The method takes the export's name, which
            // the GetMethod lookup below relies on.
            MethodBuilder mbDLLImport = tb.DefineMethod(dllImport.EntryPoint, MethodAttributes.Static | MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.PinvokeImpl, methodInfo.CallingConvention & ~(CallingConventions.HasThis | CallingConventions.ExplicitThis), typeof(T).GetMethod("Invoke").ReturnType, arrParTypes);
            mbDLLImport.SetCustomAttribute(BuildDllImportAttribute(dllImport.Value, dllImport.EntryPoint, dllImport.CallingConvention, dllImport.CharSet, dllImport.SetLastError));

            for (int i = 0; i < methodParametersLength; i++)
            {
                mbDLLImport.DefineParameter(i + 1, arrParAttr[i], methodParameters[i].Name);
            }

            // PreserveSig passes the native return value through unchanged, instead of turning a
            // failing HRESULT into an exception.
            mbDLLImport.SetImplementationFlags(MethodImplAttributes.PreserveSig);
            _dynamicType = tb.CreateType();
            if (_dynamicType != null)
            {
                NativeMethod = Delegate.CreateDelegate(typeof(T), _dynamicType.GetMethod(dllImport.EntryPoint)) as T;
            }

            if (this.NativeMethod == null) throw new InvalidOperationException("Cannot create delegate instance of " + typeof(T).Name + ", does the native method signature compatible with the delegate type?");
        }

        private T NativeMethod { get; set; }
        private Type _dynamicType;

        /// <summary>
        /// Recreates [DllImport(dllName, EntryPoint, CallingConvention, CharSet, SetLastError)]
        /// through the string constructor and the four public fields, so the emitted method
        /// marshals the same way a source declaration with those settings would.
        /// </summary>
        private static CustomAttributeBuilder BuildDllImportAttribute(string dllName, string entryPoint, CallingConvention conv, CharSet charSet, bool setLastError)
        {
            var t = typeof(DllImportAttribute);
            return new CustomAttributeBuilder(t.GetConstructor(new[] { typeof(string) }), new object[] { dllName },
                new[] { t.GetField("EntryPoint"), t.GetField("CallingConvention"), t.GetField("CharSet"), t.GetField("SetLastError") },
                new object[] { entryPoint, conv, charSet, setLastError });
        }

        /// <summary>
        /// For example, a delegate to an extern method declared against one DLL name, passed with
        /// the full path of another copy of that DLL, comes back bound to the export in that copy.
        /// </summary>
        public static T CreatePInvokeMethod(string fullPath, T method)
        {
            var dynPInvoke = new RuntimeFullPathDllImport<T>(fullPath, method);
            return dynPInvoke.NativeMethod;
        }

        public static T CreatePInvokeMethod(DllImportAttribute dllImport)
        {
            var dynPInvoke = new RuntimeFullPathDllImport<T>(dllImport);
            return dynPInvoke.NativeMethod;
        }
    }
}
