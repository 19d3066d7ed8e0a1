using LitJson;

/// <summary>
/// One island: its owner, its id, five buildings with a level (0 unbuilt to 5) and a status
/// (BuildingStatus), and the shield count. The player's own island is Global.islandData; target
/// islands are parsed from their answers. A missing key keeps the current value.
/// </summary>
public class IslandData
{
	public int uid;
	public string nick;
	public int head;
	public string headUrl;
	public string platformUid;
	public int attackTargetTab;
	public int islandId;
	public int shield;
	public int[] buildings = new int[5];
	public int[] buildingsStatus = new int[5];
	// [building, level - 1]: the price of building up to that level.
	public int[,] prices;

	// Every building at level 5 and none waiting for repair.
	public bool isCompleted
	{
		get
		{
			for (int i = 0; i < buildings.Length; i++)
			{
				if (buildings[i] < 5 || buildingsStatus[i] == BuildingStatus.Damage)
				{
					return false;
				}
			}
			return true;
		}
	}

	// The owner at the top level, the island under "planet", building prices under "planetConfig".
	public void Parse(JsonData json)
	{
		uid = JsonUtils.GetInt(json, "uid", uid);
		nick = Utils.ConvertText(JsonUtils.GetString(json, "name", nick));
		head = JsonUtils.GetInt(json, "cur_pic", head);
		headUrl = JsonUtils.GetString(json, "fbpic", headUrl);
		ParseBuildings(JsonUtils.GetJson(json, "planet"));

		JsonData price = JsonUtils.GetJson(JsonUtils.GetJson(json, "planetConfig"), "price");
		if (price != null)
		{
			prices = new int[price.Count, 5];
			for (int i = 0; i < price.Count; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					prices[i, j] = JsonUtils.ToInt(price[i][j]);
				}
			}
		}
	}

	// A "planet" object: cur_planet, shield and building [{lv, st}, ...].
	public void ParseBuildings(JsonData planet)
	{
		islandId = JsonUtils.GetInt(planet, "cur_planet", islandId);
		shield = JsonUtils.GetInt(planet, "shield", shield);
		JsonData building = JsonUtils.GetJson(planet, "building");
		for (int i = 0; building != null && i < building.Count && i < buildings.Length; i++)
		{
			buildings[i] = JsonUtils.GetInt(building[i], "lv");
			buildingsStatus[i] = JsonUtils.GetInt(building[i], "st");
		}
	}

	// A finished island with a next one to go to opens the find-new-island panel (it shows only
	// while the camera is on the island).
	public void TryFindNewIsland()
	{
		if ((isCompleted || HardCode.FindNewIsland()) && islandId < Global.userData.maxIslandId)
		{
			CoroutineProxy.Start(FindNewIslandPanel.Show());
		}
	}
}
