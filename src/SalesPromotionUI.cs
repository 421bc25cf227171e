/*
 * Keeps one dialog instance. The Instance getter adds the prefab under the first UIRoot found when
 * no instance exists, Awake registers each new component, and OnDestroy clears the reference only
 * while it still points at this one. SetDirtyValue defers the refresh to the next Update, which
 * rewrites every tab's finished-day count from SalesPromotionLogic and refreshes each child day
 * item once.
 */
using UnityEngine;

// The sales-promotion dialog (Prefabs/SalesPromotion, built on first use): per-tab counts of finished days, and a refresh of its counts and day items after a sync.
public class SalesPromotionUI : MonoBehaviour
{
	static SalesPromotionUI _instance;
	public static SalesPromotionUI Instance
	{
		get
		{
			// With no UIRoot in the scene, the getter returns null.
			if (_instance == null)
			{
				UIRoot root = FindObjectOfType<UIRoot>();
				if (root != null)
				{
					GameObject go = NGUITools.AddChild(root.gameObject, Resources.Load<GameObject>("Prefabs/SalesPromotion"));
					go.name = "SalesPromotion";
					_instance = go.GetComponent<SalesPromotionUI>();
				}
			}
			return _instance;
		}
		private set { _instance = value; }
	}
	[SerializeField] UILabel[] _finishedCountLabels;
	bool _dirty;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public void SetFinishedItemCount(int tabIndex)
	{
		// Tab indices past the serialized label array are skipped.
		if (_finishedCountLabels != null && tabIndex < _finishedCountLabels.Length)
			_finishedCountLabels[tabIndex].text = SalesPromotionLogic.Instance.GetFinishedItemCount(tabIndex).ToString();
	}

	public void SetDirtyValue(bool dirty)
	{
		_dirty = dirty;
	}

	void Update()
	{
		if (!_dirty)
			return;
		_dirty = false;
		for (int i = 0; i < _finishedCountLabels.Length; i++)
			SetFinishedItemCount(i);
		foreach (SalesPromotionItemUI item in GetComponentsInChildren<SalesPromotionItemUI>())
		{
			item.SetItemLabel();
			item.SetItemStatus();
		}
	}
}
