using UnityEngine;

namespace OddRandomDrop
{
    /// <summary>
    /// Marks a RandomDropTable field with the type of object its entries may hold (for the
    /// inspector); no code reads the type back.
    /// </summary>
    public class RandomDropTableTypeRestrictionAttribute : PropertyAttribute
    {
        public RandomDropTableTypeRestrictionAttribute(System.Type restriction)
        {
        }
    }
}
