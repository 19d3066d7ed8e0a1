/*
 * Keeps a pool of four hidden UI images using the paopao sprite under this object, and at random
 * intervals of up to two seconds activates the first inactive one; when all four are active, that
 * tick shows nothing.
 */
using UnityEngine;

public class PetControl : MonoBehaviour {

	[SerializeField] private Sprite paopao;
	private GameObject[] paopaos = new GameObject[4];
	/// <summary>
	/// Delay until the next activation attempt, rerolled after each attempt whether or not an image
	/// was shown.
	/// </summary>
	private float time;
	private float startTime;
	private float endTime;


	void Awake () {
		GameObject paopao;
		for (int i = 0; i < paopaos.Length; i++) {
			paopao = new GameObject();
			paopao.AddComponent<UnityEngine.UI.Image>().sprite = this.paopao;
			paopao.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
			paopao.AddComponent<RectTransform>();
			paopao.AddComponent<PetPaoPao>();
			paopao.transform.SetParent(this.transform);
			paopao.SetActive(false);
			paopaos[i] = paopao;
		}

		startTime = 0;
		time = 0;
	}
	void Update () {
		startTime += Time.deltaTime;

		if (startTime > time) {
			GameObject obj = null;
			foreach (var pao in paopaos) {
				if (!pao.activeInHierarchy) {
					obj = pao;
					break;
				}
			}

			if (obj != null) {
				obj.SetActive(true);
			}

			ResetTime();
		}
	}

	void ResetTime() {
		time = Random.Range(0, 2.0f);
		startTime = 0f;
	}
}
