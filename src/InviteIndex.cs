/*
 * Fills each child Text, in order, with the localized "UI.activities.stepN" text, optionally
 * renumbered for a second group of steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteIndex : MonoBehaviour {

	public void ShowNums(bool is2nd = false)
	{
		Text[] tx = GetComponentsInChildren<Text>();

		for (int i = 0; i < tx.Length; i++) 
		{
			tx[i].text =  Language.GetText(string.Format("UI.activities.step{0}", i+1));

			if (is2nd) 
			{
				string show = Change22nd(tx[i].text);
				tx[i].text = show;
			}
		}
	}

	/// <summary>
	/// Outside &lt;...&gt; tags, digits 1–5 are raised by 5; '5' becomes ':', which the final
	/// Replace turns into "10", e.g. "Step 5" → "Step 10".
	/// </summary>
	string Change22nd(string str)
	{	
		bool isOut = false;
		char[] c = str.ToCharArray ();
		for (int i = 0; i < c.Length; i++)
		{
			if (c[i] == '<') {
				isOut = true;
			} 
			if (c [i] == '>'){
				isOut = false;
			}
			if (isOut) 
			{
				continue;
			}
			if (c [i] >= '1' && c [i] <= '5'){
				c[i] = (char)(c[i]+(char)5);
			}
		}

		string str2 = new string (c);
		return str2.Replace (":", "10");
	}
}
