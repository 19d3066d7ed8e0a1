/*
 * Builds per-island upgrade tables from JSON, scaling each island's five product values by that
 * island's rate.
 */
using UnityEngine;
using LitJson;

public class MapLevelUpData
{
    public int open;
    public int[,] upDatas;
	public float[] rate;
	public int[] maxProduct;
    public void Parse(JsonData json)
    {
        open = JsonUtils.GetInt(json, "open", 0);
		JsonData max = JsonUtils.GetJson(json,"maxProduct");
		maxProduct = new int[max.Count];
		for(int i=0; i<maxProduct.Length; i++)
			maxProduct[i] = JsonUtils.ToInt(max[i]);
        json = JsonUtils.GetJson(json, "island");
        upDatas = new int[json.Count, 5];
		rate = new float[json.Count];
        for (int i = 0; i < json.Count; i++)
        {
            // Islands are keyed "1" to N in the JSON object, not by array position.
            JsonData currentJson = json[(i + 1).ToString()];
			rate[i]	= JsonUtils.GetFloat(currentJson,"rate",0);
            JsonData[] items = JsonUtils.GetArray(currentJson, "product");
            for (int j = 0; j < 5; j++)
            {
				// The cast truncates toward zero, so product 7 with rate 0.5 gives 3. Each island
				// needs at least five product entries.
				upDatas[i, j] = (int)(JsonUtils.ToInt(items[j])*rate[i]);
            }
        }
    }
}
