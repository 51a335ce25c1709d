/*
 * Declares AudioProfileConstants as a public class with no members.
 */
namespace Evritra.Multimedia.PayloadTypes.Dolby
{
    public class AudioProfileConstants
    {
    }
}
