using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ServerTimer : MonoBehaviour
{
    public int CountdownSeconds = 3;
    private Text text;

    void Start()
    {
        text = GetComponent<Text>();
    }

    public void ResetTimer()
    {
        text.text = "";
    }

    /// <summary>
    /// Shows each second of the countdown for a second and ends when it is over.
    /// </summary>
    public IEnumerator _StartCountdown()
    {
        for (var i = CountdownSeconds; i > 0; i--)
        {
            text.text = i.ToString();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Shows the whole seconds left, rounded up, so the last second shows 1 and the end 0.
    /// </summary>
    public void UpdateTimer(float secondsLeft)
    {
        text.text = Mathf.CeilToInt(secondsLeft).ToString();
    }
}
