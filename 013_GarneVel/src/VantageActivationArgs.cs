/*
 * Activation data passed between processes as JSON: the kind, an argument string, toast user input
 * and a URI; only the fields that suit the kind are set.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using System;
using Windows.ApplicationModel.Activation;
using Windows.Foundation.Collections;

namespace GarneVel
{
    public class VantageActivationArgs : Serialization<VantageActivationArgs>
    {
        public ActivationKind Kind { get; set; }

        public string Arguments { get; set; }

        public ValueSet UserInput { get; set; }

        public Uri Uri { get; set; }
    }
}
