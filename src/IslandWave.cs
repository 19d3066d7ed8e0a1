/*
 * Animates two shrinking ripple rings on the mesh's material. Each shares a 5.5s cycle, with the
 * second ring 2.2s ahead. Each frame it writes the eased size, fades alpha in at the start and out
 * at the end, and picks new sine and cosine values when a cycle restarts.
 */
using UnityEngine;

public class IslandWave : MonoBehaviour 
{

	/// <summary>
	/// Despite the names, the rings shrink from 1.375 to 1 over each cycle.
	/// </summary>
	private const float minWaveSize = 1.375f;
	private const float maxWaveSize = 1f;
	private const float waveGap = 2.2f;
	private const float aniTime = 5.5f;
	private const float fadeInAlphaSize = 1.35f;
	private const float fadeOutAlphaSize = 1.05f;

	private Material mat;
	// Use this for initialization
	void Start ()
	{
		mat = GetComponent<MeshRenderer>().material;
	}
	
	// Update is called once per frame
	void Update () 
	{

		float now = mat.GetFloat ("_waveSize");

		// Cycle time, e.g. Time.time 7 gives t = 1.5, about 27% of the cycle.
		float t = Time.time % aniTime;
		float size = EasingCurves.easeOutQuad (minWaveSize, maxWaveSize, t / aniTime);
		mat.SetFloat ("_waveSize", size);


		// Fades in over the first part of the shrink: size 1.375 gives alpha 0 and 1.35 gives 1.
		// Near the end, 1.05 gives 1 and 1 gives 0.
		if (size > fadeInAlphaSize) {
			mat.SetFloat ("_Alpha", 1f - (size - fadeInAlphaSize) / (minWaveSize - fadeInAlphaSize));
		}
		else if(size < fadeOutAlphaSize)
		{
			mat.SetFloat ("_Alpha", 1f - (fadeOutAlphaSize - size) / (fadeOutAlphaSize - maxWaveSize));
		}
		else {
			mat.SetFloat ("_Alpha", 1);
		}

		// True only on the frame where the size jumps from below 1.05 at the end of one cycle back
		// above 1.35, so the sine and cosine values stay fixed for a whole cycle.
		if (size > fadeInAlphaSize&&now< fadeOutAlphaSize) {
			mat.SetFloat("_SinX", Mathf.Sin(Time.time));
			mat.SetFloat("_CosX", Mathf.Cos(Time.time));

		}

		float now2 = mat.GetFloat ("_waveSize2");

		// Offset by waveGap, e.g. Time.time 7 gives t2 = 9.2 % 5.5 = 3.7.
		float t2 = (Time.time + waveGap) % aniTime;
		float size2 = EasingCurves.easeOutQuad (minWaveSize, maxWaveSize, t2 / aniTime);
		mat.SetFloat ("_waveSize2", size2);
		if (size2 > fadeInAlphaSize) {
			mat.SetFloat ("_Alpha2", 1f - (size2 - fadeInAlphaSize) / (minWaveSize - fadeInAlphaSize));
		}
		else if(size2 < fadeOutAlphaSize)
		{
			mat.SetFloat ("_Alpha2", 1f - (fadeOutAlphaSize - size2) / (fadeOutAlphaSize - maxWaveSize));
		}
		else {
			mat.SetFloat ("_Alpha2", 1);
		}

		if (size2 > fadeInAlphaSize&&now2< fadeOutAlphaSize) {
			mat.SetFloat("_SinX2", Mathf.Sin(Time.time));
			mat.SetFloat("_CosX2", Mathf.Cos(Time.time));

		}
	}
}
