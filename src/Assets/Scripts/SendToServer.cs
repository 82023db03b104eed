/*
 * Drives the upload dialog around Tiler's file sending. SetSendFile stores the typed name,
 * switches to the send panel and asks Tiler to check the server for that name. SendFile uploads
 * directly, or shows the overwrite panel when Tiler reports the file exists; that panel's confirm
 * uploads anyway. Back returns to the open panel.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class SendToServer : MonoBehaviour
{
    GameObject panel;
    public Text text;
    public GameObject panelopen;
    public GameObject panelsend;
    public GameObject panelsendexist;
    // Use this for initialization
    void Start()
    {
        // Panel references set in the Inspector are replaced here by the ones UIController holds.
        panelopen = UIController.instance.panelOpen.gameObject;
        panelsend = UIController.instance.paneSend.gameObject;
        panelsendexist = UIController.instance.panelSendExist.gameObject;
    }
    public void SendFileOverwrite()
    {
        Tiler.instance.UploadFile(Tiler.instance.fileToSend);
        panelsend.SetActive(false);
        panelsendexist.SetActive(false);
        panelopen.SetActive(true);
    }
    public void SendFile()
    {
        // Uses whatever existence flag Tiler holds at the moment the button is pressed.
        if (!Tiler.instance.isFileToSendExists)
        {
            Tiler.instance.UploadFile(Tiler.instance.fileToSend);
            panelsend.SetActive(false);
            panelopen.SetActive(true);
        }
        else
        {
            panelsend.SetActive(false);
            panelopen.SetActive(false);
            panelsendexist.SetActive(true);
        }

    }
    public void SetSendFile()
    {
        Tiler.instance.fileToSend = text.text;
        panelsend.SetActive(true);
        panelopen.SetActive(false);
       Check();
    }
    public void Back()
    {
        panelsend.SetActive(false);
        panelsendexist.SetActive(false);
        panelopen.SetActive(true);
    }
    public void Check()
    {
       Tiler.instance.CheckFileOnServer(text.text);
    }


}
