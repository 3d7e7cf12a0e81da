using UnityEngine;
using TMPro;

/// <summary>
/// Holds references to on-screen labels and fills each one with a string from TextManager's static
/// fields when Init is called; nothing here changes them afterwards.
/// </summary>
public class LevelTextController : MonoBehaviour
{
    /// <summary>
    /// Each label must be assigned in the Inspector before Init runs, because Init writes to every
    /// one of them.
    /// </summary>
    public TextMeshProUGUI turboWindow1Text;
    public TextMeshProUGUI turboWindow2Text;
    public TextMeshProUGUI turboWindow3Text;
    [Space(5f)]
    public TextMeshProUGUI distanceText;
    public TextMeshProUGUI zombieHitsText;
    public TextMeshProUGUI averageSpeedText;
    public TextMeshProUGUI totalCoinsText;
    public TextMeshProUGUI resultGarageText;
    public TextMeshProUGUI adText;
    [Space(5f)]
    public TextMeshProUGUI pauseText;
    public TextMeshProUGUI resumeText;
    public TextMeshProUGUI restartText;
    public TextMeshProUGUI garageText;


    /// <summary>
    /// Reads TextManager only once, so call it after TextManager's strings are set; calling it
    /// again re-applies the current values.
    /// </summary>
    public void Init()
    {
        turboWindow1Text.text = TextManager.turboWindow1Text;
        turboWindow2Text.text = TextManager.turboWindow2Text;
        turboWindow3Text.text = TextManager.turboWindow3Text;

        distanceText.text = TextManager.distanceText;
        zombieHitsText.text = TextManager.zombiesHitsText;
        averageSpeedText.text = TextManager.averageSpeedText;
        totalCoinsText.text = TextManager.totalCoinsText;
        adText.text = TextManager.adText;
        // Shares TextManager.garageText with garageText below, so both garage labels show the same
        // string.
        resultGarageText.text = TextManager.garageText;

        pauseText.text = TextManager.pauseText;
        resumeText.text = TextManager.resumeText;
        restartText.text = TextManager.restartText;
        garageText.text = TextManager.garageText;

    }
}
