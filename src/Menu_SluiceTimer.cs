/*
 * Shows a ten-second countdown for the sluice multiplier. StartTimer labels the multiplier, tweens
 * a value from 10 to 0 that drives the sprite's fill, and plays a tick sound each second. When the
 * tween ends, the timer clears sluiceActive on the Menu_UI two parents up and hides itself.
 */
using UnityEngine;
using System.Collections;

public class Menu_SluiceTimer : MonoBehaviour {

    UISprite timerSprite;
    AudioManager audioManager;
    
	// Use this for initialization
	void Start ()
    {
        timerSprite = transform.FindChild("Timer Sprite").GetComponent<UISprite>();
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
	}

    public void StartTimer(int multiplier)
    {
        // A multiplier of 3 shows "X3".
        transform.FindChild("Label").GetComponent<UILabel>().text = "X" + multiplier.ToString();

        iTween.ValueTo(gameObject, iTween.Hash("from", 10, "to", 0, "time", 10, "easetype", "linear", "onupdate", "UpdateTimer", "oncomplete", "TimerFinished"));
        ShowSluiceTimer();

        StartCoroutine("TimerAudio");
    }

    void UpdateTimer(float timer)
    {
        // Maps the tweened 10..0 onto a fill of 1..0, so 5 seconds left gives a fill of 0.5.
        timerSprite.fillAmount = timer * 0.1f;
    }

    IEnumerator TimerAudio()
    {
        for(int x = 0; x < 10; x++)
        {
            // The manager is fetched here if Start has not set it yet.
            if(audioManager == null)
            {
                audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
            }

            audioManager.PlaySFX(31, true);

            yield return new WaitForSeconds(1f);
        }
    }

    void TimerFinished()
    {
        transform.parent.parent.GetComponent<Menu_UI>().sluiceActive = false;
        HideSluiceTimer();
    }

    public void HideSluiceTimer()
    {
        gameObject.SetActive(false);
    }

    public void ShowSluiceTimer()
    {
        gameObject.SetActive(true);
    }
}
