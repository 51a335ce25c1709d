/*
 * Decides whether the account running the desktop shell belongs to the built-in Administrators
 * group. IsCurrentAccountAdministratorType finds the process that owns the shell window, takes its
 * token and checks its groups; if that check fails it repeats it on the token's linked token.
 * Token queries go through one generic GetTokenInformation that asks for the buffer size,
 * allocates unmanaged memory, reads a struct from it, hands both the pointer and the struct to a
 * callback, and then frees the buffer. Membership means an enabled group whose string SID equals
 * the string form of the well-known Administrators SID. Most failures are logged and turn into
 * false, empty or default results instead of exceptions.
 */
using Evritra.VantageService.Utilities;
using GarneVel.Utilities.COM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Vanara.PInvoke;
using static GarneVel.Utilities.COM.NativeMethods;

namespace GarneVel.Utilities
{
    public class AccountsHelper
    {
        private const int ERROR_INSUFFICIENT_BUFFER = 122; // The data area passed to a system call is too small.
        /// <summary>
        /// Accepted alongside ERROR_INSUFFICIENT_BUFFER as a sign that the size probe reported a
        /// size worth allocating.
        /// </summary>
        private const int ERROR_BAD_LENGTH = 24;

        /// <summary>
        /// Passed to CreateWellKnownSid as the kind of SID to build; the result is compared with
        /// group SIDs as a string.
        /// </summary>
        private const int WinBuiltinAdministratorsSid = 26;

        /// <summary>
        /// Attribute bits of one group in a token's group list; only SE_GROUP_ENABLED is tested, so
        /// groups that carry only SE_GROUP_USE_FOR_DENY_ONLY never count as membership.
        /// </summary>
        [Flags]
        internal enum GroupSidAttributes : uint
        {
            SE_GROUP_MANDATORY = 0x00000001,
            SE_GROUP_ENABLED_BY_DEFAULT = 0x00000002,
            SE_GROUP_ENABLED = 0x00000004,
            SE_GROUP_OWNER = 0x00000008,
            SE_GROUP_USE_FOR_DENY_ONLY = 0x00000010,
            SE_GROUP_INTEGRITY = 0x00000020,
            SE_GROUP_INTEGRITY_ENABLED = 0x00000040,
            SE_GROUP_LOGON_ID = 0xC0000000,
            SE_GROUP_RESOURCE = 0x20000000,
            SE_GROUP_VALID_ATTRIBUTES = 0xE000007F
        }

        /// <summary>
        /// Immutable pair of a group's string SID and its attributes, copied out of the unmanaged
        /// token buffer so it stays valid after that buffer is freed; a null SID throws.
        /// </summary>
        internal sealed class TokenGroupEntry
        {
            public TokenGroupEntry(string sid, GroupSidAttributes attributes)
            {
                Sid = sid ?? throw new ArgumentNullException(nameof(Sid));
                Attributes = attributes;
            }

            public string Sid { get; }

            public GroupSidAttributes Attributes { get; }
        }

        public static bool IsCurrentAccountAdministratorType()
        {
            // Stays false on every early exit, so any failure reads as "not an administrator".
            bool isGroupMember = false;

            var explorerProc = GetExplorerProcess();
            if (explorerProc == null)
            {
                LogUtil.Logger.Error($"{nameof(IsCurrentAccountAdministratorType)}: Failed to get explorer process");
                return isGroupMember;
            }

            var explorerToken = explorerProc.GetProcessToken();
            if (explorerToken == IntPtr.Zero)
            {
                LogUtil.Logger.Error($"{nameof(IsCurrentAccountAdministratorType)}: Failed to get explorer process token");
                return isGroupMember;
            }

            // A UAC-filtered token lists Administrators as deny-only rather than enabled, so this
            // first check is false for an administrator running unelevated.
            isGroupMember = IsAdministrator(explorerToken);

            if (!isGroupMember)
            {
                // filtered UAC token
                isGroupMember = IsAdministrator(GetLinkedToken(explorerToken));
            }

            LogUtil.Logger.Info($"{nameof(IsCurrentAccountAdministratorType)}: {isGroupMember}");
            return isGroupMember;
        }

        /// <summary>
        /// Returns the process that owns the shell window, or null when no thread owns it (thread
        /// id 0) or the process lookup throws, for example because it has exited.
        /// </summary>
        private static Process GetExplorerProcess()
        {
            try
            {
                var shellWnd = User32.GetShellWindow();
                var thread = User32.GetWindowThreadProcessId(shellWnd, out var procId);

                if (thread != 0)
                {
                    return Process.GetProcessById((int)procId);
                }
            }
            catch(Exception e)
            {
                LogUtil.Logger.Error("Exception while GetExplorerProcess. ErrMsg: " + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Never returns null: a failed query makes GetTokenInformation return null, which becomes
        /// an empty list.
        /// </summary>
        private static List<TokenGroupEntry> GetTokenGroups(IntPtr token)
        {
            return GetTokenInformation(token, TokenInformationClass.TokenGroups, (IntPtr intPtr, TOKEN_GROUPS groups) =>
            {
                var list = new List<TokenGroupEntry>();

                if (intPtr != IntPtr.Zero && groups.GroupCount > 0)
                {
                    // Reads the groups from the raw buffer rather than the struct copy, because
                    // the array is variable-length and runs past the fixed part of the struct.
                    foreach (var groupAttrItem in ReadArray<TOKEN_GROUPS, SID_AND_ATTRIBUTES>(intPtr, "Groups", groups.GroupCount))
                    {
                        // Each Sid is a pointer into the same buffer, so the string conversion has
                        // to happen here inside the callback, before the buffer is freed.
                        list.Add(new TokenGroupEntry(ConvertSidToStringSid(groupAttrItem.Sid), (GroupSidAttributes)groupAttrItem.Attributes));
                    }
                }

                return list;
            }) ?? (new List<TokenGroupEntry>());
        }

        /// <summary>
        /// Overload for callers that only need the struct; it drops the raw pointer and forwards to
        /// the two-argument callback version.
        /// </summary>
        private static TResult GetTokenInformation<T, TResult>(IntPtr token, TokenInformationClass type, Func<T, TResult> func)
            where T : struct
        {
            return GetTokenInformation<T, TResult>(token, type, (IntPtr _, T arg) => func(arg));
        }

        private static TResult GetTokenInformation<T, TResult>(IntPtr token, TokenInformationClass type, Func<IntPtr, T, TResult> func)
            where T : struct
        {
            try
            {
                // The first call passes a null buffer of length 0 only to learn cbSize; a zero
                // token, or a probe that unexpectedly succeeds, skips everything and ends in
                // default(TResult).
                if (token != IntPtr.Zero && 
                    !NativeMethods.GetTokenInformation(token, type, IntPtr.Zero, 0, out uint cbSize)) // called to get buffer size
                {
                    int lastErr = GetLastError();
                    if (lastErr == ERROR_INSUFFICIENT_BUFFER || lastErr == ERROR_BAD_LENGTH)
                    {
                        var localAlloc = Marshal.AllocHGlobal((int)cbSize);
                        try
                        {
                            if (!NativeMethods.GetTokenInformation(token, type, localAlloc, cbSize, out _))
                            {
                                LogUtil.Logger.Error($"Failed to {nameof(GetTokenInformation)}. ErrCode: {GetLastError().ToString()}");
                                throw new Win32Exception((int)GetLastError());
                            }

                            // Copies only the fixed-size head of the result; anything
                            // variable-length must be read through localAlloc in the callback.
                            var recordStruct = Marshal.PtrToStructure<T>(localAlloc);
                            // The callback runs while the buffer is still allocated; whatever it
                            // returns must not point into localAlloc.
                            return func(localAlloc, recordStruct);
                        }
                        finally
                        {
                            // Freed even when the callback or the second query throws.
                            Marshal.FreeHGlobal(localAlloc);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Swallows the Win32Exception thrown above as well, so callers see
                // default(TResult): null for lists and IntPtr.Zero for handles.
                LogUtil.Logger.Error("Exception while GetTokenInformation. ErrMsg: " + e.Message);
            }

            return default(TResult);
        }

        /// <summary>
        /// Lazy iterator over an inline array at fieldName's offset in TContainer; item i is read
        /// at handle + offset + i × item size, so with offset 8 and size 16 item 2 is at handle +
        /// 40. The memory must stay valid until enumeration ends.
        /// </summary>
        private static IEnumerable<TItem> ReadArray<TContainer, TItem>(IntPtr handle, string fieldName, int count)
        {
            var base_addr = Marshal.OffsetOf<TContainer>(fieldName);
            var item_size = Marshal.SizeOf<TItem>();

            var basePtr = new IntPtr(handle.ToInt64() + base_addr.ToInt64());

            for (int i = 0; i < count; i++)
            {
                yield return Marshal.PtrToStructure<TItem>(basePtr + i * item_size);
            }
        }

        /// <summary>
        /// Builds the well-known SID with no domain into a fixed buffer and returns its string
        /// form, or an empty string if building fails.
        /// </summary>
        private static string GetSidFromWellKnown(int type)
        {
            string sSID = string.Empty;
            uint sidLen = 68;

            var ptrSid = Marshal.AllocHGlobal((int)sidLen);
            try
            {
                if (!CreateWellKnownSid(
                    type,
                    IntPtr.Zero,
                    ptrSid,
                    ref sidLen))
                {
                    throw new Win32Exception(GetLastError());
                }

                sSID = ConvertSidToStringSid(ptrSid);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while GetSidFromWellKnown. ErrMsg: " + e.Message);
            }
            finally
            {
                if (ptrSid != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptrSid);
                }
            }

            LogUtil.Logger.Info($"{nameof(GetSidFromWellKnown)}: {sSID}");
            return sSID;
        }

        /// <summary>
        /// Returns an empty string for a null pointer; when conversion fails it logs and returns
        /// whatever the call left in the out parameter.
        /// </summary>
        private static string ConvertSidToStringSid(IntPtr intPtr)
        {
            string sSID = string.Empty;
            if (intPtr == IntPtr.Zero)
            {
                return sSID;
            }

            if (!ConvertSidToStringSidW(intPtr, out sSID))
            {
                LogUtil.Logger.Error($"Failed to {nameof(ConvertSidToStringSidW)}. ErrCode: {GetLastError().ToString()}");
            }

            return sSID;
        }

        /// <summary>
        /// True only for a non-zero token holding an enabled group whose SID string equals the
        /// Administrators SID string; exceptions are logged and give false.
        /// </summary>
        private static bool IsAdministrator(IntPtr token)
        {
            bool isGroupMember = false;

            if (token == IntPtr.Zero)
            {
                LogUtil.Logger.Info($"{nameof(IsAdministrator)}: Invalid token");
                return isGroupMember;
            }

            try
            {
                // Built again on every call, before the token's groups are read.
                string sSID = GetSidFromWellKnown(WinBuiltinAdministratorsSid);

                var groups = GetTokenGroups(token);
                foreach (var group in groups)
                {
                    if (group.Attributes.HasFlag(GroupSidAttributes.SE_GROUP_ENABLED) && group.Sid == sSID)
                    {
                        isGroupMember = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while IsAdministrator. ErrMsg: " + e.Message);
            }

            return isGroupMember;
        }

        /// <summary>
        /// Returns the linked token handle, or IntPtr.Zero when the token has none or the query
        /// fails.
        /// </summary>
        private static IntPtr GetLinkedToken(IntPtr token)
        {
            return GetTokenInformation(token, TokenInformationClass.TokenLinkedToken, (TOKEN_LINKED_TOKEN linkedToken) =>
            {
                return linkedToken.LinkedToken;
            });
        }
    }
}
