/*
 * Which camera a request targets; All is zero, so it is the default value.
 */
namespace MultimediaAddin.PayloadTypes.Camera
{
    public enum CameraLocation
    {
        All,
        Front,
        Rear
    }
}
