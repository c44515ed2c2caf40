/*
 * Lets the player rename their account. The new name must be between 1 and 20 characters. Valid
 * names go to the server; too-short or too-long names trigger a notification popup and are not
 * sent. On success the panel hides, shows the new name, clears the input, tells the player and
 * reloads player data.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingRenamePanel : SettingPanel
{
    public InputField inputField;
    public Text currentNameText;
    public Button renameButton;

    protected override void Start()
    {
        base.Start();

        // Shows the name cached in the player data when the panel first starts.
        currentNameText.text = string.Format("Current name: {0}"
            , GameSparksManager.Instance.playerData.playerName);

        renameButton.onClick.AddListener(() =>
        {
            if (inputField.text.Length > 0)
            {
                if (inputField.text.Length <= 20)
                {
                    // Only a reply without errors changes anything; a failed rename leaves the
                    // panel open and the input unchanged.
                    GameSparksManager.Instance.Rename(inputField.text, (response) =>
                    {
                        if (!response.HasErrors)
                        {
                            gameObject.SetActive(false);

                            // Must run before the input is cleared, because the new name is read
                            // from the input field.
                            currentNameText.text = string.Format("Current name: {0}", inputField.text);
                            inputField.text = string.Empty;

                            PopupSpawner.Instance.SpawnNotificationPopup("You have a new name now!");
                            // Reloads player data so the cached name matches the server.
                            GameSparksManager.Instance.getPlayerData();
                        }
                    });
                }
                else
                {
                    PopupSpawner.Instance.SpawnNotificationPopup("Your name must be shorter than 20 characters.");
                }
            }
            else
            {
                PopupSpawner.Instance.SpawnNotificationPopup("You must enter a name.");
            }
        });

        // Added alongside the base dismiss handler, so clicking dismiss both starts the close
        // animation and clears the typed name.
        dismissButton.onClick.AddListener(() =>
        {
            inputField.text = string.Empty;
        });
    }

    // Update is called once per frame
    private void Update()
    {

    }
}
