/*
 * Declares an empty class with no members or behaviour of its own.
 */
namespace ShapeLib.Entity
{
    public class BaseObject
    {
    }
}
