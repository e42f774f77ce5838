/*
 * Keeps the tray of plug objects, one per wanted cable id that has not been used yet.
 * SetDesiredCables works out which cables remain, then UpdateCables compares the existing children
 * with that set. New plugs get a random x, and clicking one passes its cable to
 * cableSelectedCallbacks. Activate and BlockFor hand down to each PlugController, and getX reports
 * where a cable's plug sits.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class PlugsController : MonoBehaviour
{
    public GameObject cablePrefab;
    public SocketSpriteHelper socketSpriteHelper;
    /// <summary>
    /// Keyed by cable_id, so the tray shows at most one plug per id.
    /// </summary>
    Dictionary<string, Cable> desiredCables = new Dictionary<string, Cable>();
    public delegate void CableSelected(Cable cable);
    public CableSelected cableSelectedCallbacks;
    public float margin = 50;
    public float marginTop = -70;

    /// <summary>
    /// The dictionary is still empty at this point, so this destroys every child already placed
    /// under the tray.
    /// </summary>
    private void Awake() => UpdateCables();

    public void Activate()
    {
        foreach (Transform child in transform)
        {
            child.GetComponent<PlugController>().Activate();
        }
    }

    public void BlockFor(Cable cable)
    {
        foreach (Transform child in transform)
        {
            child.GetComponent<PlugController>().BlockFor(cable);
        }
    }

    public void SetDesiredCables(List<Cable> cables, List<Cable> connected, List<Cable> forwarded)
    {
        // Counts the uses of each id. For example, id A once in connected and once in forwarded
        // gives occupied[A] = 2.
        Dictionary<string, int> occupied = new Dictionary<string, int>();
        foreach (Cable c in connected)
        {
            occupied.TryGetValue(c.cable_id, out int count);
            occupied[c.cable_id] = count + 1;
        }

        foreach (Cable c in forwarded)
        {
            occupied.TryGetValue(c.cable_id, out int count);
            occupied[c.cable_id] = count + 1;
        }

        desiredCables.Clear();
        // Each wanted entry first uses up one count of its id. With cables [A, A, A, B] and
        // occupied A = 2, the first two A entries are skipped and the third A and B are kept. Any
        // further copies collapse into one through ContainsKey.
        foreach (Cable c in cables)
        {
            occupied.TryGetValue(c.cable_id, out int count);
            if (count > 0)
            {
                occupied[c.cable_id] = count - 1;
            }
            else if (!desiredCables.ContainsKey(c.cable_id))
            {
                desiredCables.Add(c.cable_id, c);
            }
        }

        UpdateCables();
    }

    private void UpdateCables()
    {
        var inCanvas = new HashSet<string>();
        Debug.Log(inCanvas.ToString());
        // Plugs whose id is no longer wanted are destroyed. The rest are recorded, so they keep
        // their current positions and are not created again.
        foreach (Transform child in transform)
        {
            var id = child.gameObject.GetComponent<PlugController>().cable.cable_id;
            if (!desiredCables.ContainsKey(id))
            {
                Destroy(child.gameObject);
            }
            else
            {
                inCanvas.Add(id);
            }
        }

        foreach (Cable c in desiredCables.Values)
        {
            if (!inCanvas.Contains(c.cable_id))
            {
                AddCable(c);
            }
        }
    }

    private void AddCable(Cable cable)
    {
        var ui = Instantiate(cablePrefab, transform);
        ui.transform.localPosition = GetPosition();

        var script = ui.GetComponent<PlugController>();
        script.SetCable(cable, socketSpriteHelper);

        // The lambda captures this cable, so each button reports its own cable.
        script.button.onClick.AddListener(() => CableClicked(cable));
    }

    private void CableClicked(Cable cable)
    {
        cableSelectedCallbacks?.Invoke(cable);
    }

    private Vector3 GetPosition()
    {
        var rect = GetComponent<RectTransform>().rect;
        var maxWidth = Mathf.Min(rect.width, 300); // 300 to not have something to widely spawned
        Debug.Log("Max width:" + maxWidth);
        // A 800-wide rect is capped at 300, so with a margin of 50, x falls in -100 to 100 at y =
        // marginTop.
        var max = maxWidth / 2 - margin;
        return new Vector3(Random.Range(-max, max), marginTop, 0);
    }

    /// <summary>
    /// Matches by plug and id together and returns the first hit. If no plug matches, it returns 0,
    /// the tray's centre.
    /// </summary>
    public float getX(Cable cable)
    {
        foreach(Transform child in transform)
        {
            var controller = child.GetComponent<PlugController>();
            if(controller != null && controller.cable.IsEqualTo(cable))
            {
                return child.transform.localPosition.x;
            }
        }
        return 0f;
    }
}
