using UnityEngine;

// The "new machine unlocked" popup of the slot screen: its play button asks SlotBase to load that machine.
public class ComePlayNewSlot : MonoBehaviour
{
	public string SlotMachineId;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void OnPlay()
	{
		Messenger.Broadcast<string>("LoadNewSlotInGame", SlotMachineId);
		Destroy(gameObject);
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}
}
