/*
 * Builds extra command-line arguments for a process. When the WMI flag is set it returns " -W"
 * with a leading space; otherwise it returns an empty string.
 */
using System.Text;

namespace NormeVik.Engine.Services
{
    public class CLIConfig
    {
        public bool ShouldStoreScanResultsInWMI { get; set; }

        public string GenerateProcessArguments()
        {
            var builder = new StringBuilder();

            if (ShouldStoreScanResultsInWMI)
            {
                builder.Append(" -W");
            }

            return builder.ToString();
        }
    }
}
