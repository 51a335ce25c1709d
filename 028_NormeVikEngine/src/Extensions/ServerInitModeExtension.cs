/*
 * Converts between the LDE API's ServerInitMode and the engine's ServerInitModeType in both
 * directions, using one fixed forward table and a reverse table built from it. Both extension
 * methods throw ArgumentException for any value missing from their table, so the two enums only
 * round-trip for the four listed pairs, for example ServerInitMode.None to AsParentProcess and
 * back.
 */
using NormeVik.Core.DataTypes;
using NormeVik.Core.JsonObjects;
using Evritra.LdeApi.Core.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeVik.Engine.Extensions
{
    public static class ServerInitModeExtension
    {
        private static readonly Dictionary<ServerInitMode, ServerInitModeType> _initModeToType = new Dictionary<ServerInitMode, ServerInitModeType>
        {
            {ServerInitMode.MODE_LDE_ONLY, ServerInitModeType.ModeLdeOnly },
            {ServerInitMode.MODE_NON_SYSTEM, ServerInitModeType.ModeNonSystem },
            {ServerInitMode.MODE_USER_INTERACTIVE, ServerInitModeType.ModeUserInteractive },
            {ServerInitMode.None, ServerInitModeType.AsParentProcess },
        };

        /// <summary>
        /// The reverse table swaps each key and value, which requires every ServerInitModeType in
        /// the forward table to be distinct; a repeated value would make ToDictionary throw while
        /// the static fields initialize.
        /// </summary>
        private static readonly Dictionary<ServerInitModeType, ServerInitMode> _typeToInitMode = _initModeToType.ToDictionary(entry => entry.Value, entry => entry.Key);

        /// <summary>
        /// Convert <see cref="ServerInitMode"/>
        /// </summary>
        /// <param name="mode">The ServerInitMode</param>
        public static ServerInitModeType ToServerInitModeType(this ServerInitMode mode)
        {
            if (!_initModeToType.ContainsKey(mode))
            {
                throw new ArgumentException($"mode not recognized: {mode}");
            }
            return _initModeToType[mode];
        }

        /// <summary>
        /// Convert <see cref="ServerInitModeType"/>
        /// </summary>
        /// <param name="mode">The ServerInitModeType</param>
        public static ServerInitMode ToServerInitMode(this ServerInitModeType mode)
        {
            if (!_typeToInitMode.ContainsKey(mode))
            {
                throw new ArgumentException($"mode not recognized: {mode}");
            }
            return _typeToInitMode[mode];
        }
    }
}
