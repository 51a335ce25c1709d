/*
 * Value kinds BOOLEAN, ONOFF, INT, DOUBLE and STRING, numbered 0 to 4.
 */
namespace Evritra.Modern.Contracts.Keyboard
{
    public enum XMLType
    {
        BOOLEAN,
        ONOFF,
        INT,
        DOUBLE,
        STRING
    }
}
