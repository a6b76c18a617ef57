/*
 * The kinds of item: gathered resources and placeable structures.
 */
namespace Equipment
{
    public enum ItemTypes
    {
        Resource,
        Structure
    }
}
