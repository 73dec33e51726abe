/*
 * Color vision types; Plugin publishes these numeric values as integers.
 */
namespace LanteFen;

internal enum ColorVision
{
    Normal = 0,
    Protanopia = 1,
    Deuteranopia = 2,
    Tritanopia = 3,
}
