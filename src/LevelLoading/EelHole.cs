/*
 * Serializable eel hole settings: a flag, two chance values and a period.
 */
namespace LevelLoading
{
    using System;
    using UnityEngine;

    [Serializable]
    public class EelHole
    {
        public bool eel_hole;
        public int electric_chance;
        public int royal_chance;
        public int period;

        /// <summary>
        /// Each value is read from the JSON field with the same name.
        /// </summary>
        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            this.eel_hole = jsonObject.ToBoolean("eel_hole");
            this.electric_chance = jsonObject.ToInt("electric_chance");
            this.royal_chance = jsonObject.ToInt("royal_chance");
            this.period = jsonObject.ToInt("period");
        }
    }
}
