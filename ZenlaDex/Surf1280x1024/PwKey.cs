/*
 * Declares an internal struct holding two unsigned 32-bit fields, part1 and part2.
 */
namespace Surf1280x1024
{
internal struct PwKey
    {
    public uint part1;
    public uint part2;
    }
}
