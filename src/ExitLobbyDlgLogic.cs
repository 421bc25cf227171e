/*
 * Lobby exit dialog: Yes reports a click to the analysis service and then quits, while No and
 * SetStatus only show or hide the dialog.
 */
using UnityEngine;

public class ExitLobbyDlgLogic : MonoBehaviour
{
    public void Yes()
    {
        WebServiceClient.Instance().SendUserAnalysisToServer("clkExitLobbyYes");
        Application.Quit();
    }

    public void No()
    {
        SetStatus(false);
    }

    public void SetStatus(bool st)
    {
        gameObject.SetActive(st);
    }

    public bool GetStatus()
    {
        return gameObject.activeSelf;
    }
}
