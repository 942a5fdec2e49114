/*
 * Keeps a volume slider in step with the saved level and passes each change to the audio player
 * and the setting.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using uAudio;

public class VolumeScript : MonoBehaviour
{
    public Slider VolumeSlider;

    // Use this for initialization
    void Start()
    {
        VolumeSlider.value = ApplicationSettings.VolumeLevel;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void VolumeSliderChanged()
    {
        uAudioPlayer player = (uAudioPlayer)FindObjectOfType(typeof(uAudioPlayer));
        // Divides the slider value by 100, so 50 gives a player volume of 0.5; the stored setting
        // is rounded to a whole number.
        player.Volume = VolumeSlider.value / 100;
        ApplicationSettings.VolumeLevel = Convert.ToInt32(VolumeSlider.value);
    }
}
