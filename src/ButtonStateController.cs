/*
 * Enables or disables the attached UIButton when a spin-state message arrives, and hides its own
 * game object when a hide message carries its name.
 */
using UnityEngine;
using DALROVAN.Data;

public class ButtonStateController : MonoBehaviour
{
    private UIButton _button;
    private UI2DSprite oldSpr;
    private Material oldMat;
    private Material newMat;

    void Awake()
    {
        _button = transform.gameObject.GetComponent<UIButton>();
        Messenger.AddListener<bool>("GAME_MSG_BUTTON_STATE_SPIN", OnChangeButtonStateWithSpin);
        Messenger.AddListener<string>("GAME_MSG_BUTTON_HIDE_BUTTON", OnChangeButtonStateHideButton);
    }

    void OnChangeButtonStateWithSpin(bool state)
    {
        if (_button.name == "BtnSpin")
        {
            // For the button named BtnSpin, disabling saves the child sprite's material and clears
            // it, and enabling restores the saved one. A disable must therefore come before an
            // enable for the material to return.
            oldSpr = _button.GetComponentInChildren<UI2DSprite>();
            if (oldSpr != null)
                if (state)
                    oldSpr.material = oldMat;
                else
                {
                    oldMat = oldSpr.material;
                    oldSpr.material = null;
                }
        }

        if (_button != null)
            _button.isEnabled = state;
    }
    void OnChangeButtonStateHideButton(string name)
    {
        if(name == gameObject.name)
            gameObject.SetActive(false);
    }
}
