/*
 * Makes all blocks in each background zone share one material, so changing bgMaterials[i] recolors
 * zone i as a whole.
 */
using UnityEngine;

public class BgControler : MonoBehaviour
{
	public static BgControler CurrentInstance;

	[System.NonSerialized]
	public Material[] bgMaterials;
	public bool bypass;

	private Transform trans;

	void Awake()
	{
		CurrentInstance = this;
		Init();
	}

	void OnDestroy()
	{
		CurrentInstance = null;
	}

	public void Init()
	{
		trans = transform;
		if (bypass)
		{
			return;
		}

		// One slot per zone child; the first block's Renderer.material instance is reused for the
		// other blocks, and a zone with no blocks leaves its slot null.
		bgMaterials = new Material[trans.childCount];
		for (int i = 0; i < trans.childCount; i++)
		{
			Transform zoneTrans = trans.GetChild(i);
			for (int j = 0; j < zoneTrans.childCount; j++)
			{
				Transform blockTrans = zoneTrans.GetChild(j);
				if (j == 0)
				{
					bgMaterials[i] = blockTrans.GetComponent<MeshRenderer>().material;
				}
				else
				{
					blockTrans.GetComponent<MeshRenderer>().material = bgMaterials[i];
				}
			}
		}
	}
}
