/*
 * An abstract set of read-only properties that each module subclass supplies. It has no behaviour
 * of its own, so each subclass decides whether its values are fixed or looked up on every read.
 */
using NormeVik.Core.DataTypes;
using System.Collections.Generic;

namespace NormeVik.Core.Modules
{
    public abstract class BaseModule
    {
        public abstract string ExtendedDescription { get; }
        public abstract string QuickDescription { get; }
        public abstract string ModuleName { get; }
        public abstract string ModuleId { get; }
        public abstract string ContractName { get; }
        public abstract string Key { get; }
        public abstract List<Message> PreScanMessages { get; }
    }
}
