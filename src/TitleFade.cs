using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TitleFade : MonoBehaviour
{
    public Graphic Title;
    public float FadeTime = 1f;

    /// <summary>
    /// Fades the title out a frame at a time and ends once it is gone.
    /// </summary>
    public IEnumerator _TitleAnim()
    {
        for (var t = 0f; t < FadeTime; t += Time.deltaTime)
        {
            SetAlpha(1f - t / FadeTime);
            yield return null;
        }
        SetAlpha(0f);
    }

    private void SetAlpha(float a)
    {
        var c = Title.color;
        c.a = a;
        Title.color = c;
    }
}
