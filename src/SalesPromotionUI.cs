using UnityEngine;

// The sales-promotion dialog: per-tab counts of finished days, and a refresh of its day items after a sync.
public class SalesPromotionUI : MonoBehaviour
{
	public static SalesPromotionUI Instance { get; private set; }
	[SerializeField] UILabel[] _finishedCountLabels;
	bool _dirty;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public void SetFinishedItemCount(int tabIndex)
	{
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
		foreach (SalesPromotionItemUI item in GetComponentsInChildren<SalesPromotionItemUI>())
		{
			item.SetItemLabel();
			item.SetItemStatus();
		}
	}
}
