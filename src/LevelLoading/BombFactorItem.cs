/*
 * Holds the count and factor for one color, read from fields of the same names.
 */
namespace LevelLoading
{
    public class BombFactorItem
    {
        public int count;
        public float factor;

        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            this.count = jsonObject.ToInt("count");
            this.factor = jsonObject.ToFloat("factor");
        }
    }
}
