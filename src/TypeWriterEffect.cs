/*
 * Reveals a TextMeshPro text one character per delay seconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TypeWriterEffect : MonoBehaviour
{
    public TextMeshProUGUI text;
    public float delay = 0.05f;

    public void StartTyping()
    {
        StopAllCoroutines();
        // Takes the text shown now, so a call made mid-typing types only the part already shown.
        StartCoroutine(Type(text.text));
    }

    IEnumerator Type(string fullText)
    {
        for (int i = 0; i <= fullText.Length; i++)
        {
            text.text = fullText.Substring(0, i);
            yield return new WaitForSeconds(delay);
        }
    }
}
