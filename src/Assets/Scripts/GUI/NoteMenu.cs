/*
 * Shows the text of a bottle message by id on a scrollable note page and plays a page-flip sound
 * on the player's audio source.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NoteMenu : MonoBehaviour
{
    private Text noteText;
    private ScrollRect scroll;
	private AudioSource playerAudio;
    public AudioClip pageflipSound;

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		scroll = GetComponentInChildren<ScrollRect>();
		noteText = transform.Find("Note").GetComponentInChildren<Text>();
		playerAudio = GameController.GetRef().GetPlayerRef().GetComponent<AudioSource>();
	}

	public void ShowNote(int id)
	{
		string txt = BottleMessageController.GetRef().GetMessage(id);
        // Messages mark line breaks as <BR>, which become CRLF for the Text component.
        noteText.text = txt.Replace("<BR>", "\r\n");
		playerAudio.PlayOneShot(pageflipSound);

        // 1 is the top of the scroll area, so every note opens at its start.
        scroll.verticalNormalizedPosition = 1f;
	}
}
