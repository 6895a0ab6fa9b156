using UnityEngine;

namespace OddRandomDrop
{
    /// <summary>
    /// Marks a RandomDropTable field with the type of object its entries may hold.
    /// </summary>
    public class RandomDropTableTypeRestrictionAttribute : PropertyAttribute
    {
        public System.Type restriction;

        public RandomDropTableTypeRestrictionAttribute(System.Type restriction)
        {
            this.restriction = restriction;
        }
    }
}
