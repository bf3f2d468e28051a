/*
 * Reads one BombFactorItem per color from a JSON object, looking each one up by its name in
 * Constants.COLOR_NAMES.
 */
namespace LevelLoading
{
    public class BombFactor
    {
        /// <summary>
        /// After ReadFromJson, index i holds the item read under COLOR_NAMES[i].
        /// </summary>
        public BombFactorItem[] factorItem = new BombFactorItem[Constants.COLOR_NAMES.Length];

        public void ReadFromJson(JsonObject.JSON jsonObject)
        {
            for (int i = 0; i < Constants.COLOR_NAMES.Length; i++)
            {
                JsonObject.JSON jsonObject2 = jsonObject.ToJSON(Constants.COLOR_NAMES[i]);
                BombFactorItem item = new BombFactorItem();
                item.ReadFromJson(jsonObject2);
                this.factorItem[i] = item;
            }
        }
    }
}
