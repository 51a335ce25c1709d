using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Evritra.VantageService.ContractHandler.DeviceFilter.Hypothesis.Roll
{
    /// <summary>A random number source over the system's cryptographic generator.</summary>
    public class SecuredRandomGenerator : IDisposable
    {
        private readonly RandomNumberGenerator _generator = RandomNumberGenerator.Create();

        /// <summary>A uniform number from 0 up to, not including, maxValue (0 when maxValue is 0 or less).</summary>
        public int Next(int maxValue)
        {
            if (maxValue <= 0)
                return 0;
            var bytes = new byte[4];
            uint limit = uint.MaxValue - uint.MaxValue % (uint)maxValue;
            uint value;
            do
            {
                _generator.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);
            return (int)(value % (uint)maxValue);
        }

        public void Dispose()
        {
            _generator.Dispose();
        }
    }

    /// <summary>
    /// A die with a number of faces; each added choice takes as many faces as its share. Faces that
    /// no choice takes roll to no choice.
    /// </summary>
    public class Dice
    {
        public Dice(int faces)
        {
            Faces = faces;
        }

        public int Faces { get; }

        internal List<KeyValuePair<string, int>> Choices { get; } = new List<KeyValuePair<string, int>>();

        public void AddChoice(string name, int faces)
        {
            Choices.Add(new KeyValuePair<string, int>(name, faces));
        }
    }

    public static class DiceBox
    {
        /// <summary>The choice the roll lands on, or null when it lands on a free face.</summary>
        public static string Roll(Dice dice)
        {
            int face;
            using (var random = new SecuredRandomGenerator())
                face = random.Next(dice.Faces);
            foreach (var choice in dice.Choices)
            {
                if (face < choice.Value)
                    return choice.Key;
                face -= choice.Value;
            }
            return null;
        }

        /// <summary>
        /// Whether a device on a choice whose share fell from oldPercentage to newPercentage must
        /// leave it: it stays with the chance newPercentage / oldPercentage, so the choice keeps
        /// the new share of devices.
        /// </summary>
        public static bool ShouldIUpdate(int oldPercentage, int newPercentage)
        {
            using (var random = new SecuredRandomGenerator())
                return random.Next(oldPercentage) >= newPercentage;
        }
    }
}
