/*
 * Runs the room-code entry grid. Each element gets a code character, and the active elements are
 * sorted into a code string. CheckCode looks that code up through the network handler. A non-empty
 * result starts the client with the code, otherwise the access-denied panel flashes. Preset shows
 * a given code and locks the grid against clicks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RoomCodeGridDisplay : MonoBehaviour
{
    public List<RoomCodeGridElement> CodeElements;
    public ClientController Client;
    public ClientNetworkHandlerController Network;
    public AccessDeniedController access_denied;

    public void Awake()
    {
        for (int i = 0; i < CodeElements.Count; i++)
        {
            // Uses the first hex digit of the index: 10 gives 'a' and 15 gives 'f'. From index 16
            // on, the first digit repeats an earlier code.
            CodeElements[i].Code = i.ToString("x")[0];
        }
    }

    public void Preset(string code)
    {
        CodeElements.ForEach(e => e.DisableClick(true));
        CodeElements.ForEach(e => e.Activate(false));
        foreach (var c in code)
        {
            // Every character in code must belong to some element, because First throws when none
            // matches.
            CodeElements.First(e => e.Code == c).Activate(true);
        }
    }

    public void CheckCode()
    {
        var code = GetCurrentCode();
        Network.TryGetGame(code, (firebase, snapshot) => CheckIn(code, snapshot));
    }

    private string GetCurrentCode()
    {
        List<char> codes = CodeElements.Where(c => c.Active).Select(c => c.Code).ToList();
        // Sorting makes the selection order irrelevant. For example, active codes 'a', '3' and '0'
        // give "03a".
        codes.Sort();
        return string.Join("", codes);
    }

    private void CheckIn(string code, SimpleFirebaseUnity.DataSnapshot snapshot)
    {
        // An empty snapshot or the JSON text "null" means no game exists for this code.
        if (!string.IsNullOrEmpty(snapshot.RawJson) && snapshot.RawJson != "null")
        {
            Client.Init(code);
        }
        else
        {
            if (access_denied)
            {
                access_denied.ShowMe();
            }
        }
    }
}
