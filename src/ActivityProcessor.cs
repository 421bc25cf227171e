/*
 * Shows and updates a counter of remaining present spins on the spin button, driven by the two
 * messenger events registered in Awake. A spin-result event can create the counter, update its
 * label, or destroy it when the remaining count reaches zero. The counter is created from a null
 * result that carries a count, or from a spin that paid no tokens and was not a free spin. The
 * state event only toggles the counter's visibility. The counter object comes from the Free_number
 * prefab, which is loaded once, and an existing counter under the button is reused.
 */
using UnityEngine;
using DALROVAN.Data;

public class ActivityProcessor : MonoBehaviour
{

    private Transform _transPresentSpin;
    private UILabel _labelNumber;
    private GameObject freeNumPrefab;
    void Awake()
    {
        Messenger.AddListener<ISpinResult, ActivityType, int>("GAME_MSG_ON_SPIN_RESULT", OnSpinResult);
        Messenger.AddListener<bool>("GAME_MSG_SET_PRESENT_SPIN_STATE", OnSetPresentSpinState);

        // Loaded once here because InitFreeNumber instantiates it whenever no counter exists under
        // the spin button.
        freeNumPrefab = Resources.Load("Prefabs/Free_number") as GameObject;
    }

    void OnSetPresentSpinState(bool state)
    {
        if (_transPresentSpin != null)
            _transPresentSpin.gameObject.SetActive(state);
    }

    void OnSpinResult(ISpinResult result, ActivityType type = ActivityType.NONE, int count = 0)
    {
        // A null result carries only a count: with type PRESENT_SPIN_REMAINNING and a count above
        // zero it shows the counter, and in every other case nothing happens.
        if (result == null)
        {
            if (type == ActivityType.PRESENT_SPIN_REMAINNING)
            {
                if (count > 0)
                {
                    InitFreeNumber(count);
                }
            }
            return;
        }
        if (_transPresentSpin != null)
        {
            // Reaching zero removes the counter and clears both cached references, so the next
            // positive count recreates it.
            if (result.PresentSpinRemaining == 0)
            {
                Destroy(_transPresentSpin.gameObject);
                _transPresentSpin = null;
                _labelNumber = null;
            }
            else if (result.PayToken == 0 && !result.FreeSpin)
            {
                // Only spins that cost no tokens and are not free spins refresh the number, so
                // paid or free spins leave the shown count as it was.
                _labelNumber.text = result.PresentSpinRemaining.ToString();
            }
        }
        else
        {
            if (result.PresentSpinRemaining > 0 && result.PayToken == 0 && !result.FreeSpin)
            {
                InitFreeNumber(result.PresentSpinRemaining);
            }
        }
    }

    void InitFreeNumber(int Count)
    {
        // An existing counter is looked for first; if one is found, only its label text is
        // replaced and the cached fields are left as they are.
        Transform trans = SlotBase.Inst.ButtonSpin.transform.FindChild("Free_number/number");
        if (trans == null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(freeNumPrefab);
            go.name = "Free_number";
            go.transform.parent = SlotBase.Inst.ButtonSpin.transform;
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.transform.localPosition = new Vector3(0f, 44, 0);

            if (go != null)
            {
                _labelNumber = go.transform.FindChild("number").GetComponent<UILabel>();
                if (_labelNumber != null)
                {
                    _transPresentSpin = go.transform;
                    _labelNumber.text = Count.ToString();
                }
            }
            _transPresentSpin.gameObject.SetActive(true);
        }
        else
            trans.GetComponent<UILabel>().text = Count.ToString();

    }
}
