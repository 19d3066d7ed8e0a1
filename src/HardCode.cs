/// <summary>
/// Hard-coded overrides of server and random values, for scripted test runs. Callers pass their
/// values through here; in the game nothing is overridden.
/// </summary>
public static class HardCode
{
	// The prize type to ask for on a spin (1 steal .. 5 money); 0 asks for none and the server picks.
	public static int WheelRand(int rand)
	{
		return rand;
	}

	// Whether the attacked island's shield or pet defends.
	public static void Shield(ref bool defend, ref bool isPetDefend)
	{
	}

	// The player's newbie guide step from the login answer.
	public static void Guide(ref int guide)
	{
	}

	// The value of wheel item id.
	public static void AdvancedWheel(int id, ref long val)
	{
	}

	// True moves to the next island locally, without the server and before the island is
	// completed.
	public static bool FindNewIsland()
	{
		return false;
	}
}
