namespace LegacySystem
{
	/// <summary>
	/// Same signatures as the System.Threading delegates.
	/// </summary>
	public delegate void ParameterizedThreadStart (object target);
	public delegate void ThreadStart ();
}
