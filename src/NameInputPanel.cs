/*
 * Edits the player name. The field starts with the saved name, and line breaks are stripped as
 * they appear. ok saves the name through Player, while cancel just closes the panel.
 */
using UnityEngine;
using System.Collections;

public class NameInputPanel : MonoBehaviour
{
    public UnityEngine.UI.InputField inputField;

    void Start()
    {
        inputField.text = FindObjectOfType<Player>().GetPlayerName();
    }

    public void OnTextChange()
    {
        if (inputField.text.Contains("\r") || inputField.text.Contains("\n"))
        {
            // A typed line break is removed and treated as the end of input, so the stored name
            // stays on one line.
            inputField.text = inputField.text.Replace("\r", string.Empty).Replace("\n", string.Empty);
            StartCoroutine(DeselectInputField());
        }
    }

    private IEnumerator DeselectInputField()
    {
        // Turning the field off and back on across frames drops its focus.
        yield return null;
        inputField.gameObject.SetActive(false);
        yield return null;
        inputField.gameObject.SetActive(true);
    }

    /// <summary>
    /// ボタンが押されたとき
    /// </summary>
    public void OnButtonClick(string buttonName)
    {
        switch (buttonName)
        {
            case "ok":
                FindObjectOfType<Player>().SetPlayerName(inputField.text);
                Destroy(this.gameObject);
                break;
            case "cancel":
                Destroy(this.gameObject);
                break;
            // Any other button name is ignored and the panel stays open.
            default:
                break;
        }
    }
}
