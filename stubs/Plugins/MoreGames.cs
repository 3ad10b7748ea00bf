// Stand-in for the cross-promotion ("more games") panel plugin: there is no server, so its data never
// downloads and its panel never shows. It creates itself on first use, as the plugin's singleton does.
using UnityEngine;

namespace ZalderexMoreGames
{
	public class MoreGamesPanelController : MonoBehaviour
	{
		private static MoreGamesPanelController instance;

		public static MoreGamesPanelController Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("MoreGamesPanelController");
					instance = go.AddComponent<MoreGamesPanelController>();
					instance.rootPanel = new GameObject("rootPanel");
					instance.rootPanel.transform.SetParent(go.transform);
					instance.rootPanel.SetActive(false);
				}
				return instance;
			}
		}

		public GameObject rootPanel;

		public bool isSuccessDataDonloaded()
		{
			return false;
		}

		public void StartDataDownload()
		{
			Debug.Log("MoreGames: no server, data not downloaded");
		}

		public void Show()
		{
			if (isSuccessDataDonloaded())
				rootPanel.SetActive(true);
		}

		public bool IsShowPanel()
		{
			return rootPanel.activeSelf;
		}
	}
}
