/*
 * Screen orientations; Landscape is 0, so it is the default value.
 */
namespace Evritra.Modern.Contracts.Display
{
    public enum OrientationType
    {
        Landscape,

        Portrait,

        LandscapeFlipped,

        PortraitFlipped
    }
}
